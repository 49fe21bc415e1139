namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// The installation's default for update notifications, as set by the installer.
    /// </summary>
    internal enum NotificationSetting
    {
        NotSet,
        Enable,
        Disable
    }
}
