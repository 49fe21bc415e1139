/*
 * Wraps the store's compatibility web API. Each public method builds one GET request through
 * SendRequestAsync, which picks a URL with GetUri and an Accept header from the ApiKind. The
 * returned content then becomes products, grouped ACAPs, release-note text or binary bytes. Failed
 * or rejected requests yield null content, which each caller turns into an empty list, an empty
 * string or null instead of an exception. Every request goes to the static StoreUrl, so changing
 * it affects later calls on every instance. The ACAP search takes a Product, whose Id comes from
 * the product list.
 */
using Telvonex.LoggerRegistryConfig;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Telvonex.DeviceBrowser.AcapStore.Private
{
    internal class ApiService : IApiService
    {
        /// <summary>
        /// Sent as the bearer token in the Authorization header of every request.
        /// </summary>
        private readonly string apiKey = "YOUR_API_KEY";

        /// <summary>
        /// Base address of the store's compatibility API, ending in '/'. Taken from the environment
        /// variable TELVONEX_STORE_URL when it is set, so runs can point at another server.
        /// </summary>
        public static string StoreUrl { get; set; } = GetStoreUrl();

        private static string GetStoreUrl()
        {
            var url = System.Environment.GetEnvironmentVariable("TELVONEX_STORE_URL");
            if (string.IsNullOrWhiteSpace(url))
            {
                return "https://gateway.api.devicestore.example/info-ext/acap/admin/compatibility/";
            }
            return url.EndsWith("/") ? url : url + "/";
        }

        public async Task<IList<Product>> GetProductsAsync()
        {
            // Null content means the request failed or was rejected; the method then returns an
            // empty list instead of throwing.
            var httpContent = await SendRequestAsync(ApiKind.Product);
            if (httpContent != null)
            {
                var json = await httpContent.ReadAsStringAsync();
                if (json != null)
                    return JsonConvert.DeserializeObject<List<Product>>(json);
            }

            return new List<Product>();
        }

        public async Task<IList<Acap>> GetAcapsAsync(Product product)
        {
            // The product Id goes into the search query; id stays -1 because only the download
            // URLs use it.
            var httpContent = await SendRequestAsync(ApiKind.Acap, -1, product.Id);
            if (httpContent != null)
            {
                var json = await httpContent.ReadAsStringAsync();
                if (json != null)
                    return GetAcaps(json);
            }

            return new List<Acap>();
        }

        public async Task<string> DownloadRelNotesAsync(AcapDownloadable acapDownloadable)
        {
            // The downloadable's Id selects the file. A failed request gives an empty string here,
            // not null.
            var httpContent = await SendRequestAsync(ApiKind.RelNotes, acapDownloadable.Id);
            if (httpContent != null)
                return await httpContent.ReadAsStringAsync();

            return string.Empty;
        }

        public async Task<byte[]> DownloadBinaryAsync(AcapDownloadable acapDownloadable)
        {
            // Unlike the release-notes download, a failed request yields null here.
            var httpContent = await SendRequestAsync(ApiKind.Binary, acapDownloadable.Id);
            if (httpContent != null)
                return await httpContent.ReadAsByteArrayAsync();

            return null;
        }

        /// <summary>
        /// Parses out the ACAPs from the JSON supplied by the server.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public IList<Acap> GetAcaps(string json)
        {
            // Items in "data" are grouped by application.id, giving one Acap per application with
            // one AcapDownloadable per version item. A missing "data" property yields an empty
            // list. Example: three items, two with application id 7 and one with id 9, give two
            // Acaps holding two and one downloadables.
            var acaps = new List<Acap>();
            if (json != null)
            {
                // Make the string into a JToken for further "navigating".
                JToken jObj = JToken.FromObject(JsonConvert.DeserializeObject(json));
                if (jObj["data"] != null)
                {
                    // Group the list by ACAP ID. Each "group" consists of all versions
                    // of an ACAP.
                    foreach (var g in jObj["data"].GroupBy(group => group["application"]["id"]).ToList())
                    {
                        IList<AcapDownloadable> downloadables = new List<AcapDownloadable>();

                        // Get some information from the first item in the group. Info
                        // that is the same for all "items".
                        int id = System.Convert.ToInt32(g.FirstOrDefault()["application"]["id"]);
                        // Id and name come from the first item because all items in a group share
                        // the same application.
                        string name = g.FirstOrDefault()["application"]["name"].ToString();

                        // Iterate over the group (each item being an AcapDownloadable) - the
                        // different versions of the ACAP - and store interesting information.
                        foreach (var item in g)
                        {
                            string version = item["version"].ToString();
                            string hash = item["hash"].ToString();
                            // AcapVersion pairs the application id with the version string. acapId
                            // is the item's own id, which is distinct from the application id.
                            var acapVersion = new AcapVersion(id, version);
                            int acapId = System.Convert.ToInt32(item["id"]);
                            // Products are left as an empty list; this parse does not fill them.
                            downloadables.Add(new AcapDownloadable(acapId, acapVersion, new List<Product>(), hash));
                        }

                        // Only add the ACAP if it contains downloadables.
                        if (downloadables.Any())
                        {
                            acaps.Add(new Acap(id, name, downloadables));
                        }
                    }
                }
            }
            return acaps;
        }

        /// <summary>
        /// Performs Http calls to the Acap Store Web API.
        /// </summary>
        /// <param name="apiKind"></param>
        /// <param name="id"></param>
        /// <param name="productId"></param>
        protected virtual async Task<HttpContent> SendRequestAsync(ApiKind apiKind, int id = -1, int productId = -1)
        {
            // The target depends on the kind: id feeds the download paths and productId feeds the
            // search, with -1 marking an unused value.
            var uri = GetUri(apiKind, id, productId);

            // Redirects are not followed, so a 3xx answer counts as unsuccessful and ends in null.
            // The server certificate is checked by ValidateServerCertificate.
            var handler = new WebRequestHandler
            {
                AllowAutoRedirect = false,
                ClientCertificateOptions = ClientCertificateOption.Manual,
                ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)ValidateServerCertificate
            };
            var httpClient = new HttpClient(handler);

            // Sets the Accept header by kind: JSON for the product and search lists, any type for
            // binaries, and plain text for release notes.
            string acceptParam = "application/json"; 
            
            if (apiKind == ApiKind.Binary)
                acceptParam = "*/*";
            else if(apiKind == ApiKind.RelNotes)
                acceptParam = "text/plain";
            
            var httpRequestMessage = new HttpRequestMessage
            {
                RequestUri = uri,
                Method = HttpMethod.Get,
                Headers =
                {
                    { HttpRequestHeader.Authorization.ToString(), "Bearer " + apiKey },
                    { HttpRequestHeader.Accept.ToString(), acceptParam }
                }
            };

            var defaultErrorMsg = "Error when querying acap API";
            try
            {
                // Only HttpRequestException is caught; other exceptions, such as task
                // cancellation, propagate to the caller.
                var result = await httpClient.SendAsync(httpRequestMessage);

                if (result.IsSuccessStatusCode)
                {
                    return result.Content;
                }
                else
                {
                    // 407 and 403 are only logged. Any other failing status is sent to the tracker
                    // with its status, reason phrase and request URI.
                    if (result.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        Log.Error(defaultErrorMsg + ": (407) Proxy Authentication Required");
                    }
                    else if(result.StatusCode == HttpStatusCode.Forbidden)
                    {
                        Log.Error(defaultErrorMsg + ": (403) Forbidden");
                    }
                    else
                    {
                        var errorMsg = $"StatusCode = {result.StatusCode}\n" +
                                       $"ReasonPhrase = {result.ReasonPhrase}\nRequest = {uri}";
                        Tracker.Instance.TrackError(defaultErrorMsg, null, errorMsg);
                    }
                }
            }
            catch(HttpRequestException ex)
            {
                Log.Error($"{defaultErrorMsg}", ex);
            }

            // Reached on any non-success status or caught request exception.
            return null;
        }

        private System.Uri GetUri(ApiKind apiKind, int id, int productId)
        {
            string url;
            // Builds the path relative to StoreUrl. Example: Binary with id 42 gives
            // "42/download?type=BIN". Acap with product 5 asks for the recommended ACAPs of
            // product 5, with up to 9999 items on one page.
            switch (apiKind)
            {
                case ApiKind.Acap:
                    url = $"search?product.level=RECOMMENDED&products={productId}";
                    url += "&includeProducts=false&per_page=9999";
                    break;
                case ApiKind.Product:
                    url = $"product?per_page=9999";
                    break;
                case ApiKind.Binary:
                    url = $"{id}/download?type=BIN";
                    break;
                case ApiKind.RelNotes:
                    url = $"{id}/download?type=REL_NOTES";
                    break;
                default:
                    // Any ApiKind other than the four handled ones throws before a request is
                    // sent.
                    throw new System.NotImplementedException("ApiKind: " + apiKind.ToString() + " not supported");
            }


       return new System.Uri(StoreUrl + url);
        }


        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain,
                                               SslPolicyErrors sslPolicyErrors)
        {
            // Each checked policy error rejects the connection with its own log message. True is
            // returned only when none of the three flags is set.
            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable))
            {
                // Certificate not available
                Log.Error("Certificate not available.");
                return false;
            }
            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
            {
                // Certificate name mismatch
                Log.Error("Certificate name mismatch");
                return false;
            }
            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors))
            {
                // Certificate chain errors
                Log.Error("Certificate chain errors");
                return false;
            }

            return true;
        }
    }
}
