using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    /// <summary>
    /// Application management service interface uses VOC 
    /// version 1.3.
    /// </summary>
    internal interface IApplicationManagementService
    {
        /// <summary>
        /// List all installed acaps.
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <exception cref="T:System.OperationCanceledException">Task got cancelled</exception>
        /// <exception cref="T:System.Net.Http.HttpRequestException"></exception>
        /// <exception cref="T:Newtonsoft.Json.JsonException"></exception>
        /// <exception cref="T:Telvonex.OptimizerCommon.Vapix.Applications.ResponseException">Legacy devices don't support OVC method</exception>
        Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default(CancellationToken));
    }
}
