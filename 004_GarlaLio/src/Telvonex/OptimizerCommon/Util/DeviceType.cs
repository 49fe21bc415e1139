namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Kind of a device found in the system.
    /// </summary>
    internal enum DeviceType
    {
        Generic,
        Camera,
        Speaker,
        Radar,
        Output
    }
}
