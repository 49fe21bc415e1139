/*
 * Immutable map holding an id, a name and the installation points placed on it, bound by Json.NET
 * through the marked constructor. The list is kept by reference.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdMap
    {
        [JsonConstructor]
        public SdMap(string id, string name, List<SdInstallationPoint> installationPoints)
        {
            Id = id;
            Name = name;
            InstallationPoints = installationPoints;
        }

        public string Id { get; }
        public string Name { get; }
        public List<SdInstallationPoint> InstallationPoints { get; }
    }
}
