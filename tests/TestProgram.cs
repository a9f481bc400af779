using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace jalriRen.Tests
{
    /// <summary>
    /// The program started as a user starts it, on the tests' X display, and its windows answered
    /// with xdotool: keys go to the window itself, which reaches Mono without a window manager.
    /// </summary>
    internal static class TestProgram
    {
        /// <summary>mono jalriRen.exe with MONO_IOMAP=all and the environment given.</summary>
        public static Process Start(IDictionary<string, string> environment, params string[] args)
        {
            var exe = Path.Combine(ScanPluginBase.GetCurrentProcessFolder(), "jalriRen.exe");
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\""))) { UseShellExecute = false };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            foreach (var pair in environment ?? new Dictionary<string, string>())
            {
                info.EnvironmentVariables[pair.Key] = pair.Value;
            }
            return Process.Start(info);
        }

        public static Process Run(string file, string arguments)
        {
            return Process.Start(new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
        }

        /// <summary>The id of the first window whose title matches, polled for up to 30 s.</summary>
        public static string WaitForWindow(string titlePattern)
        {
            for (var i = 0; i < 150; i++)
            {
                var search = Run("xdotool", "search --name \"" + titlePattern + "\"");
                var found = search.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                search.WaitForExit();
                if (found.Length > 0)
                    return found[0];
                Thread.Sleep(200);
            }
            throw new TimeoutException("no window " + titlePattern);
        }

        public static void Key(string window, string keys)
        {
            var xdotool = Run("xdotool", "key --window " + window + " " + keys);
            xdotool.StandardError.ReadToEnd();
            xdotool.WaitForExit();
        }

        public static void Kill(Process process)
        {
            if (!process.HasExited)
                process.Kill();
        }
    }
}
