using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// A static helper utility for making enums playing nice with Xaml bindings.
    ///
    /// Most of the sample code that deal with enum and wpf biding only works half the time.
    /// For the tricks that does the work please see
    /// https://stackoverflow.com/questions/58743/databinding-an-enum-property-to-a-combobox-in-wpf
    /// </summary>
    public static class EnumHelper
    {

        /// <summary>
        /// Get the description as shown in the UI from a Description attribute decorating the enum value.
        /// </summary>
        /// <param name="value">The enum value that should have a Description attribute</param>
        /// <returns>The value of the Description attribute. Will return the original value if it is missing.</returns>
        public static string GetDescription(this Enum value)
        {
            // GetMember can return nothing for values not declared in the enum, such as combined
            // flags, hence the null-conditional call and the fallback to the name.
            var descriptionAttribute = value.GetType()
                                            .GetMember(value.ToString())
                                            .FirstOrDefault()
                                            ?.GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;

            // With no Description attribute the enum member name is shown as is, for example
            // "Red".
            return descriptionAttribute != null
                ? descriptionAttribute.Description 
                : value.ToString(); 
        }
    }
}
