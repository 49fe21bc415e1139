/*
 * Declares the fixed list of features with their version thresholds and flags. It evaluates each
 * feature through CompatibilityCheck.CreateCompatibilityData and drops any feature whose client or
 * server check came back NotApplicable. The base versions are the defaults for features with no
 * newer requirement.
 */
using Telvonex.OptimizerCommon.Administration;
using System.Collections.Generic;

namespace GarlaLio.CompatibilityTest
{
    public class CompatibilityService
    {
        private List<CompatibilityData> compatibilityData = new List<CompatibilityData>();
        private XProtectVersion baseClientVersion = XProtectVersions.Version2016R3;
        private XProtectVersion baseServerVersion = XProtectVersions.Version2016R3;

        public CompatibilityService()
        {
        }

        /// <summary>
        /// The arguments are, in order: feature name, required client version, required server
        /// version, maximum client version, maximum server version, requireCCode, requireAdmin and
        /// comment.
        /// </summary>
        public List<CompatibilityData> GetCompatibilityData()
        {
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.TelvonexCameraAssistantExtension, baseClientVersion, baseServerVersion, null, null, true, false, string.Empty));
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.OperatorControlsManagement, XProtectVersions.Version2019R2, XProtectVersions.Version2019R2, null, null, true, false, string.Empty));

            var mediaUploadComment = Properties.Resources.MediaUploadRequirements;
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.TelvonexSpeakerManager, XProtectVersions.Version2019R2, XProtectVersions.Version2019R2, null, null, true, false, mediaUploadComment));

            var speakerManagerComment = Properties.Resources.ToManageSpeakerGroupsZonesAndMediaClipInfo;
            // This is the only entry with a maximum server version. On a server at 2019R2 or newer
            // its server check is NotApplicable, so the feature is removed below.
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.TelvonexSpeakerManagerLocalNetwork, baseClientVersion, baseServerVersion, null, XProtectVersions.Version2019R2, true, true, speakerManagerComment));
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.AutomatedActionsFeature, baseClientVersion, XProtectVersions.Version2018R1, null, null, true, false, Properties.Resources.AutomatedActionsComment));

            var performanceComment = Properties.Resources.DewarpingCommentPerformance;
            // CCode is not required here, so the CCode cell is blank. The client requirement
            // (2018R2) is newer than the server one, so the running client is actually checked.
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.DewarpedViews, XProtectVersions.Version2018R2, baseServerVersion, null, null, false, false, performanceComment));

            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.OperatorControls, XProtectVersions.Version2017R3, XProtectVersions.Version2017R3, null, null, true, true, string.Empty));
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.TelvonexSpeedDryButton, baseClientVersion, baseServerVersion, null, null, true, true, string.Empty));
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.VisitorManagement, XProtectVersions.Version2017R3, XProtectVersions.Version2017R3, null, null, true, true, Properties.Resources.PlaybackRequireVersion));

            // The comment is chosen by checking the running client against Version2022R3: it is
            // empty when the client is at that version or newer, and the support note otherwise.
            var clientVersionIs2021R2OrNewer = XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2022R3);
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.SearchAgentsForCentralizedSearch, XProtectVersions.Version2019R3, XProtectVersions.Version2019R3, null, null, true, false, clientVersionIs2021R2OrNewer ? string.Empty : Properties.Resources.SupportOnCorporateAndExpertVersions));

            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.TelvonexLicensePlateVerifier, XProtectVersions.Version2017R3, XProtectVersions.Version2017R3, null, null, true, true, Properties.Resources.DevicePackRequirement));
            compatibilityData.Add(CompatibilityCheck.CreateCompatibilityData(Properties.Resources.ClientSideStitchingForTelvonexP3807Lve, XProtectVersions.Version2017R3, XProtectVersions.Version2017R3, null, null, true, true, string.Empty));

            // Client NotApplicable needs a maximum client version and none of the entries above
            // sets one. With the current list, only the entry that sets a maximum server version
            // can be removed.
            compatibilityData.RemoveAll(x => x.ClientVersion.Result == VerifyState.NotApplicable);
            compatibilityData.RemoveAll(x => x.ServerVersion.Result == VerifyState.NotApplicable);

            return compatibilityData;
        }
    }
}
