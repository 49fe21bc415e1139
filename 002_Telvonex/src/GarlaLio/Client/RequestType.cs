/*
 * Internal list of the kinds of request the client can issue.
 */
using GarlaLio.Structurals;
using System.Security.Cryptography;

namespace GarlaLio.Client
{
    internal enum RequestType
    {
        IsSupported,
        IsSupportedVersion,
        FeatureCommand,
        ListTables,
        GetTable
    }
}
