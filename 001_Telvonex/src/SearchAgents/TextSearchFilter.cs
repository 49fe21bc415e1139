/*
 * A single-value free-text search filter edited inline in a text box. The value is a
 * StringFilterValue whose Text is set to DefaultValue, which is an empty string unless changed, on
 * creation and on every reset. The configuration carries only the optional Watermark.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    public class TextSearchFilter : CustomSearchFilter
    {
        public TextSearchFilter() : base()
        {
            AllowMultipleValues = false;
            UseInlineEdit = true;
        }

        public string Watermark { get; set; }

        public string DefaultValue { get; set; } = string.Empty;

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new StringFilterValue();
            ResetValue(value);
            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            // Any value type other than StringFilterValue throws ArgumentException.
            if (!(value is StringFilterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(StringFilterValue).Name, nameof(value));
            }

            ((StringFilterValue)value).Text = DefaultValue;
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new TextBoxFilterConfiguration()
            {
                Watermark = this.Watermark
            };
        }
    }
}
