using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Reads what the configuration knows about the hardware a device sits on.
    /// </summary>
    internal interface IHardwareConfigurationService
    {
        bool IsTelvonexDevice(FQID deviceFqid);

        bool IsTelvonexDevice(FQID device, out string modelName, out int channel, out bool isInterconnected);
    }
}
