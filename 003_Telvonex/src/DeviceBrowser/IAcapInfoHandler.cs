using System.Collections.Generic;

namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Handles information about Acaps that are installed on device(s).
    /// </summary>
    public interface IAcapInfoHandler
    {
        /// <summary>
        /// Sets AcapInstallStates to be handled.
        /// </summary>
        /// <param name="acapInstallStateList">List of AcapInstallState.</param>
        void SetAcapInstallStates(IList<AcapInstallState> acapInstallStateList);
        
        /// <summary>
        /// Gets AcapInstallState after updates.
        /// </summary>
        /// <returns>List of AcapInstallState.</returns>
        IList<AcapInstallState> GetAcapInstallStates();
    }
}
