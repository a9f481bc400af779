using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Threading;
using jalriRen.pellaNix;
using Xunit;

// Settings are static and the registry is shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace jalriRen.Tests
{
    /// <summary>
    /// A temp folder with an empty catalogue file, and the reads the tests make of it.
    /// </summary>
    internal sealed class TestCatalog : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "jalriRen-test-" + Guid.NewGuid().ToString("N"));
        public readonly string CatalogFile;

        public TestCatalog()
        {
            Directory.CreateDirectory(Folder);
            CatalogFile = Path.Combine(Folder, "catalog.w3cat");
            File.WriteAllBytes(CatalogFile, new byte[0]);
        }

        public string MakeFile(string relativePath, string text = "some text")
        {
            var path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>A catalogue with its tables, opened as MainWnd opens it.</summary>
        public ScanParams OpenParams()
        {
            var scanParams = new ScanParams { CatalogFile = CatalogFile };
            if (new FileInfo(CatalogFile).Length == 0)
            {
                scanParams.Database.CreateDatabase(CatalogFile);
            }
            scanParams.Database.OpenDatabase(CatalogFile);
            return scanParams;
        }

        /// <summary>Runs a scan or sync through DiskScanner and waits for its end.</summary>
        public bool Run(ScanParams scanParams)
        {
            var finished = new ManualResetEvent(false);
            var success = false;
            var scanner = new DiskScanner(scanParams);
            scanner.ThreadFinished += ok => { success = ok; finished.Set(); };
            scanner.Start();
            if (!finished.WaitOne(TimeSpan.FromMinutes(2)))
            {
                throw new TimeoutException("the scanner did not finish");
            }
            scanParams.Database.CloseDatabase();
            return success;
        }

        public List<object[]> Query(string sql, params object[] args)
        {
            var rows = new List<object[]>();
            using (var db = new SQLiteConnection(string.Format("Data Source={0};Version=3;", CatalogFile)))
            {
                db.Open();
                using (var command = new SQLiteCommand(sql, db))
                {
                    for (var i = 0; i < args.Length; i++)
                    {
                        command.Parameters.Add(new SQLiteParameter("@p" + i, args[i]));
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                    }
                }
            }
            return rows;
        }

        public object Scalar(string sql, params object[] args)
        {
            var rows = Query(sql, args);
            return rows.Count == 0 ? null : rows[0][0];
        }

        /// <summary>Turns every file plugin off, so a test runs only those it turns on.</summary>
        public static void PluginsOff()
        {
            Settings.ScanPicsEnable = Settings.ScanExifEnable = Settings.ScanArchivesEnable = Settings.ScanMediaInfoEnable =
                Settings.ScanId3Enable = Settings.ScanRawEnable = Settings.ScanTextEnable = Settings.ScanHtmlEnable =
                    Settings.ScanEbookEnable = Settings.ScanGeneralThumbnails = false;
        }

        /// <summary>
        /// Adds an item for the file below the collection and runs the enabled plugins on it.
        /// </summary>
        public static bool RunPlugins(ScanParams scanParams, string path, out ulong id, string comment = null)
        {
            var item = new PropertyList();
            item.AddCommonInfo();
            item.AddFileInfo();
            item.CommonName = item.FileName = Path.GetFileName(path);
            if (comment != null)
            {
                item.SetValue(PropertyID.sComment, comment);
            }
            id = scanParams.Database.AddItem(item, 1, 1);
            return RunPlugins(scanParams, path, item, id);
        }

        /// <summary>
        /// Runs the enabled plugins on an item as the scanner does: it is saved when one handled it.
        /// </summary>
        public static bool RunPlugins(ScanParams scanParams, string path, PropertyList item, ulong id)
        {
            var result = new ScanPluginBunch().ProcessFile(path, item, id, 1, scanParams);
            if (result)
            {
                scanParams.Database.UpdateItem(id, item);
            }
            return result;
        }

        public void Dispose()
        {
            // The options a test set go back to what the registry holds.
            foreach (var name in new[] { "LoadSettings", "OnAfterLoadSettings" })
            {
                typeof(Settings).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            SQLiteConnection.ClearAllPools();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
