/*
 * Returns the search user control plugins to register, currently only a new TagUserControlPlugin.
 */
using Telvonex.SearchAgents.UI;
using System.Collections.Generic;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    public class SearchUserControlFactory
    {
        public static IEnumerable<SearchUserControlsPlugin> Create()
        {
            return new List<SearchUserControlsPlugin>()
            {
                new TagUserControlPlugin()
            };
        }
    }
}
