using System;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.Properties;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.Container
{
    /// <summary>
    /// Agent Plugin which will run on the smart client and handle search tasks.
    /// </summary>
    public class ContainerSearchAgentPlugin : SearchAgentPlugin
    {
        /// <summary>
        /// Stays null if Init fails, since the exception is only tracked.
        /// </summary>
        private SearchFilterCategory searchFilterCategory;

        public override Guid Id
        {
            // Fixed ID that identifies this plugin, so it must not change between releases.
            get { return new Guid("A66A01B9-4E32-4C25-A5F9-1B213D4E00DF"); }
            // The setters are empty, so these values cannot be overridden.
            protected set { }
        }

        public override string Name
        {
            get { return "TelvonexContainerSearchAgentPlugin"; }
            protected set { }
        }

        public override SearchFilterCategory SearchFilterCategory
        {
            get { return searchFilterCategory; }
            protected set { }
        }

        /// <summary>
        /// Creates a new SearchDefinition which will handle the actual search task in the plugin.
        /// </summary>
        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            try
            {
                return new ContainerAgentSearchDefinition(searchScope);
            }
            catch (Exception exception)
            {
                // Returning null keeps one failing definition from breaking the client's search,
                // and the exception is tracked.
                Tracker.Instance.TrackException(exception);
                return null;
            }
        }

        /// <summary>
        /// Performs setup when the initial connection to the Management Server has been established.
        /// This is called before MIP Plugins are loaded, and before SearchDefinitions are created.
        /// </summary>
        public override void Init()
        {
            try
            {
                // When the LpvSearch feature flag is off, the category is created with no filters.
                var filters = FeatureFlags.LpvSearch
                    ? ContainerSearchFilterList.GetList().ToArray()
                    : null;
                searchFilterCategory = new OtherSearchFilterCategory("Containers", Resources.Container, filters);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

    }
}
