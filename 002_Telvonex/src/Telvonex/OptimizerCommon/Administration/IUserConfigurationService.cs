/*
 * Contract for checking admin status and role membership, looking up or creating roles, and
 * reading or setting a role's permission by security namespace and name. The ServerType enum sits
 * alongside it, with Unknown at 0, Mobile at 1 and the remaining tiers on spaced numeric codes
 * from 250 to 600 rather than consecutive values.
 */
using System.Collections.Generic;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration
{
    interface IUserConfigurationService
    {
        bool IsAdmin();

        IEnumerable<ConfigurationItem> GetMyRoles();

        bool IsMemberOfRole(string roleName);

        ConfigurationItem GetRole(string roleName);

        ConfigurationItem CreateRole(string roleName, string description);

        void SetPermission(ConfigurationItem role, string securityNamespace, string name, bool allow);

        bool HasPermission(ConfigurationItem role, string securityNamespace, string name);

        bool IsSupported { get; }
    }

    internal enum ServerType
    {
        Unknown = 0,

        /// <summary>
        /// A mobile server (no product tier of its own).
        /// </summary>
        Mobile = 1,

        Express = 250,

        Professional = 300,

        Enterprise = 400,
        
        EssentialPlus = 440,

        ExpressPlus = 460,

        ProfessionalPlus = 480,

        Expert = 500,

        Corporate = 600
    }
}
