using VideoOS.ConfigurationAPI;
using VideoOS.Platform.Login;

namespace Telvonex.OptimizerCommon.Administration.MipSdk
{
    /// <summary>
    /// Gets the current access token.
    /// </summary>
    public class ClientTokenHelper : TokenHelper
    {
        private string _serverAddress;

        public ClientTokenHelper(string serverAddress)
        {
            // Used as given as the key into the login settings cache.
            _serverAddress = serverAddress;
        }

        /// <summary>
        /// Gets the access token that the client received after successfully logging on to the Management Server.
        /// </summary>
        /// <returns></returns>
        public override string GetToken()
        {
            var loginSetting = LoginSettingsCache.GetLoginSettings(_serverAddress);
            // Empty string when no login settings are cached for this address.
            if (loginSetting != null)
                return loginSetting.Token;

            return "";
        }

        /// <summary>
        /// Validation of the access token is happening in the Management Server.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public override bool ValidateToken(string token)
        {
            // Always accepts. Validation is left to the Management Server.
            return true;
        }
    }
}
