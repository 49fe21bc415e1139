/*
 * Contract for checking a file and returning a failure reason.
 */
namespace GarlaLio.UpdateNotification
{
    internal interface IFileValidationService
    {
        bool IsValid(string fileLocation, out string error);
    }
}
