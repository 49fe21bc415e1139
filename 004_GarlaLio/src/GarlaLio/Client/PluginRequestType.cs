/*
 * Defines an internal enum of three request kinds, numbered from zero.
 */
namespace GarlaLio.Client
{
    enum PluginRequestType
    {
        /// <summary>
        /// Value 0, so an uninitialized field of this type reads as GetCommand.
        /// </summary>
        GetCommand,
        PtzInfo,
        Parameters,
    }
}
