/*
 * Catalogues a folder, a single file or a whole drive, or brings an existing catalogue branch up
 * to date with a folder on disk, running on a background STA thread. Run opens the transaction,
 * hands off to Scan or Sync, then commits or rolls back as TransactAction says and deletes the
 * temp files gathered in ScanParams. Both walks share the same pieces: PrepareWalk for masks,
 * plugins and the item total, ListFolder and IsExcluded for filtering, AddEntry for new entries
 * and ProcessFileContents for hashes and plugins, with folder sizes summed on the way back up.
 * Pause, Continue and RequestStop act through a ManualResetEvent and the StopRequested flag, which
 * WaitToGoOn checks before each entry. Sync records added, touched, updated and deleted ids in
 * ScanParams and finally saves them as the last sync results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Ionic.Crc;
using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Scans a folder, a file or a disk into the catalogue, or syncs a catalogue branch with the
    /// disk, on a thread of its own. All a run writes is one transaction, committed or rolled back
    /// at the end as ScanParams.TransactAction says.
    /// </summary>
    internal class DiskScanner
    {
        // status codes of w3_lastSyncResults
        private const int kSyncStatusAdded = 1;
        private const int kSyncStatusUpdated = 2;
        private const int kSyncStatusDeleted = 3;

        /// <summary>
        /// Matched against the lower-cased entry name, so case does not matter; IsExcluded checks
        /// this only for folders and only when DoNotScanRecycleBin is set.
        /// </summary>
        private static readonly string[] _recycleBinFolders = { "$recycle.bin", "recycler", "recycled" };

        private readonly ScanParams _scanParams;
        private readonly Thread _thread;
        /// <summary>
        /// Starts signalled, so the walk runs until Pause resets it. RequestStop also sets it, so a
        /// paused walk wakes up and sees the stop.
        /// </summary>
        private readonly ManualResetEvent _running = new ManualResetEvent(true);
        /// <summary>
        /// Rebuilt from the settings in each PrepareWalk call and tested against file names only,
        /// never against folder names.
        /// </summary>
        private readonly List<Regex> _excludeMasks = new List<Regex>();
        private ScanPluginBunch _plugins;
        // sync: the ids in the catalogue's tree below the sync root when the run began
        private HashSet<ulong> _inTree;

        /// <summary>
        /// Raised on the scanner's thread when the run has ended; true when it ended well.
        /// </summary>
        public event Action<bool> ThreadFinished;

        /// <summary>
        /// Raised on the scanner's thread when the sync part of a run has ended.
        /// </summary>
        public event Action<bool> SyncFinished;

        public DiskScanner(ScanParams scanParams)
        {
            _scanParams = scanParams;
            _thread = new Thread(Run) { IsBackground = true, Name = "DiskScanner" };
            // The shell's thumbnails are COM objects that want a single-threaded apartment.
            _thread.SetApartmentState(ApartmentState.STA);
        }

        /// <summary>
        /// A Thread can be started only once, so each DiskScanner performs a single scan or sync.
        /// </summary>
        public void Start()
        {
            _thread.Start();
        }

        /// <summary>
        /// The flag is set before the event is released, so a walk blocked in WaitToGoOn wakes,
        /// reads the flag and returns false. TransactAction is left alone, so whether the partial
        /// work is kept depends on what the caller has put there.
        /// </summary>
        public void RequestStop()
        {
            _scanParams.StopRequested = true;
            _running.Set();
        }

        /// <summary>
        /// Takes effect at the next WaitToGoOn, which runs between entries; a file that is being
        /// hashed or handed to the plugins finishes first.
        /// </summary>
        public void Pause()
        {
            _running.Reset();
        }

        public void Continue()
        {
            _running.Set();
        }

        public bool IsAlive()
        {
            return _thread.IsAlive;
        }

        /// <summary>
        /// The inner try wraps only the walk, so a walk that throws still reaches EndTransaction,
        /// with Rollback forced. An exception in TransactionStart, EndTransaction or
        /// DeleteTempFiles goes to the outer catch and skips the remaining steps. NoError becomes
        /// SuccessfulCompletion; any other code, such as CantSyncRoot, reports false.
        /// </summary>
        private void Run()
        {
            try
            {
                _scanParams.KeepCommentsOnSync = Settings.KeepCommentsOnSync;
                _scanParams.LastProcessedFilename = _scanParams.Translation.Translate(Properties.Resources.OpeningTheCatalogAndLoadingTags);
                _scanParams.Database.TransactionStart();
                try
                {
                    if (_scanParams.IsSync)
                    {
                        Sync();
                        // Raised while the transaction is still open, before EndTransaction. A
                        // sync stopped half-way still has NoError here and reports true.
                        SyncFinished?.Invoke(_scanParams.ErrorCode == ScanParams.ErrorCodes.NoError);
                    }
                    else
                    {
                        Scan();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex, Logger.Levels.CriticalError);
                    _scanParams.ErrorCode = ScanParams.ErrorCodes.UnhandledException;
                    // Overrides whatever the caller chose, so a walk that threw never commits its
                    // partial writes.
                    _scanParams.TransactAction = ScanParams.TransactActions.Rollback;
                }
                EndTransaction();
                // Runs after the commit or the rollback, whichever happened.
                DeleteTempFiles();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
                _scanParams.ErrorCode = ScanParams.ErrorCodes.UnhandledException;
            }
            if (_scanParams.ErrorCode == ScanParams.ErrorCodes.NoError)
            {
                _scanParams.ErrorCode = ScanParams.ErrorCodes.SuccessfulCompletion;
            }
            var success = _scanParams.ErrorCode == ScanParams.ErrorCodes.SuccessfulCompletion;
            Program.Succeeded = success;
            ThreadFinished?.Invoke(success);
        }

        private void EndTransaction()
        {
            // Only the exact value Commit saves; any other value rolls back.
            if (_scanParams.TransactAction == ScanParams.TransactActions.Commit)
            {
                _scanParams.LastProcessedFilename = _scanParams.Translation.Translate(Properties.Resources.SavingInProgress);
                _scanParams.Database.TransactionCommit();
            }
            else
            {
                _scanParams.LastProcessedFilename = _scanParams.Translation.Translate(Properties.Resources.CancelingInProgress);
                _scanParams.Database.TransactionRollback();
            }
        }

        private void DeleteTempFiles()
        {
            // A file that cannot be deleted is logged and skipped. The list is then cleared either
            // way, so no name is tried twice.
            foreach (var file in _scanParams.TempFilesToDelete)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex, Logger.Levels.Warning);
                }
            }
            _scanParams.TempFilesToDelete.Clear();
        }

        /// <summary>
        /// Adds one new root item under IdParentDecent and then everything below it. A path that is
        /// neither a file nor a folder fails before anything is written.
        /// </summary>
        private void Scan()
        {
            var path = _scanParams.PathToScan;
            _scanParams.IsFile = File.Exists(path);
            if (!_scanParams.IsFile && !Directory.Exists(path))
            {
                Logger.WriteLine("The path to scan does not exist: " + path, Logger.Levels.CriticalError);
                FailRun(ScanParams.ErrorCodes.CantAddRootItem);
                return;
            }
            _scanParams.IsRoot = IsDriveRoot(path);
            _scanParams.IsRootDetected = true;
            PrepareWalk(path);

            var rootInfo = _scanParams.IsFile ? (FileSystemInfo)new FileInfo(path) : new DirectoryInfo(path);
            var root = NewItem(rootInfo);
            root.AddVolumeInfo();
            root.AddLocationInfo();
            // The name comes from NewRootName if set, otherwise from the volume label on a drive
            // root, otherwise from the entry name. An empty result falls back to the path, e.g. a
            // drive root with a blank label is named after its path.
            var name = rootInfo.Name;
            if (_scanParams.IsRoot)
            {
                var drive = new DriveInfo(path);
                root.CatalogType = DriveType(drive);
                name = drive.VolumeLabel;
                root.SetValue(CGlobals.VolumeFileSystem, drive.DriveFormat);
                SetDriveSizes(root, drive);
            }
            if (!string.IsNullOrEmpty(_scanParams.NewRootName))
            {
                name = _scanParams.NewRootName;
            }
            root.CommonName = string.IsNullOrEmpty(name) ? path : name;
            root.SetValue(CGlobals.VolumeNameIndex, root.CommonName);
            root.SetValue(CGlobals.VolumePathIndex, path);
            root.SetValue(CGlobals.VolumeTypeIndex, root.CatalogType);
            root.SetValue(CGlobals.VolumeDiskNumberIndex, _scanParams.DiskNumber);
            root.SetValue(CGlobals.VolumeDateAddedIndex, StringConverter.ToDbString(DateTime.Now));
            root.SetValue(CGlobals.VolumeLastUpdateIndex, StringConverter.ToDbString(DateTime.Now));
            root.SetValue(CGlobals.LocationIndex, _scanParams.SubLocation ?? string.Empty);

            var idRoot = _scanParams.Database.AddItem(root, _scanParams.IdParentDecent, 0);
            // Zero means the insert failed; nothing below the root is added and the run rolls
            // back.
            if (idRoot == 0)
            {
                FailRun(ScanParams.ErrorCodes.CantAddRootItem);
                return;
            }
            _scanParams.Database.InsertVolumeRecord(idRoot);
            if (_scanParams.IdLocation != 0)
            {
                _scanParams.Database.LinkThisItemAndLocation(idRoot, _scanParams.IdLocation);
            }
            _scanParams.IdAddedRoot = idRoot;
            // Counts the root itself, which matches the +1 in PrepareWalk's FilesTotal.
            ItemDone(path);
            if (_scanParams.IsFile)
            {
                // A single file has no walk and no size update; its contents are processed with
                // the root's own id.
                ProcessFileContents((FileInfo)rootInfo, root, idRoot, _scanParams.IdParentDecent, false);
                return;
            }
            // The root's size is the sum AddEntry returned for everything below it.
            _scanParams.Database.UpdateItemSize(idRoot, ScanFolder((DirectoryInfo)rootInfo, idRoot));
        }

        /// <summary>
        /// Needs an existing catalogue item that has common info, plus an existing folder. First
        /// the walk matches, updates and adds entries; then every strict descendant that was in the
        /// tree at the start, but was neither touched nor added, is deleted.
        /// </summary>
        private void Sync()
        {
            var path = _scanParams.NewRootPath;
            var root = _scanParams.IdSyncRoot == 0 ? null : _scanParams.Database.LoadItem(_scanParams.IdSyncRoot);
            if (root == null || !root.HasField(CGlobals.CommonInfoIndex) || string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                Logger.WriteLine(string.Format("Cannot sync item {0} with {1}", _scanParams.IdSyncRoot, path), Logger.Levels.CriticalError);
                FailRun(ScanParams.ErrorCodes.CantSyncRoot);
                return;
            }
            _scanParams.IsRoot = IsDriveRoot(path);
            _scanParams.IsRootDetected = true;
            PrepareWalk(path);
            ItemDone(path);
            // A deleted item leaves only the decent tree (DeleteBranch), so it stays a strict child:
            // one not in the tree neither matches an entry nor counts as deleted again.
            _inTree = new HashSet<ulong>(_scanParams.Database.ListWholeBranchDecentFull(_scanParams.IdSyncRoot));

            var size = SyncFolder(new DirectoryInfo(path), _scanParams.IdSyncRoot);
            if (_scanParams.StopRequested)
            {
                // A stopped walk has not seen every entry, so nothing counts as deleted.
                return;
            }

            _scanParams.LastProcessedFilename = _scanParams.Translation.Translate(Properties.Resources.CreatingListOfDeletedFiles);
            // The sync root is put into kept, so it is never deleted itself.
            var kept = new HashSet<ulong>(_scanParams.SyncItemsTouched) { _scanParams.IdSyncRoot };
            kept.UnionWith(_scanParams.SyncItemsAdded);
            foreach (var id in _scanParams.Database.ListWholeBranchStrictFull(_scanParams.IdSyncRoot))
            {
                // kept.Add returns false for ids already kept, so each id is deleted and recorded
                // at most once.
                if (_inTree.Contains(id) && kept.Add(id))
                {
                    _scanParams.SyncItemsDeleted.Add(id);
                    _scanParams.Database.DeleteBranch(id);
                }
            }

            root.SetValue(CGlobals.VolumeLastUpdateIndex, StringConverter.ToDbString(DateTime.Now));
            if (_scanParams.IsRoot)
            {
                SetDriveSizes(root, new DriveInfo(path));
            }
            _scanParams.Database.UpdateItem(root);
            _scanParams.Database.UpdateItemSize(_scanParams.IdSyncRoot, size);

            // The table is rebuilt, then the three id lists are saved, each under its own status
            // code.
            _scanParams.Database.RecreateSyncResultsTable();
            _scanParams.Database.SaveLastSyncResults(_scanParams.SyncItemsAdded, kSyncStatusAdded);
            _scanParams.Database.SaveLastSyncResults(_scanParams.SyncItemsUpdated, kSyncStatusUpdated);
            _scanParams.Database.SaveLastSyncResults(_scanParams.SyncItemsDeleted, kSyncStatusDeleted);
        }

        /// <summary>
        /// Callers return right after this, so nothing more is written in a run that has failed.
        /// </summary>
        private void FailRun(ScanParams.ErrorCodes errorCode)
        {
            _scanParams.ErrorCode = errorCode;
            _scanParams.TransactAction = ScanParams.TransactActions.Rollback;
        }

        /// <summary>
        /// Reads the exclude mask and the plugins' options, and counts the items to come.
        /// </summary>
        private void PrepareWalk(string path)
        {
            // Cleared first so that masks from an earlier call do not carry over.
            _excludeMasks.Clear();
            if (Settings.ScanExcludeFilesByMask && !string.IsNullOrEmpty(Settings.ScanExcludeFilesMask))
            {
                foreach (var mask in Settings.ScanExcludeFilesMask.Split(';'))
                {
                    if (!string.IsNullOrEmpty(mask.Trim()))
                    {
                        // A wildcard becomes an anchored, case-insensitive regex: escaped, then \*
                        // turns into .* and \? into a single dot. For example, "*.tmp" becomes
                        // ^.*\.tmp$, which matches "Cache.TMP". Blank segments, as in "a;;b", are
                        // skipped.
                        _excludeMasks.Add(new Regex("^" + Regex.Escape(mask.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
                            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
                    }
                }
            }
            _plugins = new ScanPluginBunch();
            // When a single file is scanned, FilesTotal is left unchanged.
            if (Directory.Exists(path))
            {
                // the root and all below it, as ItemDone counts them
                _scanParams.FilesTotal = CountItems(new DirectoryInfo(path)) + 1;
            }
        }

        /// <summary>
        /// Uses the same ListFolder filter as the walk, so the total equals the ItemDone calls to
        /// come, as long as the disk does not change in between. A folder that cannot be read
        /// counts as zero.
        /// </summary>
        private int CountItems(DirectoryInfo folder)
        {
            var count = 0;
            foreach (var entry in ListFolder(folder))
            {
                count++;
                if (entry is DirectoryInfo)
                {
                    count += CountItems((DirectoryInfo)entry);
                }
            }
            return count;
        }

        /// <summary>
        /// The entries of a folder that the options let in; a folder that cannot be read is
        /// logged and gives none.
        /// </summary>
        private List<FileSystemInfo> ListFolder(DirectoryInfo folder)
        {
            var result = new List<FileSystemInfo>();
            try
            {
                foreach (var entry in folder.GetFileSystemInfos())
                {
                    if (!IsExcluded(entry))
                    {
                        result.Add(entry);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.Warning);
            }
            return result;
        }

        /// <summary>
        /// Hidden and system checks apply to both files and folders; an excluded folder drops its
        /// whole subtree. The recycle bin check applies to folders only, while ScanFoldersOnly and
        /// the masks apply to files only.
        /// </summary>
        private bool IsExcluded(FileSystemInfo entry)
        {
            var isFolder = entry is DirectoryInfo;
            if (Settings.DoNotAddHiddenFiles && (entry.Attributes & FileAttributes.Hidden) != 0)
            {
                return true;
            }
            if (Settings.DoNotAddSystemFiles && (entry.Attributes & FileAttributes.System) != 0)
            {
                return true;
            }
            if (isFolder)
            {
                return Settings.DoNotScanRecycleBin && Array.IndexOf(_recycleBinFolders, entry.Name.ToLowerInvariant()) >= 0;
            }
            if (Settings.ScanFoldersOnly)
            {
                return true;
            }
            return _excludeMasks.Exists(mask => mask.IsMatch(entry.Name));
        }

        /// <summary>
        /// Adds every entry of a folder below its item and returns the folder's size.
        /// </summary>
        private ulong ScanFolder(DirectoryInfo folder, ulong idFolder)
        {
            ulong size = 0;
            foreach (var entry in ListFolder(folder))
            {
                // Checked before each entry; once stopped, the partial size is returned and the
                // remaining entries are skipped.
                if (!WaitToGoOn())
                {
                    break;
                }
                size += AddEntry(entry, idFolder);
            }
            return size;
        }

        /// <summary>
        /// Adds one entry (a folder with all below it) and returns its size.
        /// </summary>
        private ulong AddEntry(FileSystemInfo entry, ulong idParent)
        {
            try
            {
                var item = NewItem(entry);
                // The same parent id is passed in both positions, whereas the root is added with 0
                // as the second.
                var id = _scanParams.Database.AddItem(item, idParent, idParent);
                if (id == 0)
                {
                    Logger.WriteLine("Cannot add " + entry.FullName, Logger.Levels.Error);
                    return 0;
                }
                if (_scanParams.IsSync)
                {
                    // Recording new ids here keeps them out of Sync's deletion pass and reports
                    // them as added.
                    _scanParams.SyncItemsAdded.Add(id);
                }
                ItemDone(entry.FullName);
                var folder = entry as DirectoryInfo;
                if (folder != null)
                {
                    _scanParams.IncrementFolders();
                    var size = ScanFolder(folder, id);
                    // A folder's size is written only after its whole subtree has been added.
                    _scanParams.Database.UpdateItemSize(id, size);
                    return size;
                }
                ProcessFileContents((FileInfo)entry, item, id, idParent, false);
                return (ulong)((FileInfo)entry).Length;
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Cannot read " + entry.FullName, Logger.Levels.Error);
                Logger.WriteLine(ex, Logger.Levels.Error);
                return 0;
            }
        }

        /// <summary>
        /// Matches the entries of a folder with the strict children of its item by file name:
        /// a match is touched and updated when it changed, an entry without one is added.
        /// Returns the folder's size.
        /// </summary>
        private ulong SyncFolder(DirectoryInfo folder, ulong idFolder)
        {
            // Names are matched with a current-culture, case-insensitive comparison, so "Foo.txt"
            // matches "FOO.TXT". If two children share a name, the first one listed wins. The
            // other is never touched, so the deletion pass removes it if it was in the tree.
            var children = new Dictionary<string, ulong>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var id in _scanParams.Database.ListChildsStrict(idFolder, false))
            {
                // Ids not found in _inTree are not loaded, so they can never be matched.
                var child = _inTree.Contains(id) ? _scanParams.Database.LoadItem(id) : null;
                if (child != null && !children.ContainsKey(child.FileName))
                {
                    children.Add(child.FileName, id);
                }
            }
            ulong size = 0;
            foreach (var entry in ListFolder(folder))
            {
                if (!WaitToGoOn())
                {
                    break;
                }
                ulong idItem;
                if (!children.TryGetValue(entry.Name, out idItem))
                {
                    size += AddEntry(entry, idFolder);
                    continue;
                }
                try
                {
                    // If SyncEntry throws, that entry's size is left out of the total. The item
                    // was already marked as touched, so it survives the deletion pass.
                    size += SyncEntry(entry, idItem, idFolder);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine("Cannot read " + entry.FullName, Logger.Levels.Error);
                    Logger.WriteLine(ex, Logger.Levels.Error);
                }
            }
            return size;
        }

        private ulong SyncEntry(FileSystemInfo entry, ulong idItem, ulong idParent)
        {
            // Marked as touched first, so a later error cannot cause the item to be deleted.
            _scanParams.SyncItemsTouched.Add(idItem);
            ItemDone(entry.FullName);
            var folder = entry as DirectoryInfo;
            if (folder != null)
            {
                _scanParams.IncrementFolders();
                var folderSize = SyncFolder(folder, idItem);
                _scanParams.Database.UpdateItemSize(idItem, folderSize);
                return folderSize;
            }
            var file = (FileInfo)entry;
            var item = _scanParams.Database.LoadItem(idItem);
            // Unchanged means the size is equal and the stored modification date string equals the
            // file's date after ToDbString conversion. The comparison therefore works at the
            // resolution of that string.
            var unchanged = item.GetValue<ulong>(CGlobals.FileSizeIndex) == (ulong)file.Length &&
                            item.GetValue(CGlobals.FileChangeDateIndex) == StringConverter.ToDbString(file.LastWriteTime);
            // With SkipUnchangedFiles off, every matched file is processed again and reported as
            // updated.
            if (unchanged && Settings.SkipUnchangedFiles)
            {
                _scanParams.IncrementFiles();
                // What lies below the item, such as an archive's entries, stays as it is.
                _scanParams.SyncItemsTouched.AddRange(_scanParams.Database.ListWholeBranchStrictFull(idItem));
                return (ulong)file.Length;
            }
            FillFileInfo(item, file);
            _scanParams.SyncItemsUpdated.Add(idItem);
            // Passing changed = true makes sure the refreshed file info is saved even when hashing
            // and the plugins add nothing.
            ProcessFileContents(file, item, idItem, idParent, true);
            return (ulong)file.Length;
        }

        /// <summary>
        /// Holds the walk while paused; false once a stop is requested.
        /// </summary>
        private bool WaitToGoOn()
        {
            _running.WaitOne();
            return !_scanParams.StopRequested;
        }

        private void ItemDone(string path)
        {
            _scanParams.LastProcessedFilename = path;
            _scanParams.IncrementFilesCount();
            // Each call counts one item toward FilesTotal.
            _scanParams.ProgressWnd?.SetCurrentPath(path);
        }

        private static PropertyList NewItem(FileSystemInfo entry)
        {
            var item = new PropertyList();
            item.AddCommonInfo();
            item.AddFileInfo();
            item.CommonName = entry.Name;
            FillFileInfo(item, entry);
            item.CatalogType = entry is DirectoryInfo ? w3Consts.W3_TYPE_FOLDER : w3Consts.W3_TYPE_FILE;
            return item;
        }

        private static void FillFileInfo(PropertyList item, FileSystemInfo entry)
        {
            // FileName is the key SyncFolder uses to match disk entries with catalogue items.
            item.FileName = entry.Name;
            item.SetValue(CGlobals.FileChangeDateIndex, StringConverter.ToDbString(entry.LastWriteTime));
            item.SetValue(CGlobals.FileCreateDateIndex, StringConverter.ToDbString(entry.CreationTime));
            item.SetValue(CGlobals.FileFlagsIndex, (int)entry.Attributes);
            // Folders get no size here; AddEntry and SyncEntry write it later with UpdateItemSize.
            if (entry is FileInfo)
            {
                item.SetValue(CGlobals.FileSizeIndex, ((FileInfo)entry).Length);
            }
        }

        /// <summary>
        /// The hashes the options ask for, then the plugins; the item is saved once, when it
        /// changed before (changed) or here.
        /// </summary>
        private void ProcessFileContents(FileInfo file, PropertyList item, ulong idItem, ulong idParent, bool changed)
        {
            var path = file.FullName;
            // When Md5ExcludeSmall is set, files smaller than Md5ExcludeSmallSize skip all three
            // hashes, not only MD5.
            if (!Settings.Md5ExcludeSmall || file.Length >= Settings.Md5ExcludeSmallSize)
            {
                if (Settings.CalculateMD5)
                {
                    // Hash is written first so it always runs; with changed on the left, || would
                    // skip hashing whenever changed was already true. Each hash opens the file
                    // again.
                    changed = Hash(path, Properties.Resources.CalculatingMD5, stream => Hex(MD5.Create(), stream), item, CGlobals.FileMD5Index) || changed;
                }
                if (Settings.CalculateCRC32)
                {
                    changed = Hash(path, Properties.Resources.CalculatingCRC32, stream => new CRC32().GetCrc32(stream).ToString("x8"), item, CGlobals.FileCrc32Index) || changed;
                }
                if (Settings.CalculateSHA256)
                {
                    changed = Hash(path, Properties.Resources.CalculatingSHA256, stream => Hex(SHA256.Create(), stream), item, w3Consts.W3_FIELD_FILE_SHA256) || changed;
                }
            }
            // Taken before the plugins run, so a thumbnail a plugin produces for this file is
            // noticed.
            var lastThumbnailPath = _scanParams.LastThumbnailPath;
            var processed = _plugins.ProcessFile(path, item, idItem, idParent, _scanParams);
            if (!processed)
            {
                // A plugin counts the file it handles in a counter of its own.
                _scanParams.IncrementFiles();
            }
            if (processed || changed)
            {
                _scanParams.Database.UpdateItem(idItem, item);
            }
            if (_scanParams.LastThumbnailPathChanged(lastThumbnailPath))
            {
                _scanParams.ProgressWnd?.ShowThumbnail();
            }
        }

        /// <summary>
        /// On failure the error is logged, the field keeps its old value and false is returned, so
        /// a failed hash alone does not cause a save.
        /// </summary>
        private bool Hash(string path, string progressText, Func<Stream, string> hash, PropertyList item, int field)
        {
            _scanParams.LastProcessedFilename = _scanParams.Translation.TranslateAndFormatString(progressText, path);
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    item.SetValue(field, hash(stream));
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.Error);
                return false;
            }
        }

        /// <summary>
        /// Disposes the algorithm and writes two lowercase hex digits per byte, e.g. byte 10
        /// becomes "0a". MD5 gives 32 characters and SHA-256 gives 64.
        /// </summary>
        private static string Hex(HashAlgorithm algorithm, Stream stream)
        {
            using (algorithm)
            {
                var sb = new StringBuilder();
                foreach (var b in algorithm.ComputeHash(stream))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Compares the full path with its root once trailing separators are trimmed. "C:\" gives
        /// "C:" on both sides, so it is true; "C:\Data" against "C:" is false. A file is never a
        /// drive root because Directory.Exists fails.
        /// </summary>
        private static bool IsDriveRoot(string path)
        {
            var full = Path.GetFullPath(path);
            var pathRoot = Path.GetPathRoot(full);
            return Directory.Exists(full) && !string.IsNullOrEmpty(pathRoot) &&
                   string.Compare(full.TrimEnd('\\', '/'), pathRoot.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Drive types that are not listed, such as Unknown or NoRootDirectory, map to
        /// W3_TYPE_DISK.
        /// </summary>
        private static int DriveType(DriveInfo drive)
        {
            switch (drive.DriveType)
            {
                case System.IO.DriveType.Fixed:
                    return w3Consts.W3_TYPE_FIXED;
                case System.IO.DriveType.Removable:
                    return w3Consts.W3_TYPE_REMOVABLE;
                case System.IO.DriveType.CDRom:
                    return w3Consts.W3_TYPE_CD;
                case System.IO.DriveType.Network:
                    return w3Consts.W3_TYPE_NETWORK;
                case System.IO.DriveType.Ram:
                    return w3Consts.W3_TYPE_RAM;
                default:
                    return w3Consts.W3_TYPE_DISK;
            }
        }

        /// <summary>
        /// AvailableFreeSpace is the free space available to the current user, which can be less
        /// than the drive's total free space.
        /// </summary>
        private static void SetDriveSizes(PropertyList item, DriveInfo drive)
        {
            item.SetValue(CGlobals.VolumeMaxCapacityIndex, drive.TotalSize);
            item.SetValue(CGlobals.VolumeAvailableCapacityIndex, drive.AvailableFreeSpace);
        }

    }
}
