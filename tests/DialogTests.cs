using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace jalriRen.Tests
{
    [CollectionDefinition("Dialogs", DisableParallelization = true)]
    public class DialogsCollection
    {
    }

    /// <summary>
    /// Starts the program on the tests' X display and answers its dialogs with xdotool. The window
    /// titles get a tag through a translation file, so only this run's windows are found.
    /// </summary>
    [Collection("Dialogs")]
    public class DialogTests
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "jalriRen.exe");
        private readonly string _tag = Guid.NewGuid().ToString("N");

        [Fact]
        public void StopDialogCommitsRollsBackOrGoesOn()
        {
            // Save keeps the folder and the pipe being read, Discard keeps nothing, Cancel scans on.
            foreach (var answer in new[] { Tuple.Create("space", 2L), Tuple.Create("Tab space", 0L), Tuple.Create("Escape", 3L) })
            {
                using (var catalog = new TestCatalog())
                {
                    var scan = Path.Combine(catalog.Folder, "scan");
                    Directory.CreateDirectory(scan);
                    // The text plugin opening a named pipe holds the scanner until the pipe is
                    // written; whichever of the two it reads first, the other comes after it.
                    var pipes = new[] { Path.Combine(scan, "hold1.txt"), Path.Combine(scan, "hold2.txt") };
                    foreach (var pipe in pipes)
                        Run("mkfifo", "\"" + pipe + "\"").WaitForExit();
                    var program = Start(catalog, scan);
                    var writers = new List<Process>();
                    try
                    {
                        WaitForWindow(scan + "/hold");
                        Key(WaitForWindow("^Scanning the disk... " + _tag + "$"), "alt+s");
                        Key(WaitForWindow("^Operation in progress... " + _tag + "$"), answer.Item1);
                        foreach (var pipe in pipes)
                            writers.Add(Run("sh", "-c \": > '" + pipe + "'\""));
                        Assert.True(program.WaitForExit(60000), "the program did not end");
                    }
                    finally
                    {
                        Kill(program);
                        writers.ForEach(Kill);
                    }
                    Assert.Equal(answer.Item2, catalog.Scalar("select count(*) from w3_fileInfo"));
                }
            }
        }

        [Fact]
        public void LockDialogTakesTheLockOverOrLeavesIt()
        {
            var key = (string)typeof(Settings).GetField("kUserRoot", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Registry.SetValue(key, "Scanning.LockFile.Enable", 1);
            // Mono writes its registry out later unless flushed; the program reads the same files.
            var settingsKey = Registry.CurrentUser.OpenSubKey(key.Substring(key.IndexOf('\\') + 1), true);
            settingsKey.Flush();
            try
            {
                foreach (var takeOver in new[] { false, true })
                {
                    using (var catalog = new TestCatalog())
                    {
                        catalog.OpenParams().Database.CloseDatabase();
                        catalog.MakeFile("scan/one.txt");
                        var lockFile = catalog.CatalogFile + ".scanlock";
                        var lockText = "{\"reason\":\"jalriRen\",\"date\":\"2024-05-01 10:20:30\",\"computer\":\"other\",\"user\":\"someone\",\"guid\":\"" + Guid.NewGuid() + "\"}";
                        File.WriteAllText(lockFile, lockText);
                        var program = Start(catalog, Path.Combine(catalog.Folder, "scan"));
                        try
                        {
                            Key(WaitForWindow("^The catalog file is locked " + _tag + "$"), takeOver ? "space" : "Escape");
                            Assert.True(program.WaitForExit(60000), "the program did not end");
                        }
                        finally
                        {
                            Kill(program);
                        }
                        Assert.Equal(takeOver ? 1L : 0L, catalog.Scalar("select count(*) from w3_items where name = 'one.txt'"));
                        Assert.Equal(takeOver ? null : lockText, File.Exists(lockFile) ? File.ReadAllText(lockFile) : null);
                    }
                }
            }
            finally
            {
                settingsKey.DeleteValue("Scanning.LockFile.Enable", false);
                settingsKey.Flush();
                settingsKey.Close();
            }
        }

        private Process Start(TestCatalog catalog, string pathToScan)
        {
            var translation = Path.Combine(catalog.Folder, "translation.json");
            File.WriteAllText(translation, "{\"Scanning the disk...\":\"Scanning the disk... " + _tag +
                                           "\",\"Operation in progress...\":\"Operation in progress... " + _tag +
                                           "\",\"The catalog file is locked\":\"The catalog file is locked " + _tag + "\"}");
            var settings = Path.Combine(catalog.Folder, "settings.json");
            File.WriteAllText(settings, "{\"Command\":\"scan\",\"ParentDecent\":\"1\",\"PathToScan\":\"" + pathToScan +
                                        "\",\"Translation\":\"" + translation + "\"}");
            var info = new ProcessStartInfo("mono", "\"" + Exe + "\" \"" + catalog.CatalogFile + "\" \"" + settings + "\"") { UseShellExecute = false };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private static Process Run(string file, string arguments)
        {
            return Process.Start(new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
        }

        /// <summary>The id of the first window whose title matches, polled for up to 30 s.</summary>
        private static string WaitForWindow(string titlePattern)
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

        private static void Key(string window, string keys)
        {
            var xdotool = Run("xdotool", "key --window " + window + " " + keys);
            xdotool.StandardError.ReadToEnd();
            xdotool.WaitForExit();
        }

        private static void Kill(Process process)
        {
            if (!process.HasExited)
                process.Kill();
        }
    }
}
