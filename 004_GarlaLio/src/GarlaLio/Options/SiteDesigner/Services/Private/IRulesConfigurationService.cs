using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IRulesConfigurationService
    {
        /// <summary>
        /// Adds a rule with only a name and description under the given rules folder.
        /// </summary>
        void AddRule(ConfigurationItem rulesFolder, string name, string description);
    }
}
