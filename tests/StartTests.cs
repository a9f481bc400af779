/*
 * Runs the program as a separate mono process with XDG_CONFIG_HOME pointed at a config folder in
 * this test's temp catalogue, after writing debug-log options into the same registry key that
 * Settings uses; Dispose removes those values and the catalogue. Two tests either press Return on
 * the program's Error window through TestProgram or wait for it to end, then read or count the log
 * files it leaves there. The third test calls MainWnd's private loading and timer methods
 * in-process by reflection and checks the window's text, colour and position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace jalriRen.Tests
{
    /// <summary>
    /// The program as a user starts it: its arguments, its log, its window's settings.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Reads Settings' private static field kUserRoot, so the tests write to the key the
        /// program itself reads.
        /// </summary>
        private static readonly string Key = (string)typeof(Settings).GetField("kUserRoot", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        /// <summary>
        /// Drops the hive part up to the first backslash, because CreateSubKey is called on
        /// Registry.CurrentUser: "HKEY_CURRENT_USER\Software\X" becomes "Software\X"; with no
        /// backslash IndexOf gives -1 and the whole string is kept.
        /// </summary>
        private static readonly string SubKey = Key.Substring(Key.IndexOf('\\') + 1);
        private readonly TestCatalog _catalog = new TestCatalog();
        private readonly string _appData;

        public StartTests()
        {
            _appData = Path.Combine(_catalog.Folder, "config");
            Directory.CreateDirectory(_appData);
            using (var key = Registry.CurrentUser.CreateSubKey(SubKey))
            {
                key.SetValue("Scanning.DebugLog.Enable", 1);
                key.SetValue("Scanning.DebugLog.DeleteOnSuccess", 1);
                // Only errors are logged, which BadInputIsToldAndLoggedAndTheProgramEnds relies on
                // when it finds no [DebugMessage] entry.
                key.SetValue("Scanning.DebugLog.Level", (int)Logger.Levels.Error);
                // the program started next reads them from the file Mono keeps
                key.Flush();
            }
        }

        public void Dispose()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(SubKey, true))
            {
                foreach (var name in new[] { "Scanning.DebugLog.Enable", "Scanning.DebugLog.DeleteOnSuccess", "Scanning.DebugLog.Level" })
                {
                    // OpenSubKey gives null when the key is missing, and passing false keeps
                    // DeleteValue from throwing for an absent value.
                    key?.DeleteValue(name, false);
                }
                key?.Flush();
            }
            _catalog.Dispose();
        }

        /// <summary>Starts the program with its log in this test's application data folder.</summary>
        private Process Start(params string[] args)
        {
            return TestProgram.Start(new Dictionary<string, string> { { "XDG_CONFIG_HOME", _appData } }, args);
        }

        private string WaitForLog(string text)
        {
            // 300 tries 100 ms apart wait about 30 seconds.
            for (var i = 0; i < 300; i++)
            {
                // Returns the text of the first log that contains the message, not its path.
                var log = Directory.GetFiles(_appData, "*.log").Select(File.ReadAllText).FirstOrDefault(t => t.Contains(text));
                if (log != null)
                {
                    return log;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("no log with " + text);
        }

        [Fact]
        public void BadInputIsToldAndLoggedAndTheProgramEnds()
        {
            var settings = _catalog.MakeFile("settings.json", "{\"Command\":\"scan\"}");
            var cases = new[]
            {
                new[] { "Wrong number of arguments", _catalog.CatalogFile },
                new[] { "does not exist", Path.Combine(_catalog.Folder, "none.w3cat"), settings },
                new[] { "scan parameters are missing", _catalog.CatalogFile, Path.Combine(_catalog.Folder, "none.json") },
            };
            foreach (var oneCase in cases)
            {
                // The first element is the expected log message, so Skip(1) leaves only the
                // arguments; the first case passes a single one.
                var process = Start(oneCase.Skip(1).ToArray());
                try
                {
                    TestProgram.Key(TestProgram.WaitForWindow("^Error$"), "Return");
                    Assert.True(process.WaitForExit(20000), "the program did not end");
                }
                finally
                {
                    // Kills the process only if it is still running, so an assertion failure
                    // doesn't leave it behind.
                    TestProgram.Kill(process);
                }
                Assert.DoesNotContain("[DebugMessage]", WaitForLog(oneCase[0]));
                // Deleting the logs stops the next case from matching the log this case wrote.
                foreach (var log in Directory.GetFiles(_appData, "*.log"))
                {
                    File.Delete(log);
                }
            }
        }

        [Fact]
        public void TheLogOfARunThatEndedWellIsDeleted()
        {
            // Backslashes are doubled so the path stays a valid JSON string.
            var settings = _catalog.MakeFile("settings.json", "{\"Command\":\"scan\",\"PathToScan\":\"" + _catalog.Folder.Replace("\\", "\\\\") + "\"}");
            using (var key = Registry.CurrentUser.CreateSubKey(SubKey))
            {
                // every message of the run goes to the log
                key.SetValue("Scanning.DebugLog.Level", (int)Logger.Levels.DebugMessage);
                key.Flush();
            }
            using (var watcher = new FileSystemWatcher(_appData, "*.log"))
            {
                var written = false;
                // The log is deleted after a good run, so only this event shows it was ever
                // created.
                watcher.Created += (sender, e) => written = true;
                watcher.EnableRaisingEvents = true;
                using (var process = Start(_catalog.CatalogFile, settings))
                {
                    Assert.True(process.WaitForExit(60000));
                }
                // Gives the watcher time to raise Created before it is checked.
                Thread.Sleep(500);
                Assert.True(written, "no log was written");
            }
            // One row in w3_volumes shows the scan itself succeeded.
            Assert.Equal(1L, _catalog.Scalar("select count(*) from w3_volumes"));
            Assert.Empty(Directory.GetFiles(_appData, "*.log"));
        }

        [Fact]
        public void TheWindowTakesItsThemeTranslationAndPlaceFromTheSettings()
        {
            var translation = _catalog.MakeFile("de.json", "{\"Scanning the disk...\":\"Disk wird gelesen...\",\"Items processed: %1 of %2\":\"Erledigt: %1 von %2\"}");
            var settings = _catalog.MakeFile("settings.json", "{\"Command\":\"scan\",\"Theme\":\"Black\",\"Translation\":\"" + translation.Replace("\\", "\\\\") +
                "\",\"OwnerHwnd\":\"4242\",\"OwnerRect\":\"100 200 800 600\"}");
            using (var wnd = new MainWnd())
            {
                typeof(MainWnd).GetMethod("LoadScanParams", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(wnd, new object[] { new[] { "jalriRen.exe", _catalog.CatalogFile, settings } });
                // One timer tick fills the progress label, before any item is done, as "0 of 1".
                typeof(MainWnd).GetMethod("UpdateUiTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wnd, new object[] { null, EventArgs.Empty });

                Assert.Equal("Disk wird gelesen...", wnd.Text);
                var progress = (Label)typeof(MainWnd).GetField("tbProgressText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wnd);
                Assert.Equal("Erledigt: 0 von 1", progress.Text);
                Assert.Equal(Color.FromArgb(131, 131, 131), wnd.BackColor);
                // The window is centred on OwnerRect read as top, left, width, height: a 400 by
                // 200 window lands at (200 + 200, 100 + 200) = (400, 300).
                Assert.Equal(new Point(200 + (800 - wnd.Width) / 2, 100 + (600 - wnd.Height) / 2), wnd.Location);
            }
        }
    }
}
