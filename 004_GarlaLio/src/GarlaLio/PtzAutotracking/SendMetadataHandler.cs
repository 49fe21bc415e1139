/*
 * Delegate for handlers that receive a sender and SendMetadataArgs.
 */
namespace GarlaLio.PtzAutotracking
{
    internal delegate void SendMetadataHandler(object sender, SendMetadataArgs args);
}
