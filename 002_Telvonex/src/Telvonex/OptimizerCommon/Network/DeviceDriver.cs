/*
 * Sends HTTP GET and POST commands to a network device through HttpWebRequest and turns each
 * response into a string or each failure into a DeviceDriverException subtype. A DeviceDriver
 * reads host, ports, credentials and security flags from a NetworkDevice. For each call it builds
 * a URI and a credential cache, then DownloadStringAsync runs the request while
 * ValidateServerCertificate judges TLS certificates by those flags. Creating the first
 * DeviceDriver starts UnsafeHeaderService once, held in a static field, which sets a non-public
 * System.Net setting through reflection before any request is sent. The certificate callback and
 * the exception handler share a per-instance flag.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Turns on System.Net's unsafe header parsing without a configuration file entry, by setting a
    /// private field on the internal settings object that HttpWebRequest reads.
    /// </summary>
    public class UnsafeHeaderService
    {
        public void Start()
        {
            SetAllowUnsafeHeaderParsing20();
        }

        /// <summary>
        /// Goes from the public SettingsSection type to its assembly and loads the internal
        /// SettingsSectionInternal type. It reads that type's static non-public Section property to
        /// reach the live settings instance, then sets the instance's private
        /// useUnsafeHeaderParsing field to true. Each step logs an error when its result is null.
        /// </summary>
        static void SetAllowUnsafeHeaderParsing20()
        {
            Assembly aNetAssembly = Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));
            if (aNetAssembly == null)
                Log.Error("Could not get assembly for SettingsSection - could not enable unsafe headers");

            Type aSettingsType = aNetAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");

            if (aSettingsType == null)
                Log.Error("Could not get SettingsSectionInternal type - could not enable unsafe headers");

            object anInstance = aSettingsType.InvokeMember("Section",
              BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { }, System.Globalization.CultureInfo.InvariantCulture);

            if (anInstance == null)
                Log.Error("Could not get instance of Section - could not enable unsafe headers");

            FieldInfo aUseUnsafeHeaderParsing = aSettingsType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);

            if (aUseUnsafeHeaderParsing == null)
                Log.Error("Could not get field info - could not enable unsafe headers");

            aUseUnsafeHeaderParsing.SetValue(anInstance, true);
        }
    }

    /// <summary>
    /// Thrown by the driver when the device answers 401 while digest is forced and the
    /// WWW-Authenticate header offers no digest scheme.
    /// </summary>
    [Serializable]
    public class AuthenticationException : DeviceDriverException
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string message) : base(message)
        {
        }

        public AuthenticationException(string message, System.Exception inner) : base(message, inner)
        {
        }

        protected AuthenticationException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Thrown by the driver for every other 401 answer, meaning the device refused the credentials.
    /// </summary>
    [Serializable]
    public class AuthorizationException : DeviceDriverException
    {
        public AuthorizationException()
        {
        }

        public AuthorizationException(string message) : base(message)
        {
        }

        public AuthorizationException(string message, System.Exception inner) : base(message, inner)
        {
        }

        protected AuthorizationException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Talks to one device over HTTP or HTTPS. Its certificate-validation state is per instance, so
    /// concurrent requests on one instance share it.
    /// </summary>
    internal class DeviceDriver : IDeviceDriver
    {
        /// <summary>
        /// Hosts whose certificate chain details have already been logged; later chain failures for
        /// these hosts log only the one-line error.
        /// </summary>
        private HashSet<string> chainErrorsHosts = new HashSet<string>();
        /// <summary>
        /// Static, so the reflection switch in UnsafeHeaderService is applied only when the first
        /// driver is constructed.
        /// </summary>
        private static UnsafeHeaderService unsafeHeaderService;
        private NetworkDevice networkDevice;
        /// <summary>
        /// Set by ValidateServerCertificate when it throws, and read in DownloadStringAsync's catch
        /// to report that case as an AggregateException.
        /// </summary>
        private bool isCertificateValidationException;


        /// <summary>
        /// Responses are logged by default, cut to 256 characters.
        /// </summary>
        public DeviceDriver(NetworkDevice networkDevice)
        {
            if (unsafeHeaderService == null)
            {
                unsafeHeaderService = new UnsafeHeaderService();
                unsafeHeaderService.Start();
            }
            this.networkDevice = networkDevice;
            LoggingEnabled = true;
            LoggingMaxResponseLength = 256;
        }
        public bool LoggingEnabled { get; set; }
        public int LoggingMaxResponseLength { get; set; }

        /// <summary>
        /// Advertises support for a caller-chosen content type and for binary POST bodies, which
        /// the byte[] overload of SendPostCommandAsync provides.
        /// </summary>
        public DeviceDriverCapability Capabilities => DeviceDriverCapability.ContentType | DeviceDriverCapability.BinaryPost;

        /// <summary>
        /// Issues a GET, the request's default method because no body is passed, to the given path
        /// and query on the device.
        /// </summary>
        public async Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                Log.Debug("Sending GET command: " + path + "?" + query);
            }
            ICredentials credentials;
            var builder = GetUriBuilder(out credentials);
            builder.Path = path;
            builder.Query = query;
            return await DownloadStringAsync(builder.Uri, credentials, networkDevice.SecurityOptions, ct);
        }
        /// <summary>
        /// Encodes the text body as UTF-8 and delegates with an empty query and no content type;
        /// logging replaces newlines with spaces so the body stays on one log line.
        /// </summary>
        public async Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                Log.Debug("Sending POST command: " + path + ": " + postData.Replace('\n', ' '));
            }
            byte[] data = Encoding.UTF8.GetBytes(postData);
            return await SendPostCommandAsync(path, string.Empty, data, null, ct);
        }
        /// <summary>
        /// Builds the URI and passes the raw body and optional content type to DownloadStringAsync,
        /// which switches to POST because the body is non-null.
        /// </summary>
        public async Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType = null, CancellationToken ct = default)
        {
            ICredentials credentials;
            var builder = GetUriBuilder(out credentials);
            builder.Path = path;
            builder.Query = query;
            return await DownloadStringAsync(builder.Uri, credentials, networkDevice.SecurityOptions, ct, postData, contentType);
        }

        /// <summary>
        /// ForceHttps decides scheme and port: with it the URI is https on HttpsPort, without it
        /// http on HttpPort. The returned credentials cover whichever schemes CreateCredentials
        /// allows, so the cache has an entry for the URI that is used.
        /// </summary>
        private UriBuilder GetUriBuilder(out ICredentials credentials)
        {
            System.UriBuilder builder = new System.UriBuilder();
            builder.Host = networkDevice.Host;

            if (networkDevice.SecurityOptions.HasFlag(SecurityOptions.ForceHttps))
            {
                builder.Port = networkDevice.HttpsPort;
                builder.Scheme = "https://";
            }
            else
            {
                builder.Port = networkDevice.HttpPort;
                builder.Scheme = "http://";
            }

            credentials = CreateCredentials(networkDevice.Host, networkDevice.HttpPort, networkDevice.HttpsPort, networkDevice.UserName, networkDevice.Password, networkDevice.SecurityOptions);
            return builder;
        }

        private ICredentials CreateCredentials(string host, int httpPort, int httpsPort, string userName, string password, SecurityOptions securityOptions)
        {
            var credentials = new CredentialCache();
            NetworkCredential loginData = new NetworkCredential(userName, password);

            System.UriBuilder httpsUri = new System.UriBuilder();
            httpsUri.Host = host;
            httpsUri.Scheme = "https://";
            httpsUri.Port = httpsPort;
            credentials.Add(httpsUri.Uri, "BASIC", loginData);
            credentials.Add(httpsUri.Uri, "DIGEST", loginData);

            if (!securityOptions.HasFlag(SecurityOptions.ForceHttps))
            {
                // The same builder is reused; changing its scheme and port turns it into the
                // plain-HTTP prefix.
                httpsUri.Scheme = "http://";
                httpsUri.Port = httpPort;
                credentials.Add(httpsUri.Uri, "DIGEST", loginData);
                if (!securityOptions.HasFlag(SecurityOptions.ForceDigest))
                {
                    credentials.Add(httpsUri.Uri, "BASIC", loginData);
                }
            }

            return credentials;
        }

        /// <summary>
        /// Runs one request and returns the whole response body as a string. The credential cache
        /// lets the request answer BASIC or DIGEST challenges, and the certificate callback applies
        /// this device's security flags. Cancelling the token aborts the request, which shows up as
        /// a RequestCanceled WebException and becomes OperationCanceledException. WebExceptions are
        /// mapped by status to driver exceptions. Any WebException matched by no case is logged and
        /// rethrown as a plain DeviceDriverException with the original message.
        /// </summary>
        private async Task<string> DownloadStringAsync(Uri uri, ICredentials credentials, SecurityOptions securityOptions, CancellationToken ct = default, byte[] postData = null, string contentType = null)
        {
            string authenticationType = securityOptions.HasFlag(SecurityOptions.ForceDigest) ? "DIGEST" : "BASIC";
            var networkCredential = credentials.GetCredential(uri, authenticationType);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            // With automatic redirects off, a 302 comes back as an ordinary response and is turned
            // into RedirectionException below.
            request.AllowAutoRedirect = false;
            request.Credentials = credentials;
            request.ServerCertificateValidationCallback = ValidateServerCertificate;
            if (contentType != null)
            {
                request.ContentType = contentType;
            }
            try
            {
                // The registration makes cancellation call Abort. It is disposed when the block
                // ends, so a later cancel does not touch a finished request.
                using (ct.Register(() => request.Abort(), false))
                {
                    if (postData != null)
                    {
                        request.Method = "POST";
                        // ContentLength must be set before the request stream is opened; the body
                        // is written whole and the stream is closed before the response is
                        // awaited.
                        request.ContentLength = postData.Length;
                        var requestStream = await request.GetRequestStreamAsync();
                        requestStream.Write(postData, 0, postData.Length);
                        requestStream.Close();
                    }

                    using (var response = (HttpWebResponse)await request.GetResponseAsync())
                    {
                        // Only 302 Found is rejected here; for any other status that raises no
                        // WebException, the body is read and returned.
                        if (response.StatusCode == HttpStatusCode.Found)
                        {
                            throw new RedirectionException("Redirection not allowed.");
                        }
                        var result = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
                        LogResponse(result);
                        return result;
                    }
                }
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered with an error status, so its response is
                // inspected. Statuses 401, 404 and 503 get their own exceptions; any other status
                // leaves this block and reaches the generic log-and-throw at the end.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    using (HttpWebResponse response = (HttpWebResponse)ex.Response)
                    {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Under ForceDigest, a 401 without "Digest" in WWW-Authenticate is
                        // reported as unsupported authentication; every other 401 counts as
                        // refused access.
                        if (securityOptions.HasFlag(SecurityOptions.ForceDigest) && !IsDigestSupported(response))
                        {
                            throw new AuthenticationException("Digest authentication not supported.", ex);

                        }
                        else
                        {
                            throw new AuthorizationException("Access denied.", ex);
                        }
                    }
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new NotFoundException();
                    }
                    if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new DeviceDriverException("Service Unavailable", ex);
                    }
                    }
                }
                else if (ex.Status == WebExceptionStatus.ReceiveFailure)
                {
                    throw new DeviceDriverException("No response from server.", ex);
                }
                else if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    throw new DeviceDriverException("Unable to establish connection.", ex);
                }
                else if (ex.Status == WebExceptionStatus.TrustFailure)
                {
                    throw new DeviceDriverException("Trust failure.", ex);
                }
                else if (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    throw new OperationCanceledException();
                }
                else if (isCertificateValidationException)
                {
                    throw new AggregateException("Unexpected validation exception", ex);
                }
                // else, unknown status, log the exception
                Log.Error("Unexpected WebException:", ex);
                throw new DeviceDriverException(ex.Message, ex);
            }
        }

        /// <summary>
        /// True when the WWW-Authenticate header is present and contains "Digest"; a missing or
        /// empty header gives false.
        /// </summary>
        private bool IsDigestSupported(HttpWebResponse webResponse)
        {
            string authenticateHeader = webResponse.Headers.Get("WWW-Authenticate");
            return !string.IsNullOrEmpty(authenticateHeader) && authenticateHeader.IndexOf("Digest") != -1;
        }

        /// <summary>
        /// With the default limit, a 300-character body is cut to its first 256 characters plus
        /// "... [truncated]". Each run of whitespace, newlines included, then becomes one space.
        /// Null or empty bodies are logged as "&lt;empty&gt;".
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
        /// Called for each TLS connection; returning false fails the handshake, which the request
        /// reports as a trust failure. It returns false when no certificate was sent, on a name
        /// mismatch only if ValidateHostname is set, and on chain errors only if
        /// ValidateCertificate is set. With those flags cleared, mismatched names and broken chains
        /// are accepted. The flag is reset on entry, so it reflects only the latest call.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            isCertificateValidationException = false;
            try
            {
                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable))
                {
                    Log.Error("Certificate not available for " + networkDevice.Host + ".");
                    return false;
                }
                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch) && networkDevice.SecurityOptions.HasFlag(SecurityOptions.ValidateHostname))
                {
                    Log.Error("Certificate name mismatch for " + networkDevice.Host);
                    return false;
                }
                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors) && networkDevice.SecurityOptions.HasFlag(SecurityOptions.ValidateCertificate))
                {
                    // Log chain errors only once per host. The ValidateServerCertificate can be called many 
                    // times even if the original connection has been terminated.
                    string chainDebugMessage = string.Empty;
                    if (!chainErrorsHosts.Contains(networkDevice.Host))
                    {
                        chainErrorsHosts.Add(networkDevice.Host);
                        chainDebugMessage = "\n" + LogX509Chain(chain);
                    }
                    Log.Error("Certificate chain errors for " + networkDevice.Host + chainDebugMessage);
                    return false;
                }
                return true;
            }
            // This catch-block is to be able to distinguish certificate validation exceptions from other exceptions when
            // handling the HttpWebRequest exceptions. The validation should never be able to throw exceptions, but if for 
            // some reason it did it would be caught by the webRequest and be hard to distinguish from other web exceptions.
            // 
            // Instead, this catch set the variable isCertificateValidationException to true which will be caught in the 
            // DownloadStringAsync method.
            catch
            {
                isCertificateValidationException = true;
                throw;
            }
        }

        /// <summary>
        /// Formats the chain for the log: the overall chain statuses first, then for each element
        /// its issuer, expiry, Verify() result, information text, extension count and element
        /// statuses, tab-indented over several lines.
        /// </summary>
        private string LogX509Chain(X509Chain chain)
        {
            StringBuilder chainOutput = new StringBuilder();

            chainOutput.AppendFormat("\tChain elements synchronized? {0}", chain.ChainElements.IsSynchronized);

            foreach (X509ChainStatus status in chain.ChainStatus)
            {
                chainOutput.AppendFormat("\n\tChain status: {0} - {1}", status.Status, status.StatusInformation.Trim());
            }

            foreach (X509ChainElement el in chain.ChainElements)
            {
                chainOutput.Append("\n\t\t---------------------");
                chainOutput.AppendFormat("\n\t\tElement issuer name: {0}", el.Certificate.Issuer);
                chainOutput.AppendFormat("\n\t\tElement certificate valid until: {0}", el.Certificate.NotAfter);
                chainOutput.AppendFormat("\n\t\tElement certificate is valid: {0}", el.Certificate.Verify());
                chainOutput.AppendFormat("\n\t\tElement information: {0}", el.Information);
                chainOutput.AppendFormat("\n\t\tNumber of element extensions: {0}", el.Certificate.Extensions.Count);
                foreach (var chainElementStatus in el.ChainElementStatus)
                {
                    chainOutput.AppendFormat("\n\t\t\t{0} - {1}", chainElementStatus.Status.ToString(), chainElementStatus.StatusInformation.Trim());
                }
            }
            return chainOutput.ToString();
        }
    }

    /// <summary>
    /// Base of the driver's exception family; the protected constructor lets these [Serializable]
    /// exceptions be rebuilt during deserialization.
    /// </summary>
    [Serializable]
    public class DeviceDriverException : System.Exception
    {
        public DeviceDriverException() { }
        public DeviceDriverException(string message) : base(message) { }
        public DeviceDriverException(string message, System.Exception inner) : base(message, inner) { }
        protected DeviceDriverException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Connection settings for one device, fixed at construction and read by DeviceDriver on every
    /// request.
    /// </summary>
    internal class NetworkDevice
    {
        public NetworkDevice(string host, string userName, string password, int httpPort, int httpsPort, SecurityOptions securityOptions)
        {
            Host = host;
            UserName = userName;
            Password = password;
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            SecurityOptions = securityOptions;
        }
        public string Host { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public int HttpPort { get; private set; }
        public int HttpsPort { get; private set; }
        public SecurityOptions SecurityOptions { get; private set; }
    }

    [Serializable]
    public class NotFoundException : DeviceDriverException
    {
        /// <summary>
        /// The parameterless form, which the driver uses for 404 answers, supplies a default
        /// message.
        /// </summary>
        public NotFoundException() : base("Resource not found") { }
        public NotFoundException(string message) : base(message) { }
        public NotFoundException(string message, System.Exception inner) : base(message, inner) { }
        protected NotFoundException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Thrown when a device answers 302 Found, because the driver does not follow redirects.
    /// </summary>
    [Serializable]
    public class RedirectionException : DeviceDriverException
    {
        public RedirectionException() { }
        public RedirectionException(string message) : base(message) { }
        public RedirectionException(string message, System.Exception inner) : base(message, inner) { }
        protected RedirectionException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
