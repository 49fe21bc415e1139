using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Finds the site (management server) a device belongs to, among the master site and the
    /// sites below it.
    /// </summary>
    internal class SiteFinder
    {
        /// <summary>
        /// The server id of the site whose server owns the device. A device of a recording server
        /// that is no site of its own belongs to the master site.
        /// </summary>
        public ServerId GetServerIdFromFqid(FQID fqid)
        {
            var master = EnvironmentManager.Instance.MasterSite;
            var site = GetSites(master).OfType<SiteItem>().FirstOrDefault(s => s.ServerId?.Id == fqid?.ServerId?.Id);
            return (site ?? master).ServerId;
        }

        private static IEnumerable<Item> GetSites(Item site)
        {
            if (site == null)
            {
                yield break;
            }

            yield return site;
            foreach (var child in site.GetChildren())
            {
                foreach (var s in GetSites(child))
                {
                    yield return s;
                }
            }
        }
    }
}
