/*
 * Contract for checking device and version support, listing table descriptions and fetching one
 * table's raw bytes.
 */
using GarlaLio.Client;
using System;
using System.Collections.Generic;

namespace CustomTransform.TransformTable
{
    public interface ITransformTableService
    {
        bool IsSupported();
        bool IsSupportedVersion(Version version);

        IEnumerable<TableDescription> ListTables();

        byte[] GetTable(TableDescription tableDescription);
    }
}
