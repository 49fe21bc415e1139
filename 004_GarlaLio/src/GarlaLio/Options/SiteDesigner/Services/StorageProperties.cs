/*
 * Maps storage property names to the keys used on storage items and as method parameters. Most
 * keys equal their property name, but IsSigning returns "Signing" and MaxSizeInMb returns
 * "MaxSize", so callers must use these properties rather than the property names as keys.
 */
namespace GarlaLio.Options.SiteDesigner.Services
{
    internal class StorageProperties
    {
        public static string Name
        {
            get
            {
                return "Name";
            }
        }

        public static string Description
        {
            get
            {
                return "Description";
            }
        }

        public static string DiskPath
        {
            get
            {
                return "DiskPath";
            }
        }

        public static string IsSigning
        {
            get
            {
                return "Signing";
            }
        }

        public static string RetainMinutes
        {
            get
            {
                return "RetainMinutes";
            }
        }

        public static string MaxSizeInMb
        {
            get
            {
                return "MaxSize";
            }
        }

        public static string IsDefault
        {
            get
            {
                return "IsDefault";
            }
        }
    }
}
