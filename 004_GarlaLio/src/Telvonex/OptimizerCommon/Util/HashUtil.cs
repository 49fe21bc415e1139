using System.Security.Cryptography;
using System.Text;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Turns identifying values into ids that cannot be read back, so that tracking never carries
    /// the raw value.
    /// </summary>
    internal static class HashUtil
    {
        /// <summary>
        /// SHA-256 of the UTF-8 text as lowercase hex; the same text always gives the same id.
        /// </summary>
        public static string GetHashedId(string value)
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }
    }
}
