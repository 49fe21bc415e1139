using Telvonex.OptimizerCommon.Administration;

namespace GarlaLio.CompatibilityTest
{
    /// <summary>
    /// Outcome of one requirement check in the compatibility report.
    /// </summary>
    public enum VerifyState
    {
        NotVerified,
        VerifiedOK,
        VerifiedWarning,
        VerifiedNotOK,
        NotApplicable
    }

    /// <summary>
    /// A report cell: the text shown and the outcome that colours it.
    /// </summary>
    public class VerifyData
    {
        public VerifyData(string value, VerifyState result)
        {
            Value = value;
            Result = result;
        }

        public string Value { get; }

        public VerifyState Result { get; }
    }

    /// <summary>
    /// Outcome of a version check and the version that was required (null when none applies).
    /// </summary>
    public class VersionData
    {
        public VersionData(VerifyState state, XProtectVersion version)
        {
            State = state;
            Version = version;
        }

        public VerifyState State { get; }

        public XProtectVersion Version { get; }
    }
}
