/*
 * Finds ACAP updates for devices from a remote catalog and remembers versions the user chose to
 * forget. InitializeAsync must run first: it fetches the product list, marks every product as not
 * yet fetched, and loads forgotten versions from an XML file. UpdateAcapListAsync then fetches
 * ACAP lists once per product whose model name matches the device and merges them into acapList.
 * GetAcapUpdate and IsUpdateAvailable read only that merged list. Forgotten versions live in
 * settings and are written back to disk after each add or remove.
 */
namespace Telvonex.DeviceBrowser.AcapStore {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using Telvonex.DeviceBrowser.AcapStore.Private;

    internal class AcapUpdateHandler : IAcapUpdateHandler {
        private IApiService apiService;
        /// <summary>
        /// ACAPs merged across all fetched products; a downloadable offered for several products is
        /// kept once, with each of those products in its CompatibleProducts.
        /// </summary>
        private IList<Private.Acap> acapList = new List<Private.Acap>();
        /// <summary>
        /// Maps each catalog product to whether its ACAP list has already been fetched and merged,
        /// so repeated device lookups call the service once per product.
        /// </summary>
        private IDictionary<Private.Product, bool> productsChecked = new Dictionary<Private.Product, bool>();
        private UpdateSettings settings = new UpdateSettings();
        private string filePath;
        private XmlSerializer serializer = new XmlSerializer(typeof(UpdateSettings));

        public AcapUpdateHandler(string cachePath) {
            this.filePath = Path.Combine (cachePath, "DeviceBrowserUpdateSettings.xml");
        }

        /// Whether AcapUpdateHandler class is correctly initialized or not.
        public bool IsInitialized { get; private set; }

        public async Task InitializeAsync() {
            this.apiService = new ApiService();
            IList<Private.Product> products = await this.apiService.GetProductsAsync();
            this.productsChecked = ((List<Private.Product>)products).ToDictionary(p => p, p => false);
            LoadForgottenVersions();
            // Stays false when the service returns no products, which turns UpdateAcapListAsync
            // into a no-op.
            IsInitialized = productsChecked.Any();
        }

        public async Task UpdateAcapListAsync(Device device)
        {
            if (!this.IsInitialized) {
                return;
            }
            string modelName = GetModelName(device);
            // Matching is by substring, and when GetModelName finds no model code it returns an
            // empty string, which Contains matches against every product. The keys are snapshotted
            // into a list before the loop updates productsChecked.
            var matchingProducts = new List<Private.Product>(this.productsChecked.Keys.Where(p => p.ModelName.Contains(modelName)));
            foreach (Private.Product product in matchingProducts) {
                if (!this.productsChecked[product]) {
                    MergeAcapList(await this.apiService.GetAcapsAsync(product), product);
                    // Set only after the merge returns, so a fetch that throws leaves the product
                    // unmarked and it is tried again on the next call.
                    this.productsChecked[product] = true;
                }
            }
        }

        /// Returns an ACAP if an update is available, or null otherwise.
        public AcapDownloadable GetAcapUpdate(AcapVersion acapVersion, Device device) {
            string modelName = GetModelName(device);
            // An empty model name, from a null device or a model with no code, always yields null.
            if (modelName != string.Empty) {
                /// Find ACAPs with the same ID.
                var matchingAcap = this.acapList.FirstOrDefault(a => a.Id == acapVersion.Id);
                if (matchingAcap != null) {
                    /// Find compatible Downloadables.
                    var matchingDownloadables = matchingAcap.Downloadables.Where(d => d.CompatibleProducts.Any(p => p.ModelName.Contains(modelName)));
                    if (matchingDownloadables != null) {
                        /// Find latest version.
                        string latestVersion = matchingDownloadables.Select(d => d.AcapVersion.Version).Aggregate((string)null, (m, v) => m == null || CompareVersions(v, m) > 0 ? v : m);
                        // Returns the first downloadable with that version, even when it is not
                        // newer than the installed one; IsUpdateAvailable does that comparison.
                        return matchingDownloadables.FirstOrDefault(d => d.AcapVersion.Version == latestVersion);
                    }
                }
            }
            return null;
        }

        /// Returns true if there is an ACAP update available, or false otherwise.
        public bool IsUpdateAvailable(AcapVersion acapVersion, Device device, bool hideForgotten) {
            AcapDownloadable acapDownloadable = GetAcapUpdate(acapVersion, device);
            if (acapDownloadable != null) {
                var newAcapVersion = acapDownloadable.AcapVersion;
                /// Hide update if it is forgotten and the preference setting is set to hiding.
                if (hideForgotten && IsVersionForgotten(newAcapVersion)) {
                    return false;
                }
                // Compared part by part, numerically where both parts are numbers.
                return CompareVersions(acapVersion.Version, newAcapVersion.Version) < 0;
            }
            return false;
        }

        public async Task<byte[]> DownloadAcapBinaryAsync(AcapDownloadable acapDownloadable) {
            byte[] binary = await this.apiService.DownloadBinaryAsync(acapDownloadable);
            // Compares the lowercase hex SHA-256 of the bytes with Hash by exact string equality;
            // a null binary is returned without a check.
            if (binary != null && this.GetHash(binary) != acapDownloadable.Hash) {
                throw new Exception("ACAP binary integrity check failed");
            }
            return binary;
        }

