/*
 * Talks to a device over HTTP, sending the given credentials, to find, list and download transform
 * tables. IsSupported sends a GET to a parameter CGI and looks for the property set to yes. The
 * other three methods POST a serialized Request to one JSON CGI and deserialize the reply into the
 * matching Response subclass. They then throw through ThrowOnError if the reply carries an error.
 * All calls share the host, port, credentials and API version given to the constructor.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;

    public class TransformTableService : ITransformTableService
    {
        /// <summary>
        /// The constructor only stores the settings; no network call happens until a method runs.
        /// </summary>
        public TransformTableService(Version apiVersion, string host, int port, string userName, string password)
        {
            this.apiVersion = apiVersion;
            this.host = host;
            this.port = port;
            this.credentials = new NetworkCredential(userName, password);
        }

        public bool IsSupported()
        {
            //Call device to find if API is supported
            var response = CallGetMethod(paramCgiPath, $"action=list&group={identificationProperty}");
            // The reply is plain text, so any value other than yes, or a missing line, gives
            // false.
            var res = Regex.IsMatch(response, $"{identificationProperty}=yes");
            return res;
        }

        public bool IsSupportedVersion(Version version)
        {
            //Call GetSupportedVersions API method for context to find if version is supported
            var request = new Request(apiVersion, context, "getSupportedVersions");
            // The request carries the constructor's API version, not the version being tested.
            var response = CallPostMethod(apiPath, JsonConvert.SerializeObject(request));
            var versions = JsonConvert.DeserializeObject<GetSupportedVersionsResponse>(response);
            ThrowOnError(versions);
            // Version equality compares every part, so 1.2 does not match 1.2.0.
            return versions.Data.ApiVersions.Any(v => v == version);
        }

        public IEnumerable<TableDescription> ListTables()
        {
            //Call ListTables API to return list of tables stored in device.
            var request = new Request(apiVersion, context, "listTables");
            var response_listTables = CallPostMethod(apiPath, JsonConvert.SerializeObject(request));
            var tables_result = JsonConvert.DeserializeObject<ListTableResponse>(response_listTables);
            ThrowOnError(tables_result);
            return tables_result.Data.TableDescriptionList;
        }

        public byte[] GetTable(TableDescription tableDescription)
        {
            //Copy selected camera table
            var id = tableDescription.Id;
            // getTable is the only request that has params, and they hold the table id.
            var getTableRequest = new GetTableRequest(apiVersion, context, "getTable", id);
            var getResponse = CallPostMethod(apiPath, JsonConvert.SerializeObject(getTableRequest));
            var table = JsonConvert.DeserializeObject<GetTableResponse>(getResponse);
            ThrowOnError(table);
            // Throws FormatException if the table field is not valid Base64.
            return Convert.FromBase64String(table.Data.TableDataBase64);
        }

        private void ThrowOnError(Response response)
        {
            // A reply without an error field deserializes with Error null and passes. An error
            // throws with the method name, the message and the code.
            if (response.Error != null)
                throw new Exception($"Device returned an error for method \"{response.Method}\": {response.Error.Message} (code: {response.Error.Code})");
        }

        /// <summary>
        /// Non-success HTTP status codes throw WebException from GetResponse. The response is
        /// disposed, so its connection goes back to the pool.
        /// </summary>
        public string CallGetMethod(string path, string query)
        {
            var request = CreateHttpWebRequest(path, query);
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var respStream = new StreamReader(response.GetResponseStream()))
                return respStream.ReadToEnd();
        }

        public string CallPostMethod(string path, string postString)
        {
            var request = CreateHttpWebRequest(path, "");
            request.Method = "POST";
            var postData = Encoding.UTF8.GetBytes(postString); 
            // ContentLength is the UTF-8 byte count, not the string length, so non-ASCII text is
            // sized correctly.
            request.ContentLength = postData.Length;
            var requestStream = request.GetRequestStream();
            requestStream.Write(postData, 0, postData.Length);
            // Closing the stream ends the request body before GetResponse waits for the reply.
            requestStream.Close();
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var respStream = new StreamReader(response.GetResponseStream()))
                return respStream.ReadToEnd();
        }

        private HttpWebRequest CreateHttpWebRequest(string path, string query)
        {
            var uri = new UriBuilder
            {
                Host = this.host,
                Scheme = "http://",
                Port = this.port,
                Path = path,
                Query = query
            };
            var request = (HttpWebRequest)WebRequest.Create(uri.ToString());
            // Redirects are not followed, so each call reaches only the configured host and port.
            request.AllowAutoRedirect = false;
            // The credentials answer the server's authentication challenge on every call.
            request.Credentials = credentials;
            return request;
        }

        private Version apiVersion;
        private string host;
        private int port;
        NetworkCredential credentials;
        private readonly string paramCgiPath = "telvonex-cgi/view/param.cgi";
        private readonly string apiPath = "telvonex-cgi/transform-table.cgi";
        /// <summary>
        /// The parameter group asked for in IsSupported and matched in its reply.
        /// </summary>
        private readonly string identificationProperty = "Properties.TransformTable.TransformTable";
        /// <summary>
        /// The context sent in every JSON request.
        /// </summary>
        private readonly string context = "DewarpingSDK";
    }
}
