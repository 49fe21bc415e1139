/*
 * Models a JSON feature description: Root holds Data, which holds a FeatureDescription made of
 * features and recursively nested feature groups. FeatureService turns a feature's JSON template
 * into request JSON. Each digit 1–9 in the template is replaced by a key/value fragment built from
 * the parameter at that position in the feature's raw parameter object.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GarlaLio.Structurals
{
    public class Data
    {
        [JsonProperty("featureDescription")]
        public FeatureDescription FeatureDescription { get; set; }
    }

    public class FeatureDescription
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("featureGroups")]
        public FeatureGroup[] FeatureGroups { get; set; }

        [JsonProperty("features")]
        public Feature[] Features { get; set; }
    }

    public class FeatureService : IFeatureService
    {
        Feature feature;
        public FeatureService(Feature feature, VideoOS.Platform.Client.Theme theme)
        {
            this.feature = feature;
        }

        public FeatureService(Feature feature)
        {
            this.feature = feature;
        }

        /// <summary>
        /// Walks the parameter object's properties in document order, counting the index down. Only
        /// the property reached when the count hits zero is deserialized, and its property name
        /// becomes Name. For index 1, the first property takes the count from 1 to 0 without
        /// matching, and the second one matches. The result is null when Parameters is null or the
        /// index is negative or past the last property.
        /// </summary>
        public Parameter GetParameter(Feature feature, int parameterIndex)
        {
            Parameter parameter = null;
            if (feature.Parameters != null)
            {
                foreach (var parameters in feature.Parameters.Children())
                {
                    if (parameterIndex-- == 0)
                    {
                        parameter = JsonConvert.DeserializeObject<Parameter>(((JProperty)parameters).Value.ToString());
                        parameter.Name = ((JProperty)parameters).Name;
                    }
                }
            }
            return parameter;
        }

        public string GetJsonRequestData(Feature feature)
        {
            // Every single digit 1–9 anywhere in the template is replaced, including digits inside
            // literal text. A "12" becomes two separate fragments, and 0 is never matched. For
            // example, digit 2 looks up parameter index 1. A digit with no matching parameter
            // passes null to BuildParam, which then throws on reading Key.
            return System.Text.RegularExpressions.Regex.Replace(feature.JsonTemplate, @"([1-9])", m => BuildParam(GetParameter(feature, int.Parse(m.Value) - 1)));
        }

        /// <summary>
        /// Produces one JSON member fragment: the quoted key, followed by a value formatted
        /// according to the parameter's Type.
        /// </summary>
        private string BuildParam(Parameter parameter)
        {
            string curResult = string.Format("\"{0}\"", parameter.Key);
            // A context parameter always writes the same fixed string value and ignores the
            // parameter's own Value.
            if (parameter.Type == "context")
            {

                curResult += ": \"PritaVan\"";
                return curResult;
            }

            if (parameter.Type == "fixed")
            {
                // Integer, fraction, exponent, boolean and null formats are written bare, so Value
                // "5" gives "key": 5. Any other format is quoted, giving "key": "5".
                switch (parameter.JsonVariableFormat)
                {
                    case "integer":
                    case "fraction":
                    case "exponent":
                    case "boolean":
                    case "null":
                        curResult += string.Format(": {0}", parameter.Value);
                        break;

                    default:
                        curResult += string.Format(": \"{0}\"", parameter.Value);
                        break;
                }
                return curResult;
            }

            // A keyOnly parameter yields just the quoted key, with no colon or value.
            if (parameter.Type == "keyOnly")
            {
                return curResult;
            }

            // Any other Type, including a null or missing one, throws NotImplementedException.
            throw new NotImplementedException(string.Format("Parameter type: \"{0}\" is not supported.", parameter.Type));
        }
    }

    /// <summary>
    /// Name has no JSON attribute; GetParameter fills it from the enclosing property name. Numeric
    /// limits such as Min, Max and Step are kept as strings.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

        [JsonProperty("min")]
        public string Min { get; set; }

        [JsonProperty("max")]
        public string Max { get; set; }

        [JsonProperty("step")]
        public string Step { get; set; }

        [JsonProperty("jsonVariableFormat")]
        public string JsonVariableFormat { get; set; }
    }

    public class Root
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("context")]
        public string Context { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("data")]
        public Data Data { get; set; }
    }

    /// <summary>
    /// Parameters stays a raw JToken so that property order and names survive for positional lookup
    /// in GetParameter.
    /// </summary>
    public class Feature
    {
        [JsonProperty("user")]
        public List<string> User { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonProperty("requestType")]
        public string RequestType { get; set; }

        [JsonProperty("requestPayload")]
        public string RequestPayload { get; set; }

        [JsonProperty("requestURL")]
        public string RequestURL { get; set; }

        [JsonProperty("response")]
        public bool Response { get; set; }

        [JsonProperty("parameters")]
        public JToken Parameters { get; set; }

        [JsonProperty("jsonTemplate")]
        public string JsonTemplate { get; set; }
    }

    /// <summary>
    /// Groups can contain both features and further groups, so a description forms a tree of
    /// arbitrary depth.
    /// </summary>
    public class FeatureGroup
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("features")]
        public Feature[] Features { get; set; }

        [JsonProperty("featureGroups")]
        public FeatureGroup[] FeatureGroups { get; set; }
    }
}