        public async Task<string> DownloadAcapRelNotesAsync(AcapDownloadable acapDownloadable) {
            string relNotes = await this.apiService.DownloadRelNotesAsync(acapDownloadable);
            return relNotes;
        }

        ///Returns the ACAP name provided an acapVersion
        public string GetAcapName(int id) {
            Private.Acap acap = this.acapList.FirstOrDefault(a => a.Id == id);
            if (acap != null) {
                return acap.Name;
            }
            return string.Empty;
        }

        public string GetModelName(Device device) {
            if (device != null) {
                Regex rgx = new Regex("[A-Z]\\d{4}");
                // Takes the first capital letter followed by four digits, for example "M3045" from
                // "M3045-V"; when nothing matches, Value is an empty string.
                return rgx.Match(device.Model).Value;
            }
            return string.Empty;
        }

        public void AddForgottenVersion(AcapDownloadable acapDownloadable) {
            this.settings.ForgottenVersions.Add(acapDownloadable.AcapVersion);
            // Rewrites the whole settings file after each change.
            SaveForgottenVersions();
        }

        public void RemoveForgottenVersion(AcapDownloadable acapDownloadable) {
            this.settings.ForgottenVersions.Remove(acapDownloadable.AcapVersion);
            SaveForgottenVersions();
        }

        private void MergeAcapList(IList<Private.Acap> newAcapList, Private.Product product) {
            foreach (Private.Acap acap in newAcapList) {
                /// Add compatible product for each downloadable in the new list.
                ((List<AcapDownloadable>)acap.Downloadables).ForEach(d => d.CompatibleProducts.Add(product));
                if (!this.acapList.Any(a => a.Id == acap.Id)) {
                    /// ACAP previously not in list, add it.
                    acapList.Add(acap);
                }
                else {
                    foreach (AcapDownloadable downloadable in acap.Downloadables) {
                        // The id lookup spans the downloadables of every ACAP in acapList. On a
                        // match, the product is added to the first downloadable with that id.
                        if (!this.acapList.Any(a => a.Downloadables.Any(d => d.Id == downloadable.Id))) {
                            /// Downloadable was not in existing list. Add it!
                            this.acapList.First(a => a.Id == acap.Id).Downloadables.Add(downloadable);
                        }
                        else {
                            /// Downloadable already exists. Add the product to CompatibleProducts. 
                            this.acapList.SelectMany(a => a.Downloadables.Where(d => d.Id == downloadable.Id)).First().CompatibleProducts.Add(product);
                        }
                    }
                }
            }
        }

        /// Returns true if given version is in the list, or false otherwise.
        private bool IsVersionForgotten(AcapVersion acapVersion) {
            // A version counts as forgotten when any stored entry with the same ACAP id has an
            // equal or higher version; forgetting 2.0, for example, also hides an offered 1.5 of
            // that ACAP.
            return this.settings.ForgottenVersions.Any(v => v.Id == acapVersion.Id && CompareVersions(v.Version, acapVersion.Version) >= 0);
        }

        /// Compares dotted versions part by part, numerically where both parts are numbers.
        private static int CompareVersions(string a, string b) {
            if (a == null || b == null) {
                // Ordinal comparison puts null before any string and treats two nulls as equal.
                return string.CompareOrdinal(a, b);
            }
            string[] x = a.Split('.');
            string[] y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++) {
                // Missing parts count as "0", so 1.2 equals 1.2.0.
                string px = i < x.Length ? x[i] : "0";
                string py = i < y.Length ? y[i] : "0";
                int nx, ny;
                // The comparison is numeric when both parts parse, so 10 is above 9; otherwise it
                // falls back to ordinal text, so "10" sorts before "2b".
                int result = int.TryParse(px, out nx) && int.TryParse(py, out ny) ? nx.CompareTo(ny) : string.CompareOrdinal(px, py);
                if (result != 0) {
                    return result;
                }
            }
            return 0;
        }

        /// Create hash with SHA256-function.
        private string GetHash(byte[] binary) {
            byte[] hash = SHA256.Create().ComputeHash(binary);          
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash) {
                // Two lowercase hex digits per byte, giving 64 characters for a SHA-256 digest.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        
        private void SaveForgottenVersions ()
        {
            try {
                // Overwrites any existing file with the current settings.
                using (StreamWriter writer = new StreamWriter (this.filePath)) {
                    this.serializer.Serialize (writer, this.settings);
                }
            }
            catch (Exception ex) {
                // The failure is reported and swallowed, so the in-memory change stands even when
                // it was not saved.
                Tracker.Instance.TrackError ("Saving Forgotten ACAP Versions Failed", ex);
            }
        }

        private void LoadForgottenVersions ()
        {
            try {
                // If there is no file, the default empty settings from the field initializer are
                // kept.
                if (File.Exists (this.filePath)) {
                    using (FileStream file = new FileStream (this.filePath, FileMode.Open)) {
                        this.settings = (UpdateSettings)this.serializer.Deserialize (file);
                    }
                }
            }
            catch (Exception ex) {
                // Any open or deserialize failure is reported, not rethrown, so initialization
                // continues.
                Tracker.Instance.TrackError ("Loading Forgotten ACAP Versions Failed", ex);
                // Fall back to default, empty settings.
                this.settings = new UpdateSettings ();
            }
        }
    }
}
