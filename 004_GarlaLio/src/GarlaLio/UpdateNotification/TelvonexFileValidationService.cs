/*
 * Checks a file in two stages: it first reads the signer certificate from the file's embedded
 * signature and requires its subject to equal a fixed string, then asks Windows WinVerifyTrust to
 * verify that signature. The trust check runs only after the subject matches, and the error text
 * comes from whichever stage failed first.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using GarlaLio.UpdateNotification.Private;

namespace GarlaLio.UpdateNotification
{
    internal class TelvonexFileValidationService : IFileValidationService
    {
        /// <summary>
        /// Action identifier copied into unmanaged memory and passed to WinVerifyTrust.
        /// </summary>
        private readonly Guid wintrustActionGenericVerify2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
        private readonly string telvonexCertSubject = "CN=Example Vendor AB, O=Example Vendor AB, L=Sampletown, C=SE";

        public bool IsValid(string file, out string error)
        {
            // On a subject mismatch or read failure, the error text is already set and the trust
            // check is skipped.
            if (IsTelvonexCertificate(file, out error))
            {
                if (IsTrustedSigning(file)) return true;
                error = "Could not verify trust of file signature";
            }
            return false;
        }

        private bool IsTrustedSigning(string file)
        {
            uint result = 0;
            // The three unmanaged resources are disposed after the call, so only the result
            // outlives this block.
            using (var fileInfo = new WinTrust.WINTRUST_FILE_INFO(file, Guid.Empty))
            using (var guidPtr = new WinTrust.UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))),
                       WinTrust.AllocMethod.HGlobal))
            using (var wvtDataPtr =
                   new WinTrust.UnmanagedPointer(
                       Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrust.WINTRUST_DATA))),
                       WinTrust.AllocMethod.HGlobal))
            {
                var wvtData = new WinTrust.WINTRUST_DATA(fileInfo);

                var pGuid = (IntPtr)guidPtr;
                var pData = (IntPtr)wvtDataPtr;
                // WinVerifyTrust takes pointers, so the GUID and data structure are copied into
                // the allocated buffers first.
                Marshal.StructureToPtr(wintrustActionGenericVerify2, pGuid, true);
                Marshal.StructureToPtr(wvtData, pData, true);
                result = NativeMethods.WinVerifyTrust(IntPtr.Zero, pGuid, pData);
            }

            // Any nonzero status counts as failure, and the specific code is discarded.
            return result == 0;
        }

        private bool IsTelvonexCertificate(string file, out string error)
        {
            X509Certificate certificate = null;
            try
            {
                certificate = X509Certificate.CreateFromSignedFile(file);
                // Exact string comparison, so a different field order or spacing fails the check.
                if (certificate.Subject == telvonexCertSubject)
                {
                    error = string.Empty;
                    return true;
                }

                error = "Certificate subject does not match: " + certificate.Subject;
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                // Only CryptographicException is caught; any other exception propagates to the
                // caller.
                error = "Failed to read file certificate: " + e.Message;
            }

            return false;
        }
    }
}
