using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    /// <summary>
    /// Plugin entry point for the client: starts logging and hands the host the search agents and
    /// the search filter edit controls they rely on.
    /// </summary>
    public class SearchAgentsDefinition : PluginDefinition
    {
        private List<SearchAgentPlugin> searchAgentPlugins = new List<SearchAgentPlugin>();
        private List<SearchUserControlsPlugin> searchUserControlsPlugins = new List<SearchUserControlsPlugin>();

        /// <summary>
        /// Identifies the plugin to the platform; changing it makes it a different plugin.
        /// </summary>
        public override Guid Id => new Guid("3C6E2B8A-5F14-4D7B-9A0E-1B2C4D6E8F01");

        public override string Name => "TELVONEX Search Agents Plugin";

        public override Image Icon => Properties.Resources.Optimizer.ToBitmap();

        public override List<SearchAgentPlugin> SearchAgentPlugins => searchAgentPlugins;

        public override List<SearchUserControlsPlugin> SearchUserControlsPlugins => searchUserControlsPlugins;

        public override void Init()
        {
            // Logging is set up first so that later failures can be logged.
            Log.Init(new OptimizerLogger(false));
            Log.Info("Search agents plugin started");

            searchAgentPlugins = SearchAgentFactory.Create().ToList();
            // The edit controls are WPF; where WPF cannot load, the agents still work with the host's own editors.
            try
            {
                searchUserControlsPlugins = SearchUserControlFactory.Create().ToList();
            }
            catch (Exception e)
            {
                Log.Error("Search filter edit controls not available", e);
            }
        }

        public override void Close()
        {
            searchAgentPlugins.Clear();
            searchUserControlsPlugins.Clear();
        }
    }
}
