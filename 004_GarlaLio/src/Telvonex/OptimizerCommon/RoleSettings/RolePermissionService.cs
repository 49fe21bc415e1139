using System;
using System.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// Tells whether the logged-on user may use a feature.
    /// </summary>
    internal interface IRolePermissionService
    {
        bool IsFeatureEnabled(Feature feature);
    }

    /// <summary>
    /// A feature is enabled unless role settings are switched on (feature flag and stored
    /// settings) and none of the user's roles is given the feature. Administrators and
    /// permanent features are always enabled.
    /// </summary>
    internal class RolePermissionService : IRolePermissionService
    {
        private readonly RoleSettingService roleSettingService = new RoleSettingService();

        public bool IsFeatureEnabled(Feature feature)
        {
            if (feature.IsPermanent || !FeatureFlags.RoleSettings)
            {
                return true;
            }

            var settings = roleSettingService.Load();
            if (!settings.EnableRoleSettings)
            {
                return true;
            }

            try
            {
                IUserConfigurationService userService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                if (!userService.IsSupported || userService.IsAdmin())
                {
                    return true;
                }

                return userService.GetMyRoles().Any(role =>
                    settings.EnabledFeatures.TryGetValue(role.DisplayName, out var features) && features.Contains(feature.Id));
            }
            catch (Exception e)
            {
                // When the roles cannot be read the feature stays off, as role settings are in force.
                Log.Error("Failed to read roles for feature " + feature.Id, e);
                return false;
            }
        }
    }
}
