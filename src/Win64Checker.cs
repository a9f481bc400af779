/*
 * Tells whether the operating system is 64-bit, whatever this process's bitness.
 */
using System;

namespace jalriRen
{
    internal static class Win64Checker
    {
        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
