/*
 * Holds one downloadable ACAP build: its id, version, expected hash and compatible products.
 * CompatibleProducts stays a mutable list, which AcapUpdateHandler extends as it merges each
 * product's ACAP list.
 */
namespace Telvonex.DeviceBrowser.AcapStore {
    using System.Collections.Generic;
    using Telvonex.DeviceBrowser.AcapStore.Private;
    
    
    internal class AcapDownloadable {
        public AcapDownloadable(int id, AcapVersion acapVersion, IList<Private.Product> compatibleProducts, string hash) {
            this.Id = id;
            this.AcapVersion = acapVersion;
            this.CompatibleProducts = compatibleProducts;
            this.Hash = hash;
        }

        public int Id { get; }

        public AcapVersion AcapVersion { get; }

        public string Hash { get; }

        public IList<Private.Product> CompatibleProducts { get; }
    }
}
