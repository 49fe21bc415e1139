namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Wrapper that handles some basic logic when communicating with the Windows registry. 
    /// </summary>
    interface IRegistryService
    {
        /// <summary>
        /// The default is returned when the value is absent; isUserSpecific selects the per-user
        /// location.
        /// </summary>
        string ReadString(string name, string defaultValue, bool isUserSpecific = false);

        void WriteString(string name, string value, bool isUserSpecific = false);

        bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);

        void WriteBool(string name, bool boolean, bool isUserSpecific = false);

        /// <summary>
        /// Takes the same isUserSpecific flag as the value was written with.
        /// </summary>
        void DeleteValue(string name, bool isUserSpecific = false);
    }
}
