/*
 * Runs archive listing end to end against a fresh catalogue. Each test builds an archive or a
 * hand-written result file, adds it as a file item, runs the plugins (or the private
 * ProcessOutput) on it, closes the database, then checks the rows with SQL. Children reads an
 * item's strict-tree children and checks that the decent tree agrees, and Id finds items by name,
 * so every entry name used in a test must be unique in the catalogue. Zips are made with
 * DotNetZip, 7z archives with the 7z command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Ionic.Zip;
using jalriRen.pellaNix;
using Xunit;

namespace jalriRen.Tests
{
    /// <summary>
    /// ScanPluginArchive through ScanPluginBunch: zips through DotNetZip, other formats through
    /// the arcwcget helper beside the exe.
    /// </summary>
    public class ArchiveTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own catalogue, which
        /// Dispose releases.
        /// </summary>
        private readonly TestCatalog _catalog = new TestCatalog();

        public ArchiveTests()
        {
            TestCatalog.PluginsOff();
            // Archive scanning is switched back on after PluginsOff, with the plugin's default
            // extension list.
            Settings.ScanArchivesEnable = true;
            Settings.ScanArchiveExtensions = ScanPluginArchive.DefaultExtensions;
        }

        public void Dispose()
        {
            _catalog.Dispose();
        }

        [Fact]
        public void ZipIsListedAndASyncUpdatesItsEntries()
        {
            var path = Path.Combine(_catalog.Folder, "t.zip");
            MakeZip(path, "hello!", "file note");
            var scanParams = _catalog.OpenParams();
            var id = AddArchive(scanParams, path);
            Assert.True(TestCatalog.RunPlugins(scanParams, path, scanParams.Database.LoadItem(id), id));
            scanParams.Database.CloseDatabase();
            // Item type 100 marks an archive that has been listed. The unreadable-archive test
            // shows it stays 1 otherwise.
            Assert.Equal(100L, _catalog.Scalar("select itype from w3_items where id = @p0", id));
            // MakeZip gives x.txt 6 bytes ("hello!") and y.txt 10, so folder a totals 16 and b
            // totals 6. Folders are type 200 with an empty comment, and files are type 1.
            var top = Children(id);
            Assert.Equal(new[] { "a", "top.txt" }, top.Keys);
            Assert.Equal(new object[] { 200L, 16L, "" }, top["a"]);
            var a = Children(Id("a"));
            Assert.Equal(new object[] { 200L, 6L, "" }, a["b"]);
            Assert.Equal(new object[] { 1L, 6L, "file note" }, Children(Id("b"))["x.txt"]);
            // The row count taken here is compared after the sync, to show that entries are
            // updated in place rather than added again.
            var count = _catalog.Scalar("select count(*) from w3_items");

            // a comment typed in the catalogue on an entry without one in the archive
            _catalog.Query("update w3_items set comments = 'mine' where id = @p0", Id("y.txt"));
            // The second zip changes only x.txt, to 12 bytes with a new comment, so b becomes 12
            // and a becomes 12 + 10 = 22.
            MakeZip(path, "hello world!", "new note");
            scanParams = _catalog.OpenParams();
            scanParams.IsSync = true;
            // With KeepCommentsOnSync the catalogue's own comment on y.txt survives, while x.txt
            // takes its new comment from the archive.
            scanParams.KeepCommentsOnSync = true;
            Assert.True(TestCatalog.RunPlugins(scanParams, path, scanParams.Database.LoadItem(id), id));
            scanParams.Database.CloseDatabase();
            Assert.Empty(scanParams.SyncItemsAdded);
            Assert.Equal(count, _catalog.Scalar("select count(*) from w3_items"));
            Assert.Equal(22L, Children(id)["a"][1]);
            Assert.Equal(new object[] { 200L, 12L, "" }, Children(Id("a"))["b"]);
            Assert.Equal(new object[] { 1L, 12L, "new note" }, Children(Id("b"))["x.txt"]);
            Assert.Equal("mine", Children(Id("a"))["y.txt"][2]);
        }

        [Fact]
        public void SevenZipIsListedThroughTheHelper()
        {
            var source = Path.Combine(_catalog.Folder, "src");
            // The modified time is set before archiving so the entry's date can be checked later.
            // The helper gives UTC dates in local time, so the text matches the local time set
            // here.
            File.SetLastWriteTime(_catalog.MakeFile("src/a/b/x.txt", "hello!"), new DateTime(2021, 3, 4, 5, 6, 7));
            _catalog.MakeFile("src/c/y.txt", "0123456789");
            var path = Path.Combine(_catalog.Folder, "t.7z");
            // 7z, found on the PATH, adds folders a and c from src, so the archive holds a, a/b,
            // a/b/x.txt, c and c/y.txt. The -bd switch turns off its progress indicator.
            var sevenZip = Process.Start(new ProcessStartInfo("7z", "a -bd \"" + path + "\" a c")
                { WorkingDirectory = source, UseShellExecute = false, RedirectStandardOutput = true });
            // The redirected output is drained before WaitForExit so that a full pipe cannot stall
            // 7z.
            sevenZip.StandardOutput.ReadToEnd();
            sevenZip.WaitForExit();
            var scanParams = _catalog.OpenParams();
            var id = AddArchive(scanParams, path);
            Assert.True(TestCatalog.RunPlugins(scanParams, path, scanParams.Database.LoadItem(id), id));
            scanParams.Database.CloseDatabase();
            Assert.Equal(100L, _catalog.Scalar("select itype from w3_items where id = @p0", id));
            var top = Children(id);
            Assert.Equal(new[] { "a", "c" }, top.Keys);
            Assert.Equal(6L, top["a"][1]);
            Assert.Equal(10L, top["c"][1]);
            Assert.Equal(new object[] { 200L, 6L, "" }, Children(Id("a"))["b"]);
            Assert.Equal("2021-03-04 05:06:07", _catalog.Scalar("select date_change from w3_fileInfo where id_item = @p0", Id("x.txt")));
            // The five decent rows above the archive's id are its five entries, with each folder
            // counted once.
            Assert.Equal(5L, _catalog.Scalar("select count(*) from w3_decent where id_item > @p0", id));
            // The listing must leave no arcwcget result file in the temp folder.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "arcwcget-*.dat"));
        }

        [Fact]
        public void AnUnreadableArchiveIsNotListed()
        {
            // DotNetZip fails on it, then the helper answers with its E line
            var path = _catalog.MakeFile("bad.zip", "not an archive");
            var scanParams = _catalog.OpenParams();
            var id = AddArchive(scanParams, path);
            Assert.False(TestCatalog.RunPlugins(scanParams, path, scanParams.Database.LoadItem(id), id));
            scanParams.Database.CloseDatabase();
            // When no reader can list the file, the item keeps type 1 and gets no children.
            Assert.Equal(1L, _catalog.Scalar("select itype from w3_items where id = @p0", id));
            Assert.Empty(Children(id));
        }

        [Fact]
        public void AResultFileListsEachFolderOnceAndKeepsItsWholeRecordsWhenCutShort()
        {
            var path = Path.Combine(_catalog.Folder, "result.dat");
            using (var file = new BinaryWriter(File.Create(path)))
            {
                // The 4-byte header, which ProcessOutput skips unread.
                file.Write(0);
                // The first record holds field 9000 = 1 and then the archive's own comment.
                WriteRecord(file, 9000, "1", 2, "archive note");
                // The entries mix '/' and '\' separators, and both must file whole.txt and e under
                // the same folder d.
                WriteRecord(file, 3011, "d/whole.txt", 3002, "5");
                // a folder listed after its files
                WriteRecord(file, 3011, "d\\e\\x.txt", 3002, "2");
                WriteRecord(file, 3011, "d\\e", 9011, "1");
                // A record cut short: it declares 9 characters but only 4 follow, with no closing
                // 0. It must be dropped while the whole records before it are kept.
                file.Write(3011);
                file.Write(9);
                file.Write(Encoding.Unicode.GetBytes("d/cu"));
            }
            var scanParams = _catalog.OpenParams();
            var item = NewItem("r.7z");
            var id = scanParams.Database.AddItem(item, 1, 1);
            // ProcessOutput is private, so it is called by reflection with the result path, the
            // item, its id, 1ul and the scan parameters.
            var processOutput = typeof(ScanPluginArchive).GetMethod("ProcessOutput", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool) processOutput.Invoke(new ScanPluginArchive(), new object[] { path, item, id, 1ul, scanParams }));
            // The archive comment is checked only after UpdateItem has written the item back to
            // the database.
            scanParams.Database.UpdateItem(item);
            scanParams.Database.CloseDatabase();
            Assert.Equal("archive note", _catalog.Scalar("select comments from w3_items where id = @p0", id));
            // Folder d totals whole.txt's 5 and x.txt's 2 as 7. Folder e appears once, although it
            // comes both as part of a path and as its own folder record.
            Assert.Equal(new object[] { 200L, 7L, "" }, Children(id)["d"]);
            Assert.Equal(new[] { "e", "whole.txt" }, Children(Id("d")).Keys);
            Assert.Equal(new[] { "x.txt" }, Children(Id("e")).Keys);
        }

        private static void MakeZip(string path, string x, string xComment)
        {
            using (var zip = new ZipFile())
            {
                zip.AddEntry("a/b/x.txt", Encoding.ASCII.GetBytes(x)).Comment = xComment;
                zip.AddEntry("a/y.txt", Encoding.ASCII.GetBytes("0123456789"));
                zip.AddEntry("top.txt", Encoding.ASCII.GetBytes("top"));
                zip.Save(path);
            }
        }

        /// <summary>
        /// Writes code/value pairs, each as an int code, a character count and UTF-16LE text, then
        /// the closing 0. The arguments must alternate int and string.
        /// </summary>
        private static void WriteRecord(BinaryWriter file, params object[] fields)
        {
            for (var i = 0; i < fields.Length; i += 2)
            {
                file.Write((int) fields[i]);
                file.Write(((string) fields[i + 1]).Length);
                file.Write(Encoding.Unicode.GetBytes((string) fields[i + 1]));
            }
            file.Write(0);
        }

        private static PropertyList NewItem(string name)
        {
            var item = new PropertyList();
            item.AddCommonInfo();
            item.AddFileInfo();
            item.CommonName = name;
            item.FileName = name;
            item.CatalogType = ListContents.kCatFile;
            return item;
        }

        private static ulong AddArchive(ScanParams scanParams, string path)
        {
            return scanParams.Database.AddItem(NewItem(Path.GetFileName(path)), 1, 1);
        }

        private ulong Id(string name)
        {
            // Scalar returns the id boxed as long, and it must be unboxed as long before it is
            // converted to ulong.
            return (ulong) (long) _catalog.Scalar("select id from w3_items where name = @p0", name);
        }

        /// <summary>The children of an item in the strict tree, by name: type, size and comment,
        /// after checking that the decent tree holds them under the same parent.</summary>
        private SortedDictionary<string, object[]> Children(ulong id)
        {
            // Ordinal ordering makes the Keys comparisons exact, for example "a" before "top.txt".
            var result = new SortedDictionary<string, object[]>(StringComparer.Ordinal);
            foreach (var row in _catalog.Query("select i.name, i.itype, f.size, i.comments, d.id_parent from w3_strict s " +
                                               "join w3_items i on i.id = s.id_item join w3_fileInfo f on f.id_item = i.id " +
                                               "left join w3_decent d on d.id_item = i.id where s.id_parent = @p0", id))
            {
                // The left join gives a null parent to a child missing from the decent tree, which
                // fails this check.
                Assert.Equal((long) id, row[4]);
                result[(string) row[0]] = new[] { row[1], row[2], row[3] };
            }
            return result;
        }
    }
}
