using System;
using System.Security.Principal;

namespace Gardavo.VistaTools
{
    /// <summary>
    /// Operating system checks for the UAC re-run, the /POOL64 switch and the pool picked by default.
    /// </summary>
    public static class VistaTools
    {
        public enum Platform
        {
            X86,
            X64
        }

        // true on Windows NT 6.0 (Vista) and later
        public static bool IsReallyVista()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }

        // true when the process runs with administrator rights
        public static bool IsElevated()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        // X64 on any 64-bit operating system
        public static Platform GetProcessorPlatform()
        {
            return Environment.Is64BitOperatingSystem ? Platform.X64 : Platform.X86;
        }
    }
}
