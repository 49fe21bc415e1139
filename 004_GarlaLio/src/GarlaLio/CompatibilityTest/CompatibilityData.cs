/*
 * Holds one feature's compatibility results (server, client and CCode cells, users outside the
 * optimizer roles, and a comment), with values set only through the constructor.
 */
using System.Collections.Generic;

namespace GarlaLio.CompatibilityTest
{
    public class CompatibilityData
    {
        public CompatibilityData(string featureName, 
            VerifyData serverVersion, 
            VerifyData clientVersion,
            VerifyData requireCCode,
            List<string> nonOptimizerUsers,
            string comment)
        {
            FeatureName = featureName;
            ServerVersion = serverVersion;
            ClientVersion = clientVersion;
            RequireCCode = requireCCode;
            NonOptimizerUsers = nonOptimizerUsers;
            Comment = comment;
        }

        public string FeatureName { get; private set; }
        public VerifyData ServerVersion { get; private set; }
        public VerifyData ClientVersion { get; private set; }
        public VerifyData RequireCCode { get; private set; }
        /// <summary>
        /// The list is stored as passed, so it is the same instance the caller built.
        /// </summary>
        public List<string> NonOptimizerUsers { get; private set; }
        public string Comment { get; private set; }
    }
}
