/*
 * Accepts a file only when the subject of its signing certificate exactly matches a fixed string
 * and Windows WinVerifyTrust also reports the signature as trusted, checked in that order. The out
 * error describes the first step that failed. IsOptimizerSetup is a separate check that the file's
 * version resource product name starts with the expected product name.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Telvonex.OptimizerCommon.Util.Private;
using Telvonex.OptimizerCommon.Util.Private.WinTrust;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    internal class TelvonexFileValidationService : IFileValidationService
    {
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ff468653.aspx
        private readonly Guid wintrustActionGenericVerify2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

        /// <summary>
        /// Compared with ordinal equality against the whole Subject, so a different field order or
        /// an extra field fails.
        /// </summary>
        private readonly string telvonexCertSubject = "CN=Telvonex Communications AB, O=Telvonex Communications AB, L=Lund, C=SE";

        public bool IsValid(string file, out string error)
        {
            // The trust check runs only after the subject matches. The subject error is kept when
            // the subject fails, and is replaced when the trust check fails.
            if (IsTelvonexCertificate(file, out error))
            {
                if (IsTrustedSigning(file))
                {
                    return true;
                }
                error = "Could not verify trust of file signature";
            }
            return false;
        }

        public bool IsOptimizerSetup(string file, out string error)
        {
            // The product name is read from the file's version resource, not from its file name.
            var fileName = FileVersionInfo.GetVersionInfo(file).ProductName;
            // ProductName can be null when the file has no version resource, so it is checked
            // before StartsWith.
            if (fileName != null && fileName.StartsWith(Definitions.TelvonexProductName))
            {
                error = string.Empty;
                return true;
            }

            error = "Optimizer installer Product Name Not Valid";
            return false;
        }

        private bool IsTrustedSigning(string file)
        {
            // Starts at a nonzero value, because only 0 from WinVerifyTrust counts as trusted.
            var result = uint.MaxValue;

            // These wrappers own unmanaged memory that the using blocks release after the call, so
            // the pointers are valid only inside this block.
            using (var fileInfo = new WINTRUST_FILE_INFO(file, Guid.Empty))
            using (var guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (var wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {
                var data = new WINTRUST_DATA(fileInfo);
                var guidAction = (IntPtr)guidPtr;
                var wvtData = (IntPtr)wvtDataPtr;
                // The GUID and the WINTRUST_DATA structure are copied into unmanaged memory
                // because WinVerifyTrust takes pointers to them.
                Marshal.StructureToPtr(wintrustActionGenericVerify2, guidAction, true);
                Marshal.StructureToPtr(data, wvtData, true);
                result = NativeMethods.WinVerifyTrust(IntPtr.Zero, guidAction, wvtData);
            }

            return result == 0;
        }

        private bool IsTelvonexCertificate(string file, out string error)
        {
            X509Certificate cert = null;
            try
            {
                // This only reads the signer certificate and does not validate it, which is why
                // trust is checked separately. An unsigned or unreadable file throws a
                // CryptographicException.
                cert = X509Certificate.CreateFromSignedFile(file);

                if (cert.Subject == telvonexCertSubject)
                {
                    error = string.Empty;
                    return true;
                }
                error = "Certificate subject does not match: " + cert.Subject;
            }
            catch (CryptographicException ex)
            {
                // A read failure is reported through error instead of propagating.
                error = "Failed to read file certificate: " + ex.Message;
            }
            return false;
        }
    }
}
