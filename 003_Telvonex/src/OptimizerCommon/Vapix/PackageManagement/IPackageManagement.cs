using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.PackageManagement
{
    /// <summary>
    /// Package management interface:
    /// version 1.3.
    /// </summary>
    internal interface IPackageManagement
    {
        /// <summary>
        /// List all ACAPs.
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <exception cref="T:System.OperationCanceledException">Task got cancelled</exception>
        /// <exception cref="T:System.Net.Http.HttpRequestException"></exception>
        /// <exception cref="T:Newtonsoft.Json.JsonException"></exception>
        /// <exception cref="T:Telvonex.OptimizerCommon.Vapix.PackageManagement.ResponseException">Legacy devices don't support OVC method</exception>
        Task<IEnumerable<PackageInfo>> ListAsync(CancellationToken ct = default(CancellationToken));
    }
}
