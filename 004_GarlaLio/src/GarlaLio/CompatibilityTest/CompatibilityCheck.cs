/*
 * Builds one feature's compatibility record from the installed server and client versions, whether
 * the installation is a CCode one, and the roles users hold. CreateCompatibilityData gathers the
 * users outside the optimizer and administrator roles when role support exists. It runs
 * VerifyUserRights only for features that require admin, then passes everything to
 * CeateVersionData. CeateVersionData runs the client, server and CCode checks and packs each
 * outcome as a VerifyData holding display text and a VerifyState. An optional maximum version
 * makes a check NotApplicable once the installed version reaches it, and callers use that state to
 * drop the feature.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.CompatibilityTest
{
    public class CompatibilityCheck
    {
        /// <summary>
        /// Localizable(false) keeps this text out of translation. It becomes the permission text
        /// when role support is absent on a CCode installation.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private static readonly string AdminRoleDisplayName = "Admin";

        public static CompatibilityData CreateCompatibilityData(string featureName, 
            XProtectVersion clientVersionRequired,
            XProtectVersion serverVersionRequired,
            XProtectVersion maxClientVersion,
            XProtectVersion maxServerVersion,
            bool requireCCodeCode,
            bool requireAdmin,
            string comment)
        {
            // These defaults stand when role support is missing or admin is not required: an empty
            // user list, empty permission text and NotVerified.
            var nonTelvonexOptimizerUsers = new List<string>();
            var permission = string.Empty;
            var permissionVerified = VerifyState.NotVerified;
            // The user list is gathered whenever role support exists, even when requireAdmin is
            // false. VerifyUserRights then uses it to choose between OK and warning.
            if (OptimizerRoleService.IsSupported())
            {
                nonTelvonexOptimizerUsers = GetNonTelvonexOptimizerUsers();
            }

            if (requireAdmin)
            {
                permissionVerified = VerifyUserRights(out permission, nonTelvonexOptimizerUsers);
            }

            return CeateVersionData(
                requireCCodeCode,
                featureName,
                permission,
                permissionVerified,
                nonTelvonexOptimizerUsers,
                comment,
                maxClientVersion,
                maxServerVersion,
                clientVersionRequired,
                serverVersionRequired);
        }

        /// <summary>
        /// The server cell always shows the required server version name. The client cell gets a
        /// null name when CompareClientVersion returns no version, and the report treats an empty
        /// value as no requirement for that column.
        /// </summary>
        public static CompatibilityData CeateVersionData(bool requireCCode, string featureName, string permission, VerifyState permissionVerified, List<string> nonTelvonexOptimizerUsers, string comment, XProtectVersion maxClientVersion, XProtectVersion maxServerVersion, XProtectVersion clientVersionRequired, XProtectVersion serverVersionRequired)
        {
            var clientVersion = CompareClientVersion(maxClientVersion, clientVersionRequired, serverVersionRequired);
            var serverVersion = CompareServerVersion(maxServerVersion, serverVersionRequired);

            string ccode;
            VerifyState ccodeState;
            // A required CCode shows resource text with VerifiedOK or VerifiedNotOK from IsCCode.
            // A feature that does not require it gets empty text and NotVerified, which the report
            // renders as a blank cell that does not fail the row.
            if (requireCCode)
            {
                ccode = Properties.Resources.CeateVersionDataRequired;

                if (XProtectVersionService.IsCCode())
                {
                    ccodeState = VerifyState.VerifiedOK;
                }
                else
                {
                    ccodeState = VerifyState.VerifiedNotOK;
                }
            }
            else
            {
                ccode = string.Empty;
                ccodeState = VerifyState.NotVerified;
            }

            return new CompatibilityData(
               featureName,
               new VerifyData(serverVersion.Version.NiceName, serverVersion.State),
               new VerifyData(clientVersion.Version?.NiceName, clientVersion.State),
               new VerifyData(ccode, ccodeState),
               nonTelvonexOptimizerUsers,
               comment);
        }

        /// <summary>
        /// Returns the permission state and sets the permission label through the out parameter.
        /// The branch depends first on role support, then on whether this runs in the Administrator
        /// environment or another client.
        /// </summary>
        private static VerifyState VerifyUserRights(out string permission, List<string> nonTelvonexOptimizerUsers)
        {
            VerifyState permissionVerified = VerifyState.NotVerified;
            permission = string.Empty;

            var userConfigurationService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
            if (OptimizerRoleService.IsSupported())
            {
                permission = string.Format(Properties.Resources.CompatibilityRole, OSCToolbarPluginDefinition.OptimzerRoleName);

                // In the Administrator environment no per-user query is made. The result is OK
                // when every listed user is in the optimizer or administrator role, and a warning
                // when any user is outside them.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administrator)
                {
                    if (nonTelvonexOptimizerUsers.Count == 0)
                    {
                        permissionVerified = VerifyState.VerifiedOK;
                    }
                    else
                    {
                        permissionVerified = VerifyState.VerifiedWarning;
                    }
                }
                else
                {
                    try
                    {
                        // Either membership in the optimizer role or admin rights is enough for
                        // OK.
                        if (userConfigurationService.IsMemberOfRole(OSCToolbarPluginDefinition.OptimzerRoleName) ||
                           userConfigurationService.IsAdmin())
                        {
                            permissionVerified = VerifyState.VerifiedOK;
                        }
                        else if (VideoOS.ConfigurationAPI.SystemInfoService.GetServerType() == VideoOS.ConfigurationAPI.SystemInfoService.ServerType.SingleComputer)
                        { 
                            permissionVerified = VerifyState.VerifiedNotOK;
                        }
                        else
                        {
                            permissionVerified = VerifyState.NotVerified;
                        }
                    }
                    catch (FaultException<ConfigurationFaultException.UnauthorizedAccessFault> e)
                    {
                        permissionVerified = VerifyState.VerifiedNotOK;
                        Log.Debug("Role verification failed: {0}", e.Message);
                    }
                    catch (CommunicationException e)
                    {
                        permissionVerified = VerifyState.VerifiedNotOK;
                        Log.Debug("Role verification failed: {0}", e.Message);
                    }
                    catch (NotAuthorizedMIPException e)
                    {
                        permissionVerified = VerifyState.VerifiedNotOK;
                        Log.Debug("Role verification failed: {0}", e.Message);
                    }
                    catch (TypeLoadException)
                    {
                        permissionVerified = VerifyState.NotApplicable;
                    }
                }
            }
            else
            {
                // Without role support, only CCode installations check admin rights. Other
                // installations return NotVerified with an empty permission label.
                if (XProtectVersionService.IsCCode())
                {
                    permission = AdminRoleDisplayName;

                    try
                    {
                        if (userConfigurationService.IsAdmin())
                        {
                            permissionVerified = VerifyState.VerifiedOK;
                        }
                        else
                        {
                            permissionVerified = VerifyState.VerifiedNotOK;
                        }
                    }
                    catch (TypeLoadException)
                    {
                        permissionVerified = VerifyState.NotApplicable;
                    }
                }
            }

            return permissionVerified;
        }

        /// <summary>
        /// Checks run in order: the maximum-version cutoff, then whether the server requirement
        /// already covers the client one, then an actual client check. clientVersionRequired and
        /// serverVersionRequired must be non-null because their Value is compared.
        /// </summary>
        private static VersionData CompareClientVersion(XProtectVersion maxClientVersion, XProtectVersion clientVersionRequired, XProtectVersion serverVersionRequired)
        {
            if (maxClientVersion != null &&
                    XProtectVersionService.IsSameOrNewerServerVersion(maxClientVersion))
            {
                return new VersionData(VerifyState.NotApplicable, clientVersionRequired);
            }
            else if (serverVersionRequired.Value.CompareTo(clientVersionRequired.Value) >= 0)
            {
                return new VersionData(VerifyState.VerifiedOK, null);
            }
            else
            {
                // The Administrator environment does not check the running client version, so the
                // result is NotVerified with the required version as its text.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administrator)
                {
                    return new VersionData(VerifyState.NotVerified, clientVersionRequired);
                }
                else
                {
                    return ClientVersionCheck(clientVersionRequired, maxClientVersion);
                }
            }
        }

        /// <summary>
        /// Compares the running server against the maximum version first, which gives
        /// NotApplicable. Otherwise it compares against the required version, which gives
        /// VerifiedOK or VerifiedNotOK, with the required version always as the text.
        /// </summary>
        private static VersionData CompareServerVersion(XProtectVersion maxServerVersion, XProtectVersion serverVersionRequired)
        {
            if (maxServerVersion != null &&
                    XProtectVersionService.IsSameOrNewerServerVersion(maxServerVersion))
            {
                return new VersionData(VerifyState.NotApplicable, serverVersionRequired);
            }
            else
            {
                VerifyState serverOk;
                if (XProtectVersionService.IsSameOrNewerServerVersion(serverVersionRequired))
                {
                    serverOk = VerifyState.VerifiedOK;
                }
                else
                {
                    serverOk = VerifyState.VerifiedNotOK;
                }

                return new VersionData(serverOk, serverVersionRequired);
            }
        }

        /// <summary>
        /// Works like CompareServerVersion but tests the running client version, for both the
        /// maximum and the required version.
        /// </summary>
        private static VersionData ClientVersionCheck(XProtectVersion requiredVersion, XProtectVersion maxVersion)
        {
            if (maxVersion != null &&
                    XProtectVersionService.IsSameOrNewerClientVersion(maxVersion))
            {
                return new VersionData(VerifyState.NotApplicable, requiredVersion);
            }
            else
            {
                VerifyState clientOk;
                if (XProtectVersionService.IsSameOrNewerClientVersion(requiredVersion))
                {
                    clientOk = VerifyState.VerifiedOK;
                }
                else
                {
                    clientOk = VerifyState.VerifiedNotOK;
                }

                return new VersionData(clientOk, requiredVersion);
            }
        }

        /// <summary>
        /// Walks the role tree two levels deep (roles, then their users) and returns the names of
        /// users found only in roles other than the optimizer and administrator roles.
        /// </summary>
        private static List<string> GetNonTelvonexOptimizerUsers()
        {
            var telvonexOptimizerUsers = new List<string>();
            var nonTelvonexOptimizerUsers = new List<string>();

            // Only the first Role-kind item is used as the parent of all roles. If there is none,
            // the loops are skipped and an empty list is returned.
            var roles = Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Role).FirstOrDefault();

            if (roles != null)
            {
                foreach (var role in roles.GetChildren())
                {
                    foreach (var user in role.GetChildren())
                    {
                        // skip user duplicates
                        if (role.Name == OSCToolbarPluginDefinition.OptimzerRoleName ||
                            role.FQID.ObjectId.ToString().Equals(VideoOS.Platform.Util.SecurityAccess.AdministratorRoleId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (telvonexOptimizerUsers.Contains(user.Name))
                            {
                                continue;
                            }

                            telvonexOptimizerUsers.Add(user.Name);
                        }
                        else
                        {
                            if (!nonTelvonexOptimizerUsers.Contains(user.Name))
                            {
                                nonTelvonexOptimizerUsers.Add(user.Name);
                            }
                        }
                    }
                }
            }

            // Except removes any user who also appears in the optimizer or administrator role,
            // whatever order the roles came in. Example: a user in Operators and Admin is dropped,
            // while a user only in Operators is kept.
            var except = nonTelvonexOptimizerUsers.Except(telvonexOptimizerUsers);
            return except.ToList();
        }
    }
}
