/*
 * Immutable holder for a device request: path, query for GET and body for POST; ApiService passes
 * an empty string for the unused part.
 */
namespace Telvonex.Osc.Api
{
    class CommandData
    {
        public CommandData(string path, string query, string postData = null)
        {
            this.Path = path;
            this.Query = query;
            this.PostData = postData;
        }

        public string Path { get; }
        public string Query { get; }
        public string PostData { get; }

    }
}
