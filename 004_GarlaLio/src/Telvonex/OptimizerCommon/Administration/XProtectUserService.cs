using System;
using System.Linq;
using System.Security.Cryptography;
using VideoOS.Platform.Login;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Simple XProtect user id provider
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class XProtectUserService
    {
       
        /// <summary>
        /// Returns an empty string when there is no login identity or when reading it fails, never
        /// null.
        /// </summary>
        public string GetUserId()
        {
            
            try
            {
                // Uses only the first cached login; other logins are ignored.
                string str = LoginSettingsCache.LoginSettings?.FirstOrDefault()?.UserIdentity;
                if (str != null)
                {
                    return CreateUserId(str);
                }

            }
            catch (Exception ex)
            {
                Tracking.Tracker.Instance.TrackError("Get XProtect User Id Failed", ex);
            }
            

            return string.Empty;
        }

        private string CreateUserId(string userId)
        {
            // Appended to the identity before hashing, so the same user always maps to the same
            // id. Changing it changes every id produced.
            var constant = "USER_ID_SALT_PLACEHOLDER";

            // If the user id needs to be combined with something before hashing it can be done here
            var usernameAndHash =
                userId + constant;

            return Util.HashUtil.GetHashedId(usernameAndHash);
        }
    }
}
