namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Tells whether the system can hold the Optimizer role.
    /// </summary>
    internal static class OptimizerRoleService
    {
        /// <summary>
        /// Mobile servers support the role whatever their version; other servers need C-code and
        /// 2019 R1 or newer.
        /// </summary>
        public static bool IsSupported()
        {
            if (SystemInfoHelper.GetServerType() == ServerType.Mobile)
            {
                return true;
            }

            return XProtectVersionService.IsCCode() && XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2019R1);
        }
    }
}
