/*
 * Carries one frame's MetadataData to OnSendMetadataCommand subscribers; the payload is fixed at
 * construction.
 */
namespace GarlaLio.PtzAutotracking
{
    using GarlaLio.PtzAutotracking.Shapes;

    internal class SendMetadataArgs
    {
        public SendMetadataArgs(MetadataData metadata)
        {
            this.Metadata = metadata;
        }

        public MetadataData Metadata { get; }
    }
}
