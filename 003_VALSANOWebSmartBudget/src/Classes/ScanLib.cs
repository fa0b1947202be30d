using System;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Класс импорта методов из SBWebScan.DLL через Windows API
    /// </summary>
    internal static class ScanLib
    {
        /// <summary>
        /// Together with GetProcAddress, loads a library at runtime and finds exports by name.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "LoadLibrary")]
        internal static extern IntPtr LoadLibrary(String lpLibFileName);
        /// <summary>
        /// Ansi charset is used because GetProcAddress takes only ANSI names.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetProcAddress", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, String lpProcName);
    }
}
