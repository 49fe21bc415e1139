/*
 * Fetches the list of installed applications from the device with a GET through IDeviceDriver and
 * turns the XML reply into ApplicationInfo objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    internal class ApplicationManagementService : IApplicationManagementService
    {
        private IDeviceDriver deviceDriver;

        public ApplicationManagementService(IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }

        public async Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default)
        {
            var response = await deviceDriver.SendGetCommandAsync("telvonex-cgi/applications/list.cgi", string.Empty);

            // An empty or null reply yields an empty list instead of a deserialization error.
            if (string.IsNullOrEmpty(response))
            {
                return new List<ApplicationInfo>();
            }
            
            using (var reader = new StringReader(response))
            {
                var serializer = new XmlSerializer(typeof(ApplicationListResponse));
                // A reply whose root element is not <reply> makes Deserialize throw
                // InvalidOperationException.
                return ((ApplicationListResponse)serializer.Deserialize(reader)).ApplicationsList;
            }
        }
    }
}
