/*
 * Turns a feature's JSON template into request text. Each digit from 1 to 9 is replaced with a
 * key-value pair built from the parameter at that position.
 */
namespace GarlaLio.Structurals
{
    using System;
    using System.Text.RegularExpressions;
    using VideoOS.Platform.Client;

    /// <summary>
    /// builds the request data of a feature.
    /// </summary>
    public partial class FeatureService : IFeatureService
    {
        private Feature feature;

        public FeatureService(Feature feature, Theme theme)
        {
            this.feature = feature;
        }

        public FeatureService(Feature feature)
        {
            this.feature = feature;
        }

        /// <summary>
        /// return a Json request object.
        /// </summary>
        public string GetJsonRequestData(Feature feature)
        {
            var regex = new Regex("([1-9])", RegexOptions.Compiled);
            // Every single digit from 1 to 9 is replaced, so 3 uses the third parameter (index 2).
            // Zeros are left as they are, and 12 becomes two separate replacements.
            var jsonString = regex.Replace(feature.JsonTemplate, m => this.BuildParam(GetParameter(feature, int.Parse(m.Value) - 1)));
            return jsonString;
        }

        /// <summary>
        /// builds 1 key value of the parameters
        /// </summary>
        private string BuildParam(Parameter parameter)
        {
            // The key is always quoted. The value part depends on the parameter type, and an
            // unknown type throws.
            var param = $"\"{parameter.Key}\"";
            if (parameter.Type == "context")
            {
                // Context parameters ignore Value and always get this fixed string.
                param += ": \"TelvonexXProtectPlugins\"";
            }
            else if (parameter.Type == "fixed")
            {
                switch (parameter.JsonVariableFormat)
                {
                    case "string":
                        param += $": \"{parameter.Value}\"";
                        break;
                    case "integer":
                    case "fraction":
                    case "exponent":
                    case "boolean":
                    case "null":
                        // These formats are written bare, so Value must already be valid JSON such
                        // as 5, true or null. With key zoom and Value 5 the result is "zoom": 5.
                        param += $": {parameter.Value}";
                        break;
                    default:
                        param += $": \"{parameter.Value}\"";
                        break;
                }
            }
            else if (parameter.Type == "keyOnly")
            {
                // no value, just the key.
            }
            else
                throw new NotImplementedException($"Parameter type: \"{parameter.Type}\" is not supported.");

            return param;
        }
    }
}
