/*
 * Serves one transform table read from a local JSON file instead of from a device. The constructor
 * reads and deserializes the whole file once into a GetTableResponse. Version checks, the
 * one-entry table list and table lookups all read that stored response.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class FileTransformTableService : ITransformTableService
    {
        public FileTransformTableService(string file)
        {
            response = JsonConvert.DeserializeObject<GetTableResponse>(System.IO.File.ReadAllText(file));
        }
        public bool IsSupported()
        {
            return true;
        }
        public bool IsSupportedVersion(Version version)
        {
            return response.ApiVersion == version;
        }

        public IEnumerable<TableDescription> ListTables()
        {
            return new List<TableDescription> {
                new TableDescription(response.Data.Id, "Transform from File")
            };
        }

        public byte[] GetTable(TableDescription tableDescription)
        {
            // Only the single id stored in the file matches, and any other id throws.
            if (tableDescription.Id != response.Data.Id)
                throw new Exception("table not found");
            return Convert.FromBase64String(response.Data.TableDataBase64);
        }

        private GetTableResponse response;
    }
}
