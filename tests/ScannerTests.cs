/*
 * Runs the disk scanner and sync on small folder trees in a test catalogue. It checks the item
 * tree, sizes, hashes and volume rows, the sync status of each change, and what failed or stopped
 * runs leave behind. ScanOf sets the shared static scan options and returns ScanParams for a scan
 * of path; the sync tests reuse it and switch the flags to sync. Name lists a parent's child names
 * in sorted order, so a whole folder level is compared as one string.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace jalriRen.Tests
{
    public class ScannerTests
    {
        private static ScanParams ScanOf(TestCatalog catalog, string path)
        {
            // Hidden files are skipped, files matching *.tmp or Thumbs.db are excluded, every file
            // is hashed whatever its size, and unchanged files are skipped; of the plugins, only
            // text is turned back on.
            Settings.DoNotAddHiddenFiles = true;
            Settings.ScanExcludeFilesByMask = true;
            Settings.ScanExcludeFilesMask = "*.tmp;Thumbs.db";
            Settings.CalculateMD5 = true;
            Settings.Md5ExcludeSmall = false;
            Settings.SkipUnchangedFiles = true;
            TestCatalog.PluginsOff();
            Settings.ScanTextEnable = true;
            var scanParams = catalog.OpenParams();
            scanParams.IsScan = true;
            scanParams.PathToScan = path;
            // Disk number 7 and sublocation "shelf" are checked later against the volume and
            // location rows.
            scanParams.DiskNumber = 7;
            scanParams.SubLocation = "shelf";
            return scanParams;
        }

        private static string Name(TestCatalog catalog, string parentName)
        {
            // Children are found through w3_decent by the parent's name, so that name must be
            // unique in the catalogue for the result to cover one folder.
            return string.Join(",", catalog.Query("select i.name from w3_items i join w3_decent d on d.id_item = i.id join w3_items p on p.id = d.id_parent where p.name = @p0 order by i.name", parentName).Select(r => r[0]));
        }

        [Fact]
        public void ScanAddsTheTreeWithSizesHashesAndTheRoot()
        {
            using (var catalog = new TestCatalog())
            {
                var root = Path.Combine(catalog.Folder, "data");
                catalog.MakeFile("data/a.txt", "hello");
                catalog.MakeFile("data/sub/b.bin", "0123456789");
                var picture = Path.Combine(root, "pic.png");
                using (var bitmap = new Bitmap(4, 4))
                {
                    bitmap.Save(picture, ImageFormat.Png);
                }
                // This file is excluded by the *.tmp mask despite its upper-case extension.
                catalog.MakeFile("data/sub/skip.TMP");
                File.SetAttributes(catalog.MakeFile("data/.hidden"), FileAttributes.Hidden);
                var scanParams = ScanOf(catalog, root);
                // Set after ScanOf, so the picture plugin runs alongside text in this scan.
                Settings.ScanPicsEnable = true;

                Assert.True(catalog.Run(scanParams));

                Assert.Equal(ScanParams.ErrorCodes.SuccessfulCompletion, scanParams.ErrorCode);
                Assert.Equal("a.txt,pic.png,sub", Name(catalog, "data"));
                Assert.Equal("b.bin", Name(catalog, "sub"));
                var rootId = (long)scanParams.IdAddedRoot;
                Assert.Equal(rootId, catalog.Scalar("select id_volume from w3_volumes"));
                Assert.Equal(1L, catalog.Scalar("select id_parent from w3_decent where id_item = @p0", rootId));
                Assert.Equal(0L, catalog.Scalar("select id_parent from w3_strict where id_item = @p0", rootId));
                // The root size sums the files: 5 bytes of a.txt, 10 of b.bin and the PNG.
                // skip.TMP and .hidden are not counted.
                Assert.Equal(15 + new FileInfo(picture).Length, catalog.Scalar("select size from w3_fileInfo where id_item = @p0", rootId));
                Assert.Equal(new object[] { root, 7L.ToString(), "200" }, catalog.Query("select root_path, disk_number, vtype from w3_volumeInfo").Single().Select(v => v.ToString()));
                Assert.Equal("shelf", catalog.Scalar("select sublocation from w3_locationInfo where id_item = @p0", rootId));
                // The MD5 of the five bytes "hello".
                Assert.Equal("5d41402abc4b2a76b9719d911017c592", catalog.Scalar("select md5 from w3_fileInfo where name = 'a.txt'"));
                Assert.Equal("hello", catalog.Scalar("select comments from w3_items where name = 'a.txt'"));
                // each file once: the text file in Files by its plugin, the picture in Pictures, b.bin in Files
                Assert.Equal(new[] { 2, 1, 1 }, new[] { scanParams.Files, scanParams.Pictures, scanParams.Folders });
                // the root and its four items
                Assert.Equal(5, scanParams.FilesTotal);
                // The running count ends equal to the total, so no item was missed or counted
                // twice.
                Assert.Equal(scanParams.FilesTotal, scanParams.FilesCount);
            }
        }

        [Fact]
        public void SyncUpdatesAddsAndDeletesWhatChangedOnDisk()
        {
            using (var catalog = new TestCatalog())
            {
                var root = Path.Combine(catalog.Folder, "data");
                var edited = catalog.MakeFile("data/edited.txt", "old");
                catalog.MakeFile("data/kept.txt", "same");
                catalog.MakeFile("data/gone/inside.txt", "x");
                var scan = ScanOf(catalog, root);
                Assert.True(catalog.Run(scan));
                catalog.Query("update w3_items set comments = 'note' where name = 'kept.txt'");

                File.WriteAllText(edited, "new and longer");
                // The time is set a minute ahead so that SkipUnchangedFiles does not treat the
                // file as unchanged.
                File.SetLastWriteTime(edited, DateTime.Now.AddMinutes(1));
                catalog.MakeFile("data/added.txt", "added");
                Directory.Delete(Path.Combine(root, "gone"), true);
                // Each call builds fresh sync parameters for the first scan's root and returns
                // name=status pairs from the last sync's results.
                Func<string[]> sync = () =>
                {
                    var syncParams = ScanOf(catalog, null);
                    syncParams.IsScan = false;
                    syncParams.IsSync = true;
                    syncParams.IdSyncRoot = scan.IdAddedRoot;
                    syncParams.NewRootPath = root;
                    Assert.True(catalog.Run(syncParams));
                    return catalog.Query("select i.name, r.status from w3_lastSyncResults r join w3_items i on i.id = r.id_item order by i.name")
                        .Select(r => r[0] + "=" + r[1]).ToArray();
                };

                // Status 1 marks the added file, 2 the changed one and 3 the deleted ones. The
                // deleted folder and the file inside it are listed separately.
                Assert.Equal(new[] { "added.txt=1", "edited.txt=2", "gone=3", "inside.txt=3" }, sync());

                Assert.Equal("added.txt,edited.txt,kept.txt", Name(catalog, "data"));
                Assert.Equal(14L, catalog.Scalar("select size from w3_fileInfo where name = 'edited.txt'"));
                // kept.txt was not changed on disk, so the comment written into the catalogue
                // survives the sync.
                Assert.Equal("note", catalog.Scalar("select comments from w3_items where name = 'kept.txt'"));
                // 23 = added.txt 5 + edited.txt 14 + kept.txt 4; the deleted file no longer
                // counts.
                Assert.Equal(23L, catalog.Scalar("select size from w3_fileInfo where id_item = @p0", (long)scan.IdAddedRoot));

                // what was deleted is not found deleted again, and comes back in the tree when put back
                Assert.Empty(sync());
                catalog.MakeFile("data/gone/inside.txt", "x");
                // Once put back, the folder and its file return with status 1, as added.
                Assert.Equal(new[] { "gone=1", "inside.txt=1" }, sync());
                Assert.Equal("added.txt,edited.txt,gone,kept.txt", Name(catalog, "data"));
            }
        }

        [Fact]
        public void ARunThatCannotStartRollsBack()
        {
            using (var catalog = new TestCatalog())
            {
                var scan = ScanOf(catalog, Path.Combine(catalog.Folder, "missing"));
                Assert.False(catalog.Run(scan));
                // The missing folder cannot become a root.
                Assert.Equal(ScanParams.ErrorCodes.CantAddRootItem, scan.ErrorCode);

                var sync = ScanOf(catalog, null);
                sync.IsSync = true;
                sync.IdSyncRoot = 99;
                sync.NewRootPath = catalog.Folder;
                Assert.False(catalog.Run(sync));
                // No item 99 exists to sync.
                Assert.Equal(ScanParams.ErrorCodes.CantSyncRoot, sync.ErrorCode);
                // Five is also the count the rolled-back stopped scan below ends with, so neither
                // failed run left an item behind.
                Assert.Equal(5L, catalog.Scalar("select count(*) from w3_items"));
            }
        }

        [Fact]
        public void AStoppedScanKeepsOrDropsWhatItDidAsTheTransactionSays()
        {
            foreach (var action in new[] { ScanParams.TransactActions.Commit, ScanParams.TransactActions.Rollback })
            {
                using (var catalog = new TestCatalog())
                {
                    catalog.MakeFile("data/a.txt");
                    catalog.MakeFile("data/b.txt");
                    var scanParams = ScanOf(catalog, Path.Combine(catalog.Folder, "data"));
                    var scanner = new DiskScanner(scanParams);
                    var finished = new System.Threading.ManualResetEvent(false);
                    scanner.ThreadFinished += ok => finished.Set();
                    // Pausing before Start holds the thread before it walks the tree; the 500 ms
                    // wait then confirms that it has not finished.
                    scanner.Pause();
                    scanner.Start();
                    Assert.False(finished.WaitOne(500));
                    Assert.True(scanner.IsAlive());
                    // The transaction choice and the error code are set while the thread is
                    // paused, so they are in place when it resumes and handles the stop request.
                    scanParams.TransactAction = action;
                    scanParams.ErrorCode = ScanParams.ErrorCodes.CancelledByUser;
                    scanner.RequestStop();
                    scanner.Continue();
                    Assert.True(finished.WaitOne(30000));
                    scanParams.Database.CloseDatabase();
                    // the root only: the walk stopped before its first entry
                    Assert.Equal(action == ScanParams.TransactActions.Commit ? 6L : 5L, catalog.Scalar("select count(*) from w3_items"));
                    Assert.Equal(ScanParams.ErrorCodes.CancelledByUser, scanParams.ErrorCode);
                }
            }
        }
    }
}
