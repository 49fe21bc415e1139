using System;
using System.Runtime.InteropServices;

namespace GarlaLio.UpdateNotification.Private
{
    /// <summary>
    /// Structures handed to WinVerifyTrust to check the Authenticode signature of one file, and
    /// a holder that frees unmanaged memory when disposed.
    /// </summary>
    internal static class WinTrust
    {
        public enum AllocMethod
        {
            HGlobal,
            CoTaskMem
        }

        /// <summary>
        /// Owns a block of unmanaged memory and frees it with the method it was allocated with.
        /// </summary>
        public sealed class UnmanagedPointer : IDisposable
        {
            private IntPtr pointer;
            private readonly AllocMethod allocMethod;

            public UnmanagedPointer(IntPtr pointer, AllocMethod allocMethod)
            {
                this.pointer = pointer;
                this.allocMethod = allocMethod;
            }

            public static explicit operator IntPtr(UnmanagedPointer unmanagedPointer)
            {
                return unmanagedPointer.pointer;
            }

            public void Dispose()
            {
                if (pointer == IntPtr.Zero)
                {
                    return;
                }

                if (allocMethod == AllocMethod.HGlobal)
                {
                    Marshal.FreeHGlobal(pointer);
                }
                else
                {
                    Marshal.FreeCoTaskMem(pointer);
                }

                pointer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// WINTRUST_FILE_INFO: the path of the file to check.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public sealed class WINTRUST_FILE_INFO : IDisposable
        {
            public uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            public IntPtr pcwszFilePath;
            public IntPtr hFile = IntPtr.Zero;
            public IntPtr pgKnownSubject = IntPtr.Zero;

            public WINTRUST_FILE_INFO(string filePath, Guid subject)
            {
                pcwszFilePath = Marshal.StringToCoTaskMemUni(filePath);
                if (subject != Guid.Empty)
                {
                    pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                    Marshal.StructureToPtr(subject, pgKnownSubject, true);
                }
            }

            public void Dispose()
            {
                if (pcwszFilePath != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pcwszFilePath);
                    pcwszFilePath = IntPtr.Zero;
                }

                if (pgKnownSubject != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pgKnownSubject);
                    pgKnownSubject = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// WINTRUST_DATA for a file check without UI and without revocation checks.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINTRUST_DATA
        {
            private const uint WTD_UI_NONE = 2;
            private const uint WTD_REVOKE_NONE = 0;
            private const uint WTD_CHOICE_FILE = 1;
            private const uint WTD_STATEACTION_IGNORE = 0;

            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;

            public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
                pPolicyCallbackData = IntPtr.Zero;
                pSIPClientData = IntPtr.Zero;
                dwUIChoice = WTD_UI_NONE;
                fdwRevocationChecks = WTD_REVOKE_NONE;
                dwUnionChoice = WTD_CHOICE_FILE;
                pFile = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
                Marshal.StructureToPtr(fileInfo, pFile, false);
                dwStateAction = WTD_STATEACTION_IGNORE;
                hWVTStateData = IntPtr.Zero;
                pwszURLReference = IntPtr.Zero;
                dwProvFlags = 0;
                dwUIContext = 0;
            }
        }
    }

    /// <summary>
    /// The operating system's signature trust check.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// TRUST_E_PROVIDER_UNKNOWN: no trust provider could check the file.
        /// </summary>
        private const uint TrustProviderUnknown = 0x800B0001;

        [DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern uint NativeWinVerifyTrust(IntPtr hwnd, IntPtr pgActionID, IntPtr pWVTData);

        /// <summary>
        /// Returns 0 only when the signature chains to a trusted root. Where the system has no
        /// trust provider (no wintrust library), the file is reported as not trusted.
        /// </summary>
        public static uint WinVerifyTrust(IntPtr hwnd, IntPtr pgActionID, IntPtr pWVTData)
        {
            try
            {
                return NativeWinVerifyTrust(hwnd, pgActionID, pWVTData);
            }
            catch (DllNotFoundException)
            {
                return TrustProviderUnknown;
            }
            catch (EntryPointNotFoundException)
            {
                return TrustProviderUnknown;
            }
        }
    }
}
