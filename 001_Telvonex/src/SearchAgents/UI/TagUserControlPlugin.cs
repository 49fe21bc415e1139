/*
 * Registers the tag edit control with the platform's search UI. For a TagFilterConfiguration, it
 * builds a TagControlWrapper from that configuration's items, watermark and drop-down setting. Any
 * other configuration is passed to the base implementation.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    public class TagUserControlPlugin : SearchUserControlsPlugin
    {
        public override Guid Id { get; protected set; } = new Guid("76D4D91D-0675-4557-AEF9-76F8799C3F19");

        public override string Name { get; protected set; } = "TagUserControlPlugin";

        public override IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }

        /// <summary>
        /// Lists the one configuration type this plugin can build an edit control for.
        /// </summary>
        public override IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; } = new Type[] { typeof(TagFilterConfiguration) };

        public override SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            if (filterConfiguration is TagFilterConfiguration config)
            {
                return new TagControlWrapper(config.Items)
                {
                    Watermark = config.Watermark,
                    DropDownButtonEnabled = config.DropDownButtonEnabled
                };
            }
            else
            {
                // Any other configuration type is left to the base implementation.
                return base.CreateSearchFilterEditControl(filterConfiguration);
            }
        }
    }
}
