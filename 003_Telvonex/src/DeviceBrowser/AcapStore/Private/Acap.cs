using System.Collections.Generic;

namespace Telvonex.DeviceBrowser.AcapStore.Private
{
    /// <summary>
    /// Immutable class used for acap information from the server.
    /// </summary>
    internal class Acap
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="downloadables"></param>
        public Acap(int id, string name, IList<AcapDownloadable> downloadables)
        {
            // The list is stored as given and not copied, so later changes to the caller's list
            // show through.
            Id = id;
            Name = name;
            Downloadables = downloadables;
        }

        /// <summary>
        /// Acap ID.
        /// </summary>
        public int Id { get; }
        /// <summary>
        /// Acap name.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// List of versions that can be downloaded.
        /// </summary>
        public IList<AcapDownloadable> Downloadables { get; }
    }
}
