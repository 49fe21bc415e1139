/*
 * Sends HTTP GET and POST requests to one network device and returns the response body as a
 * string, turning failures into DeviceDriverException subtypes. Each public send method gets a URI
 * and a credential cache from the NetworkDevice settings through GetUriBuilder, then hands off to
 * DownloadStringAsync, which issues an HttpWebRequest with redirects off, maps status codes and
 * WebException states to exceptions, and logs a trimmed copy of the body. Server certificates are
 * checked by ValidateServerCertificate against the SecurityOptions flags, and the fields
 * isCertificateValidationException and chainErrorsHosts carry state from that callback to later
 * code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.OptimizerCommon.Network
{
    internal class DeviceDriver : IDeviceDriver
    {
        /// <summary>
        /// Shared by all instances; the first constructor that finds it null creates and starts the
        /// service, whose Start sets a framework-wide header-parsing option through reflection, so
        /// later drivers skip that step.
        /// </summary>
        private static UnsafeHeaderService unsafeHeaderService;

        private NetworkDevice networkDevice;

        /// <summary>
        /// Set when ValidateServerCertificate throws and cleared at the start of each validation;
        /// the catch in DownloadStringAsync reads it to tell a callback failure from other
        /// WebExceptions.
        /// </summary>
        private bool isCertificateValidationException = false;

        /// <summary>
        /// Hosts whose certificate chain errors have already been logged in full. Because
        /// networkDevice is only set in the constructor, this holds at most one host per driver.
        /// </summary>
        private HashSet<string> chainErrorsHosts = new HashSet<string>();

        public DeviceDriver(NetworkDevice networkDevice)
        {
            if (unsafeHeaderService == null)
            {
                unsafeHeaderService = new UnsafeHeaderService();
                unsafeHeaderService.Start();
            }

            this.networkDevice = networkDevice;
            // Logging is on by default, and logged response bodies are cut to 256 characters.
            LoggingEnabled = true;
            LoggingMaxResponseLength = 256;
        }

        public bool LoggingEnabled { get; set; }

        public int LoggingMaxResponseLength { get; set; }

        /// <summary>
        /// Advertises that this driver can set a request content type and send binary POST bodies,
        /// as the contentType and byte[] overload below does.
        /// </summary>
        public DeviceDriverCapability Capabilities
            => DeviceDriverCapability.ContentType 
             | DeviceDriverCapability.BinaryPost;

        public async Task<string> SendGetCommandAsync(
            string path,
            string query,
            CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                Log.Debug($"Sending GET command: {path}?{query}");
            }

            // GetUriBuilder fixes scheme, host and port; only path and query are set here, so the
            // credential cache entries, keyed by scheme, host and port, still match the final URI.
            var uriBuilder = GetUriBuilder(out var credentials);
            
            uriBuilder.Path = path;
            uriBuilder.Query = query;

            return await DownloadStringAsync(uriBuilder.Uri, credentials, networkDevice.SecurityOptions, ct);
        }

        public async Task<string> SendPostCommandAsync(
            string path,
            string postData,
            CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                // Newlines become spaces so the body logs on one line. A null postData throws here
                // when logging is on, or in GetBytes when it is off.
                Log.Debug($"Sending POST command: {path}: {postData.Replace('\n', ' ')}");
            }

            var byteArray = Encoding.UTF8.GetBytes(postData);
            // The string body is sent as UTF-8 with an empty query and no content type, so
            // request.ContentType is left unset.
            return await SendPostCommandAsync(path, string.Empty, byteArray, null, ct);
        }

        /// <summary>
        /// Unlike the other send methods, this one logs no request line; DownloadStringAsync still
        /// logs the response.
        /// </summary>
        public async Task<string> SendPostCommandAsync(
            string path,
            string query,
            byte[] postData,
            string contentType = null,
            CancellationToken ct = default)
        {
            var uriBuilder = GetUriBuilder(out var credentials);

            uriBuilder.Path = path;
            uriBuilder.Query = query;

            return await DownloadStringAsync(uriBuilder.Uri, credentials, networkDevice.SecurityOptions, ct, postData, contentType);
        }

        /// <summary>
        /// Picks HTTPS and HttpsPort when ForceHttps is set, otherwise HTTP and HttpPort; e.g.
        /// ports 80 and 443 without ForceHttps give an http URI on port 80.
        /// </summary>
        private UriBuilder GetUriBuilder(out ICredentials credentials)
        {
            UriBuilder uriBuilder = new UriBuilder();
            uriBuilder.Host = networkDevice.Host;

            if (networkDevice.SecurityOptions.HasFlag(SecurityOptions.ForceHttps))
            {
                uriBuilder.Port = networkDevice.HttpsPort;
                uriBuilder.Scheme = "https://";
            }
            else
            {
                uriBuilder.Port = networkDevice.HttpPort;
                uriBuilder.Scheme = "http://";
            }

            credentials = CreateCredentials(
                networkDevice.Host,
                networkDevice.HttpPort, 
                networkDevice.HttpsPort, 
                networkDevice.UserName, 
                networkDevice.Password,
                networkDevice.SecurityOptions);

            return uriBuilder;
        }

        /// <summary>
        /// Registers the same user name and password for each scheme the device may challenge with:
        /// the HTTPS base always gets BASIC and DIGEST, and when ForceHttps is off the HTTP base
        /// gets DIGEST, plus BASIC only if ForceDigest is off too. With ForceHttps and ForceDigest
        /// both set, BASIC is still offered over HTTPS.
        /// </summary>
        private ICredentials CreateCredentials(
            string host, int httpPort, 
            int httpsPort, string userName, 
            string password, SecurityOptions securityOptions)
        {
            CredentialCache credentials = new CredentialCache();

            var networkCredential = new NetworkCredential(userName, password);

            var uriBuilder = new UriBuilder();
            uriBuilder.Host = host;
            uriBuilder.Scheme = "https://";
            uriBuilder.Port = httpsPort;
            // The builder has no path, so AbsoluteUri is the host root and each cache entry
            // matches, by prefix, any path on that scheme and port.
            string uri = uriBuilder.Uri.AbsoluteUri;

            credentials.Add(new Uri(uri), "BASIC", networkCredential);
            credentials.Add(new Uri(uri), "DIGEST", networkCredential);

            if (!securityOptions.HasFlag(SecurityOptions.ForceHttps))
            {
                uriBuilder.Scheme = "http://";
                uriBuilder.Port = httpPort;
                uri = uriBuilder.Uri.AbsoluteUri;
                credentials.Add(new Uri(uri), "DIGEST", networkCredential);

                if (!securityOptions.HasFlag(SecurityOptions.ForceDigest))
                {
                    credentials.Add(new Uri(uri), "BASIC", networkCredential);
                }
            }

            return credentials;
        }
        

        /// <summary>
        /// postData picks the method: null sends a GET, anything else a POST with ContentLength set
        /// to its byte count. On success the whole body is read as text; on failure the catch turns
        /// the WebException into a typed exception.
        /// </summary>
        private async Task<string> DownloadStringAsync(
            Uri uri, 
            ICredentials credentials,
            SecurityOptions securityOptions,
            CancellationToken ct = default,
            byte[] postData = null, 
            string contentType = null)
        {
            // Used only for the GetCredential probe below; the request itself answers whatever
            // scheme the server challenges with from the cache.
            string authenticationType = securityOptions.HasFlag(SecurityOptions.ForceDigest) 
                ? "DIGEST" : "BASIC";

            // If MD5 is not supported the next call will throw an
            // exception with an inner NotSupportedException.
            credentials.GetCredential(uri, authenticationType);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            // Redirects are not followed, so a 302 reaches the status check below.
            request.AllowAutoRedirect = false;
            request.Credentials = credentials;
            // The callback is attached to this request, so its checks use this device's
            // SecurityOptions.
            request.ServerCertificateValidationCallback += ValidateServerCertificate;

            if (contentType != null)
            {
                request.ContentType = contentType;
            }

            try
            {
                // Normally this code could be DRYed up but for some odd reason
                // we must get the request stream while ct is registered so the
                // call can be canceled.
                using (ct.Register(() => request.Abort(), useSynchronizationContext: false))
                {
                    // The body is written inside the cancellation registration, so an Abort from
                    // ct can interrupt writing the request stream as well as waiting for the
                    // response.
                    if (postData != null)
                    {
                        request.Method = "POST";
                        request.ContentLength = postData.Length;
                        var requestStream = await request.GetRequestStreamAsync();
                        requestStream.Write(postData, 0, postData.Length);
                        requestStream.Close();
                    }

                    using (HttpWebResponse webResponse = (HttpWebResponse)await request.GetResponseAsync())
                    {
                        // Only 302 Found becomes an exception; any other non-error status has its
                        // body read and returned.
                        if (webResponse.StatusCode == HttpStatusCode.Found)
                        {
                            throw new RedirectionException("Redirection not allowed.");
                        }

                        string response = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                        LogResponse(response);
                        return response;
                    }
                }
            }
            catch (WebException e)
            {
                // ProtocolError means the server sent an error status; only 401, 404 and 503 are
                // mapped here, and other codes fall through to the generic DeviceDriverException
                // at the end.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    using (HttpWebResponse webResponse = (HttpWebResponse)e.Response)
                    {
                    if (webResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // With ForceDigest set, a 401 whose challenge lacks Digest is reported as
                        // an authentication failure; every other 401 is treated as refused
                        // credentials.
                        if (securityOptions.HasFlag(SecurityOptions.ForceDigest) && 
                            !IsDigestSupported(webResponse))
                        {
                            throw new AuthenticationException("Digest authentication not supported.", e);
                        }
                        else
                        {
                            throw new AuthorizationException("Access denied.", e);
                        }
                    }
                    else if (webResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new NotFoundException();
                    }
                    else if (webResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new DeviceDriverException("Service Unavailable", e);
                    }
                    }
                }
                else if (e.Status == WebExceptionStatus.ReceiveFailure)
                {
                    throw new DeviceDriverException("No response from server.", e);
                }
                else if (e.Status == WebExceptionStatus.ConnectFailure)
                {
                    throw new DeviceDriverException("Unable to establish connection.", e);
                }
                else if (e.Status == WebExceptionStatus.TrustFailure)
                {
                    throw new DeviceDriverException("Trust failure.", e);
                }
                else if (e.Status == WebExceptionStatus.RequestCanceled)
                {
                    // An Abort from the ct registration surfaces as RequestCanceled and is
                    // rethrown as a plain OperationCanceledException that does not carry the
                    // token.
                    throw new OperationCanceledException();
                }
                else if (isCertificateValidationException)
                {
                    throw new AggregateException("Unexpected validation exception", e);
                }

                // Any state not matched above, including unmapped HTTP error codes, is logged and
                // rethrown as a DeviceDriverException with the original message.
                Log.Error("Unexpected WebException:", e);
                throw new DeviceDriverException(e.Message, e);
            }
        }

        /// <summary>
        /// Does a case-sensitive search for "Digest" anywhere in WWW-Authenticate; a missing or
        /// empty header counts as no digest support.
        /// </summary>
        private bool IsDigestSupported(HttpWebResponse webResponse)
        {
            var authHeader = webResponse.Headers.Get("WWW-Authenticate");

            if (string.IsNullOrEmpty(authHeader))
                return false;

            return authHeader.IndexOf("Digest") > -1;
        }

        /// <summary>
        /// With the default limit of 256, a 300-character body keeps its first 256 characters plus
        /// "... [truncated]", then every run of whitespace, newlines included, collapses to one
        /// space; an empty or null body logs as "&lt;empty&gt;".
        /// </summary>
        private void LogResponse(string response)
        {
            if (!LoggingEnabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(response))
            {
                response = "<empty>";
            }
            else
            {
                if (response.Length > LoggingMaxResponseLength)
                {
                    response = response.Substring(0, LoggingMaxResponseLength);
                    response += "... [truncated]";
                }

                response = Regex.Replace(response, @"\s+", " ");
            }

            Log.Debug("Response: {0}", response);
        }
        
        /// <summary>
        /// Accepts the certificate unless a check fails: a missing certificate is rejected, a name
        /// mismatch only when ValidateHostname is set, and chain errors only when
        /// ValidateCertificate is set. Errors without their flag are ignored. A false return makes
        /// the request fail with a TrustFailure WebException.
        /// </summary>
        private bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            try
            {
                // Cleared on every call so a throw in an earlier handshake does not mark later
                // requests.
                isCertificateValidationException = false;

                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable))
                {
                    Log.Error($"Certificate not available for {networkDevice.Host}.");
                    return false;
                }

                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch) &&
                    networkDevice.SecurityOptions.HasFlag(SecurityOptions.ValidateHostname))
                {
                    Log.Error($"Certificate name mismatch for {networkDevice.Host}");
                    return false;
                }

                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors) &&
                    networkDevice.SecurityOptions.HasFlag(SecurityOptions.ValidateCertificate))
                {
                    var logChain = string.Empty;

                    // The full chain dump is logged only the first time this host shows chain
                    // errors; repeats log just the one-line error.
                    if (!chainErrorsHosts.Contains(networkDevice.Host))
                    {
                        chainErrorsHosts.Add(networkDevice.Host);
                        logChain = $"\n{LogX509Chain(chain)}";
                    }

                    Log.Error($"Certificate chain errors for {networkDevice.Host}{logChain}");
                    return false;
                }

                return true;
            }
            catch
            {
                // Records that the callback itself failed before rethrowing, so
                // DownloadStringAsync can report it as an AggregateException.
                isCertificateValidationException = true;
                throw;
            }
        }

        /// <summary>
        /// Builds a tab-indented text dump of the chain: overall statuses first, then for each
        /// element its issuer, expiry, Verify result, information, extension count and element
        /// statuses.
        /// </summary>
        private string LogX509Chain(X509Chain chain)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("\tChain elements synchronized? {0}", chain.ChainElements.IsSynchronized);

            foreach (X509ChainStatus status in chain.ChainStatus)
            {
                sb.AppendFormat("\n\tChain status: {0} - {1}", status.Status, status.StatusInformation.Trim());
            }

            foreach (X509ChainElement element in chain.ChainElements)
            {
                sb.Append("\n\t\t---------------------");
                sb.AppendFormat("\n\t\tElement issuer name: {0}", element.Certificate.Issuer);
                sb.AppendFormat("\n\t\tElement certificate valid until: {0}", element.Certificate.NotAfter);
                sb.AppendFormat("\n\t\tElement certificate is valid: {0}", element.Certificate.Verify());
                sb.AppendFormat("\n\t\tElement information: {0}", element.Information);
                sb.AppendFormat("\n\t\tNumber of element extensions: {0}", element.Certificate.Extensions.Count);

                foreach (X509ChainStatus status in element.ChainElementStatus)
                {
                    sb.AppendFormat("\n\t\t\t{0} - {1}", status.Status.ToString(), status.StatusInformation.Trim());
                }
            }

            return sb.ToString();
        }
    }
}
