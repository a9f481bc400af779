/*
 * Drives the built program through its modal dialogs. Start writes a translation file that adds
 * this instance's tag to three window titles, and a settings file that makes the program scan a
 * folder into the test catalogue. Each test then waits for a titled window, sends keys, and checks
 * the catalogue rows and the lock file once the program has ended. Processes are killed in finally
 * blocks so that a stuck dialog or a blocked pipe writer does not outlive the test.
 */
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
    /// <summary>
    /// Starts the program on the tests' X display and answers its dialogs with xdotool. The window
    /// titles get a tag through a translation file, so only this run's windows are found.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// A fresh tag for each test instance keeps windows left by another run from matching the
        /// title patterns.
        /// </summary>
        private readonly string _tag = Guid.NewGuid().ToString("N");

        [Fact]
        public void StopDialogCommitsRollsBackOrGoesOn()
        {
            // Save keeps the folder and the pipe being read, Discard keeps nothing, Cancel scans on.
            foreach (var answer in new[] { Tuple.Create("space", 2L), Tuple.Create("Tab space", 0L), Tuple.Create("Escape", 3L) })
            {
                // Each case pairs the keys that answer the stop dialog with the count of
                // w3_fileInfo rows expected once the program ends.
                using (var catalog = new TestCatalog())
                {
                    var scan = Path.Combine(catalog.Folder, "scan");
                    Directory.CreateDirectory(scan);
                    // The text plugin opening a named pipe holds the scanner until the pipe is
                    // written; whichever of the two it reads first, the other comes after it.
                    var pipes = new[] { Path.Combine(scan, "hold1.txt"), Path.Combine(scan, "hold2.txt") };
                    // mkfifo turns both files into named pipes, so reading either one blocks until
                    // something opens it for writing.
                    foreach (var pipe in pipes)
                        TestProgram.Run("mkfifo", "\"" + pipe + "\"").WaitForExit();
                    var program = Start(catalog, scan);
                    var writers = new List<Process>();
                    try
                    {
                        // Waiting for a window whose title matches a pipe's path shows the scanner
                        // is held there before any keys are sent.
                        TestProgram.WaitForWindow(scan + "/hold");
                        // Alt+S goes to the tagged scanning window, and then this case's answer
                        // goes to the tagged Operation in progress window.
                        TestProgram.Key(TestProgram.WaitForWindow("^Scanning the disk... " + _tag + "$"), "alt+s");
                        TestProgram.Key(TestProgram.WaitForWindow("^Operation in progress... " + _tag + "$"), answer.Item1);
                        // The pipes are written only after the answer has been sent. ': >' opens
                        // each pipe for writing and closes it, which releases a waiting reader
                        // with end of file.
                        foreach (var pipe in pipes)
                            writers.Add(TestProgram.Run("sh", "-c \": > '" + pipe + "'\""));
                        Assert.True(program.WaitForExit(60000), "the program did not end");
                    }
                    finally
                    {
                        // Opening a named pipe for writing blocks until a reader opens it, so a
                        // writer to a pipe the program never reads lasts until it is killed here.
                        TestProgram.Kill(program);
                        writers.ForEach(TestProgram.Kill);
                    }
                    Assert.Equal(answer.Item2, catalog.Scalar("select count(*) from w3_fileInfo"));
                }
            }
        }

        [Fact]
        public void LockDialogTakesTheLockOverOrLeavesIt()
        {
            // The private kUserRoot holds the settings key's full name, which Registry.SetValue
            // takes as it is. The part after the first backslash names the same key under
            // CurrentUser.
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
                        // Opening and closing the parameters creates the catalogue file before the
                        // lock file is placed beside it.
                        catalog.OpenParams().Database.CloseDatabase();
                        catalog.MakeFile("scan/one.txt");
                        var lockFile = catalog.CatalogFile + ".scanlock";
                        // A lock recorded for another computer and user makes the program ask
                        // whether to take it over.
                        var lockText = "{\"reason\":\"jalriRen\",\"date\":\"2024-05-01 10:20:30\",\"computer\":\"other\",\"user\":\"someone\",\"guid\":\"" + Guid.NewGuid() + "\"}";
                        File.WriteAllText(lockFile, lockText);
                        var program = Start(catalog, Path.Combine(catalog.Folder, "scan"));
                        try
                        {
                            // Space takes the lock over, so one.txt is scanned in and the lock
                            // file is gone afterwards. Escape leaves one.txt out and the lock file
                            // exactly as written.
                            TestProgram.Key(TestProgram.WaitForWindow("^The catalog file is locked " + _tag + "$"), takeOver ? "space" : "Escape");
                            Assert.True(program.WaitForExit(60000), "the program did not end");
                        }
                        finally
                        {
                            TestProgram.Kill(program);
                        }
                        Assert.Equal(takeOver ? 1L : 0L, catalog.Scalar("select count(*) from w3_items where name = 'one.txt'"));
                        Assert.Equal(takeOver ? null : lockText, File.Exists(lockFile) ? File.ReadAllText(lockFile) : null);
                    }
                }
            }
            finally
            {
                // DeleteValue with false does not throw when the value is already gone. Flushing
                // again writes the cleared setting out for later runs.
                settingsKey.DeleteValue("Scanning.LockFile.Enable", false);
                settingsKey.Flush();
                settingsKey.Close();
            }
        }

        private Process Start(TestCatalog catalog, string pathToScan)
        {
            // Only the three titles the tests wait for are translated, and each gets the tag
            // appended.
            var translation = Path.Combine(catalog.Folder, "translation.json");
            File.WriteAllText(translation, "{\"Scanning the disk...\":\"Scanning the disk... " + _tag +
                                           "\",\"Operation in progress...\":\"Operation in progress... " + _tag +
                                           "\",\"The catalog file is locked\":\"The catalog file is locked " + _tag + "\"}");
            var settings = Path.Combine(catalog.Folder, "settings.json");
            // The scan command with PathToScan makes the program scan that folder into the
            // catalogue, with its window titles taken from the translation file above.
            File.WriteAllText(settings, "{\"Command\":\"scan\",\"ParentDecent\":\"1\",\"PathToScan\":\"" + pathToScan +
                                        "\",\"Translation\":\"" + translation + "\"}");
            return TestProgram.Start(null, catalog.CatalogFile, settings);
        }
    }
}
