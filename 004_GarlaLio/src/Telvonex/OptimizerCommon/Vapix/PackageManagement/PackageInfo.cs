/*
 * A plain settable data holder describing one package, with no logic or validation of its own.
 */
namespace Telvonex.OptimizerCommon.Vapix.PackageManagement
{
    class PackageInfo
    {
        public string Id { get; set; }
        public string VersionName { get; set; }
        public int Generation { get; set; }
        public State State { get; set; }
        public string MainPage { get; set; }
    }
}
