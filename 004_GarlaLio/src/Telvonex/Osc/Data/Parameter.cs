/*
 * JSON model of one feature parameter. Type holds enum description text that EnumHelper turns back
 * into a ParameterType, and that choice decides whether the value comes from the user, from the
 * toggle's next state, or from the stored Value. Range bounds and option lists describe what the
 * UI may offer, and JsonVariableFormat decides whether a value is quoted in POST bodies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telvonex.Osc.Data
{
    public class Parameter
    {
        public Parameter()
        {
        }

        /// <summary>
        /// Stores the description text rather than the enum name, matching what
        /// ParseFromDescription expects.
        /// </summary>
        public Parameter(ParameterType type)
        {
            this.Type = EnumHelper.GetDescription(type);
        }

        /// <summary>
        /// The default JSON contract neither reads nor writes Name; ApiService uses it to find the
        /// "{Name}" placeholder in request URLs.
        /// </summary>
        [JsonIgnore]
        public string Name { get; set; }

        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<MultiOptionValue> MultiOptionValues { get; set; }

        [JsonProperty("niceName", NullValueHandling = NullValueHandling.Ignore)]
        public string NiceName { get; set; }

        [JsonProperty("defaultValue", NullValueHandling = NullValueHandling.Ignore)]
        public string DefaultValue { get; set; }

        /// <summary>
        /// If feature supports state toggle (used in UI)
        /// </summary>
        [JsonProperty("currentState", NullValueHandling = NullValueHandling.Ignore)]
        public CurrentStateInfo CurrentState { get; set; }

        /// <summary>
        /// Bounds and step are kept as text.
        /// </summary>
        [JsonProperty("min", NullValueHandling = NullValueHandling.Ignore)]
        public string Min { get; set; }

        [JsonProperty("max", NullValueHandling = NullValueHandling.Ignore)]
        public string Max { get; set; }

        [JsonProperty("step", NullValueHandling = NullValueHandling.Ignore)]
        public string Step { get; set; }

        [JsonProperty("jsonVariableFormat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public JsonVariableFormat? JsonVariableFormat { get; set; }

    }
}
