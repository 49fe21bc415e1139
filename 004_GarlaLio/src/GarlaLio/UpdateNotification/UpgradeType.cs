/*
 * Four upgrade kinds, ending with NotAvailable; Local is the default value 0.
 */
namespace GarlaLio.UpdateNotification
{
    public enum UpgradeType
    {
        Local,
        LocalAdmin,
        Remote,
        NotAvailable
    }
}
