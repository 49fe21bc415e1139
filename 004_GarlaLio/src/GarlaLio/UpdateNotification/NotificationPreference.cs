/*
 * Three notification levels: all, major, or none; All is the default value 0.
 */
namespace GarlaLio.UpdateNotification
{
    internal enum NotificationPreference
    {
        All,
        Major,
        None
    }
}
