/*
 * Returns the search agent plugins to register, an LpvSearchAgentPlugin and a
 * ContainerSearchAgentPlugin, as new instances on each call.
 */
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.Lpv;
using System.Collections.Generic;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    public class SearchAgentFactory
    {
        public static IEnumerable<SearchAgentPlugin> Create()
        {
            return new List<SearchAgentPlugin>()
            {
                new LpvSearchAgentPlugin(),
                new ContainerSearchAgentPlugin()
            };
        }
    }
}
