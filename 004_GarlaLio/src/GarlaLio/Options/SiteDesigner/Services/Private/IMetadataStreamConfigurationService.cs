/*
 * Paired enable and disable operations for analytics and for events on one metadata stream
 * configuration item.
 */
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IMetadataStreamConfigurationService
    {
        void EnableAnalytics(ConfigurationItem metadataStream);
        void DisableAnalytics(ConfigurationItem metadataStream);
        void EnableEvents(ConfigurationItem metadataStream);
        void DisableEvents(ConfigurationItem metadataStream);
    }
}
