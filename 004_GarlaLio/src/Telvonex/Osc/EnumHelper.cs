using System;
using System.Linq;

namespace Telvonex.Osc
{
    internal class EnumHelper
    {
        /// <summary>
        /// Gets the description from a given enum value. The description is the first named argument
        /// of the first attribute set on the value.
        /// </summary>
        /// <param name="value">Enum to check description of</param>
        /// <returns>Description</returns>
        public static string GetDescription(Enum value)
        {
            var field = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var attrib = field?.CustomAttributes;
            return attrib != null && attrib.Any() ? attrib.First().NamedArguments.First().TypedValue.Value.ToString() : null;
        }
        
        /// <summary>
        /// Parses a string and returns an instance of T with the value set to which ever
        /// one has the description that matches the string. If one does not match standard behaviour
        /// will be applied.
        /// </summary>
        /// <param name="value">String value to parse</param>
        /// <typeparam name="T">The type to parse input into</typeparam>
        /// <returns>Parsed value or if no match found value via default handling of the type</returns>
        public static T ParseFromDescription<T>(string value) where T : struct
        {
            foreach (var field in typeof(T).GetFields())
            {
                var attribs = field.CustomAttributes;
                if (attribs != null && attribs.Count() > 0)
                {
                    var attrib = attribs.First();
                    if ((string)attrib.NamedArguments.First().TypedValue.Value == value)
                    {
                        return (T)Enum.Parse(typeof(T), field.Name);
                    }
                }
            }

            Enum.TryParse(value, out T defaultValue);
            return defaultValue;
        }

        /// <summary>
        /// Checks equality of an enum and a string.
        /// </summary>
        /// <param name="enumString">String to compare</param>
        /// <param name="enumValue">Enumeration value to compare</param>
        /// <returns>True if the two are equal</returns>
        internal static bool IsEqual(string enumString, Enum enumValue)
        {
            return enumString == GetDescription(enumValue);
        }
    }
}
