using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Persistence;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// The role settings of the system: whether they are in force, and the features each role may
    /// use.
    /// </summary>
    [DataContract]
    internal class RoleSettingsData
    {
        [DataMember]
        public bool EnableRoleSettings { get; set; }

        /// <summary>
        /// Role name → ids of the features the role may use.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> EnabledFeatures { get; set; } = new Dictionary<string, List<string>>();
    }

    /// <summary>
    /// Keeps the role settings in the system's shared options store (one entry for all users).
    /// </summary>
    internal class RoleSettingService : MilestoneObjectStoreService<RoleSettingsData>
    {
        public RoleSettingService() : base(new Guid("5B0E7C1D-4E44-4A4E-9C2B-7F1D2A3B9E61"), false)
        {
        }

        /// <summary>
        /// The stored settings; settings not in force when nothing is stored yet.
        /// </summary>
        public override RoleSettingsData Load()
        {
            var data = base.Load() ?? new RoleSettingsData();
            if (data.EnabledFeatures == null)
            {
                data.EnabledFeatures = new Dictionary<string, List<string>>();
            }

            return data;
        }
    }
}
