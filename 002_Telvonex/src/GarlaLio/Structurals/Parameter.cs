/*
 * One parameter of a feature. Key, type, value and format are used to build request JSON; the rest
 * hold display and range settings, with Min, Max and Step kept as strings.
 */
namespace GarlaLio.Structurals
{
    using System;

    public class Parameter
    {
        /// <summary>
        /// Name has no JSON attribute, so it maps by its own property name.
        /// </summary>
        public string Name { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("key")]
        public string Key { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("value")]
        public string Value { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("niceName")]
        public string NiceName { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("defaultValue")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// for spinner 
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("min")]
        public string Min { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("max")]
        public string Max { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("step")]
        public string Step { get; set; }

        /// <summary>
        /// Chooses how FeatureService writes Value: quoted for string or any unknown format, and
        /// bare for integer, fraction, exponent, boolean and null.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("jsonVariableFormat")]
        public string JsonVariableFormat { get; set; }
    }
}
