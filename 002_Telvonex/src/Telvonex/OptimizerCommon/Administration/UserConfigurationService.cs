using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.Proxy.ConfigApi;
using VideoOS.Platform.Util;
using VideoOS.Platform.Util.Security;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Role lookups, membership checks and permission reads against the management server's role
    /// folder. Every lookup goes through GetAllRoles, so a handled server failure shows up as "no
    /// roles" rather than as an exception.
    /// </summary>
    class UserConfigurationService : BaseConfigurationService, IUserConfigurationService
    {
        #region variables
        
        private readonly string administratorRoleName = "Administrators";
        private readonly string roleFolderPath = "/RoleFolder";

        #endregion

        #region constructors

        public UserConfigurationService()
        {
        }

        /// <summary>
        /// A service for the given site's management server.
        /// </summary>
        public UserConfigurationService(ServerId serverId) : base(serverId)
        {
        }

        #endregion

        #region properties

        public bool IsSupported
        {
            get
            {
                // Without a master site there is no management server to query, so the version is
                // not checked.
                if (EnvironmentManager.Instance.MasterSite?.ServerId == null)
                    return false;

                return XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2017R2);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Unavailable method, unauthorized access and an unreachable server all count as not an
        /// administrator. Other exceptions propagate.
        /// </summary>
        public bool IsAdmin()
        {
            try
            {
                return IsMemberOfRole(administratorRoleName);
            }
            catch (MethodAccessException)
            {
                // Method not available
                // 2017R3: Method lacks CatchMIPExceptions attribute
                return false;
            }
            catch (FaultException<ConfigurationFaultException.UnauthorizedAccessFault>)
            {
                // Doesn't have permission
                // 2017R1: No try-catch in MIP?
                return false;
            }
            catch (NotAuthorizedMIPException)
            {
                // Doesn't have permission
                // 2018R3: Changes in XProtect made it incompatible (throws TCS when MIP throws UAF)
                return false;
            }
            catch (CommunicationException)
            {
                // Server down
                return false;
            }
        }

        /// <summary>
        /// Lazy query. Each role yielded calls IsMemberOfRole, which fetches the whole role folder
        /// again. N roles cost N+1 folder fetches plus N member checks, repeated on every
        /// enumeration.
        /// </summary>
        public IEnumerable<ConfigurationItem> GetMyRoles()
        {
            return GetAllRoles()
                .Where(r => IsMemberOfRole(r.DisplayName));
        }

        /// <summary>
        /// Check if the current user is a member of a role
        /// </summary>
        /// <param name="roleName">Name of role to check</param>
        /// <returns>True if user is a member of the role</returns>
        public bool IsMemberOfRole(string roleName)
        {
            // An offline Smart Client has no server to ask, so the user counts as a non-member.
            if (EnvironmentManager.Instance.SmartClientInOfflineMode)
                return false;

            try
            {
                var role = GetRole(roleName);

                if (role != null)
                {
                    // SecurityAccess takes the role Id parsed from the item path, not the display
                    // name.
                    var rolePath = new ConfigurationItemPath(role.Path);
                    // Membership is checked for the identity in the first cached login settings.
                    return SecurityAccess.IsMember(Configuration.Instance.ServerFQID.ServerId, LoginSettingsCache.LoginSettings[0].UserIdentity, rolePath.Id);
                }
            }
            catch (FaultException<VMOExceptionDetail> ex)
            {
                // Get this when logging in with ad credentials and not added to user in m. Dont see any other usecase.
                Log.Error("Member check failed", ex);
            }
            catch (TypeLoadException ex)
            {
                Tracker.Instance.TrackError("Type Load Error", ex, "Type: " + ex.TypeName + " on " + EnvironmentManager.Instance.EnvironmentProduct);
            }

            // Reached when the role is absent, the role list could not be fetched, or a logged
            // failure occurred. All of these read as not a member.
            return false;
        }

        /// <summary>
        /// Get a role by its display name
        /// </summary>
        /// <param name="roleName">Name of ther role</param>
        /// <returns>Role configuration item, null if not found</returns>
        public ConfigurationItem GetRole(string roleName)
        {
            // Ordinal, case-sensitive match on display name. If names repeat, the first wins.
            // Returns null if absent or if no roles could be fetched.
            return GetAllRoles()
                .FirstOrDefault(i => i.DisplayName == roleName);
        }

        /// <summary>
        /// Create a new role
        /// </summary>
        /// <param name="roleName">Name of role</param>
        /// <param name="description">Description of role</param>
        /// <returns>The created role</returns>
        public ConfigurationItem CreateRole(string roleName, string description)
        {
            // Get base info from the role folder
            var item = ConfigurationService.GetItem(roleFolderPath);
            // Passing true only fetches the AddRole form without checking its state. The form is
            // filled in before the second call actually creates the role.
            var methodInfo = InvokeMethod(item, "AddRole", true);

            // Set role name and description
            SetParameter(methodInfo, "Name", roleName);
            SetParameter(methodInfo, "Description", description);

            // Create the role
            InvokeMethod(methodInfo, "AddRole");

            // Fetch the created role item
            var role = GetRole(roleName);

            // Creation reported success but the name lookup failed, for example because
            // GetAllRoles swallowed an error and returned an empty list.
            if (role == null)
                throw new Exception("Role could not be found");

            return role;
        }

        /// <summary>
        /// Set a permission for a role
        /// </summary>
        /// <param name="role">Role configuration item</param>
        /// <param name="securityNamespace">Permission security namespace</param>
        /// <param name="name">Name of the permission/setting</param>
        /// <param name="allow">True to allow, false otherwise</param>
        public void SetPermission(ConfigurationItem role, string securityNamespace, string name, bool allow)
        {
            // Get base into for security change
            var methodInfo = InvokeMethod(role, "ChangeOverallSecurityPermissions", true);

            // Set the security namespace (ImplementingClass)
            SetParameter(methodInfo, "SecurityNamespace", securityNamespace);

            // Get new info from the API
            methodInfo = InvokeMethod(methodInfo, "ChangeOverallSecurityPermissions", true);
            // Set the property based on the key (name), allow=true/deny=false
            SetParameter(methodInfo, name, allow ? "Allow" : "Deny");

            // Invoke the changes
            InvokeMethod(methodInfo, "ChangeOverallSecurityPermissions");
        }

        /// <summary>
        /// Check if a role has a specific permission
        /// </summary>
        /// <param name="role">Role configuration item</param>
        /// <param name="securityNamespace">Permission security namespace</param>
        /// <param name="name">Name of the permission/setting</param>
        /// <returns>True if the role has the specific permission</returns>
        public bool HasPermission(ConfigurationItem role, string securityNamespace, string name)
        {
            // The Administrators role is treated as allowed without asking the server, matched by
            // name only.
            if (role.DisplayName == administratorRoleName)
                return true;

            // Get base into for security info
            var methodInfo = InvokeMethod(role, "ChangeOverallSecurityPermissions", true);

            // Set the security namespace (ImplementingClass)
            SetParameter(methodInfo, "SecurityNamespace", securityNamespace);

            // Get new info from the API
            methodInfo = InvokeMethod(methodInfo, "ChangeOverallSecurityPermissions", true);

            // A missing key gives null. Anything other than exactly "Allow", including "Deny",
            // reads as not granted.
            var value = methodInfo.Properties.FirstOrDefault(p => p.Key == name)?.Value;
            if (value == "Allow")
                return true;

            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Get all roles that exist in the system
        /// </summary>
        /// <returns>Enumerable of role configuration items</returns>
        private IList<ConfigurationItem> GetAllRoles()
        {
            // Handled failures are logged and yield an empty list. Only unexpected exceptions
            // reach the caller.
            try
            {
                return ConfigurationService.GetChildItems(roleFolderPath);
            }
            catch (TypeLoadException tle)
            {
                // Only a missing SpnFactory type is tolerated. Any other type-load failure is
                // rethrown.
                if (tle.TypeName == "VideoOS.Platform.Util.SpnFactory")
                {
                    // It seems that the VideoOS.Platform.Util.SpnFactory type is missing in the client for this XProtect version
                    // We assume that this is only the case for the XProtect Smart Client (total shot in the dark)
                    Log.Error($"Get all roles failed: Failed to load {tle.TypeName}. Client most likely too old ({EnvironmentManager.Instance.EnvironmentProduct}).");
                }
                else
                {
                    throw;
                }   
            }
            catch (TimeoutException)
            {
                Log.Error("Get all roles failed: Timeout");
            }
            catch (FaultException<ConfigurationFaultException.ArgumentExceptionFault> ex)
            {
                Log.Error("Get all roles failed: " + ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Server down
                Log.Error("Server communication error: " + ex.Message);
            }
            catch (UriFormatException)
            {
                Log.Info("No valid server address (probably running video export). Address: "+ EnvironmentManager.Instance.CurrentSite.ServerId.ServerHostname);
            }
            return new List<ConfigurationItem>();
        }

        #endregion
    }
}
