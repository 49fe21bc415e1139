/*
 * Adapts the network device driver to the OSC API's driver interface. GET and POST commands are
 * forwarded unchanged to the wrapped driver. Each reply is also kept in LastResponse, so code that
 * fails to parse a reply can still log the raw text.
 */
using Telvonex.OptimizerCommon.Network;
using Telvonex.Osc.Api;
using System.Threading;
using System.Threading.Tasks;

namespace GarlaLio.Client
{
    internal class OscDeviceDriver : Telvonex.Osc.Api.IDeviceDriver
    {
        #region Private members

        private readonly Telvonex.OptimizerCommon.Network.IDeviceDriver deviceDriver;

        #endregion

        #region Public constructors

        public OscDeviceDriver(Telvonex.OptimizerCommon.Network.IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Overwritten after every completed send. If the wrapped call throws, it keeps its
        /// previous value, because the assignment only runs after the await returns.
        /// </summary>
        public string LastResponse { get; private set; }

        #endregion

        #region Public methods

        public async Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default)
        {
            this.LastResponse = await this.deviceDriver.SendGetCommandAsync(path, query, ct);
            return this.LastResponse;
        }

        public async Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default)
        {
            this.LastResponse = await this.deviceDriver.SendPostCommandAsync(path, postData, ct);
            return this.LastResponse;
        }

        #endregion
    }
}
