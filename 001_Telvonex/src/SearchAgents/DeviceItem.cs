/*
 * Resolves VideoOS.Platform configuration items. It gets a metadata item from an id string, and it
 * steps between cameras and metadata devices by taking the first related item of the wanted Kind.
 * GetMetadataDevices applies that camera-to-metadata step to many cameras.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.SearchAgents
{
    public static class DeviceItem
    {
        public static Item GetMetaDataItem(string id)
        {
            // new Guid throws if id is null or not in a valid Guid format, before any lookup runs.
            return VideoOS.Platform.Configuration.Instance.GetItem(new System.Guid(id), VideoOS.Platform.Kind.Metadata);
        }
        
        public static Item GetFirstRelatedCamera(Item metaData)
        {
            return metaData.GetRelated().FirstOrDefault(r => r.FQID.Kind == VideoOS.Platform.Kind.Camera);
        }

        public static Item GetFirstRelatedMetadataDevice(Item camera)
        {
            return camera.GetRelated().FirstOrDefault(r => r.FQID.Kind == VideoOS.Platform.Kind.Metadata);
        }

        public static List<Item> GetMetadataDevices(IEnumerable<Item> cameraItems)
        {
            var metadataItems = new List<Item>();
            
            foreach (Item camera in cameraItems)
            {
                Item meta = GetFirstRelatedMetadataDevice(camera);
                // Cameras without a related metadata device are skipped, so the result can be
                // shorter than the input.
                if (meta != null)
                {
                    metadataItems.Add(meta);
                }
            }
            return metadataItems;
        }
    }
}
