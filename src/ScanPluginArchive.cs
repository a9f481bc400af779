#region Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Ionic.Zip;
using Microsoft.Win32;
using jalriRen.pellaNix;

#endregion Directives

// ReSharper disable once CheckNamespace

namespace jalriRen
{
    /// <summary>
    /// Lists an archive's contents into the catalogue as folder and file items under the archive's
    /// own item. Zip files are read with DotNetZip first. Other formats, or zips DotNetZip cannot
    /// read, go through the native grabber or its helper exe.
    /// </summary>
    internal class ScanPluginArchive : ScanPluginBase
    {
        #region Constants

        /// <summary>
        ///     The 32bit library ArchiveInfoGrabDll.dll is not compatible with 64bit apps,
        ///     so we have to call a helper exe program.
        ///     arcwcget.exe calls the ArchiveInfoGrabDll.dll via its 32bit compatible
        ///     interface.  The dialogue happens via the filesystem.
        /// </summary>
        private const string kExeModule = @"\arcwcget.exe";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Cached result of the helper exe lookup. It is set by CheckExeModule and shared by every
        /// instance.
        /// </summary>
        private static bool _isExeModuleAvailable;

        /// <summary>
        /// Set after the first lookup, so a missing exe is only searched for once per process.
        /// </summary>
        private static bool _isExeModuleChecked;

        #endregion Fields

        #region Static Properties

        /// <summary>
        ///     List of the default extensions for the archive plugin
        /// </summary>
        public static string DefaultExtensions => ".zip; .rar; .7z; .7zip; .iso; .nrg; .zipx;";

        #endregion Static Properties

        #region Methods

        /// <summary>
        ///     ProcessArchive based on the ArchiveInfoGrabDll
        /// </summary>
        /// <param name="filename">Path to the file to be processed</param>
        /// <param name="strResult">StringBuilder that will receive the string in JSON format</param>
        /// <param name="sizeOfResult">Available capacity of the StringBuilder</param>
        /// <returns>Errors report, 0 = if ok</returns>
        [DllImport("ArchiveInfoGrabDll.dll", EntryPoint = "ProcessArchivePlugin", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int ProcessArchive32(string filename, StringBuilder strResult, long sizeOfResult);

        /// <summary>
        /// Returns true if the helper exe sits next to the running program. The file system is
        /// checked only once. A false result then stays cached until restart, even if the exe is
        /// added later.
        /// </summary>
        private static bool CheckExeModule()
        {
            if (_isExeModuleAvailable)
            {
                return true;
            }
            if (_isExeModuleChecked)
            {
                return false;
            }
            _isExeModuleChecked = true;
            try
            {
                _isExeModuleAvailable = File.Exists(GetCurrentProcessFolder() + kExeModule);
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
                _isExeModuleAvailable = false;
            }
            return _isExeModuleAvailable;
        }

        /// <summary>
        /// Returns 1 and appends the path of the result file to strResult on success, or 0 on any
        /// failure. The caller then deletes that result file. On a 64-bit OS the 32-bit DLL cannot
        /// be loaded, so the helper exe is run instead.
        /// </summary>
        private static int ProcessArchive(string filename, StringBuilder strResult, long sizeOfResult)
        {
            if (Win64Checker.Is64BitOperatingSystem)
            {
                // need to work around the process by an exe
                if (!CheckExeModule())
                {
                    // A missing helper is reported as "nothing processed", not as an error.
                    return 0;
                }
                var sbOut = new StringBuilder();
                var sbErr = new StringBuilder();
                var wasCompleted = false;
                // The setting is in seconds and WaitForExit takes milliseconds, so 5 becomes 5000.
                // With the timeout disabled, int.MaxValue means waiting about 24.8 days.
                var timeout = Settings.ScanPluginTimeoutEnabled ? Settings.ScanPluginTimeout * 1000 : int.MaxValue;
                using (var process = new Process())
                {
                    process.StartInfo.FileName = GetCurrentProcessFolder() + kExeModule;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    // The path is quoted so that spaces in it stay a single argument.
                    process.StartInfo.Arguments = $"\"{filename}\"";
                    process.OutputDataReceived +=
                        (sender, args) => { sbOut.Append(args.Data); };
                    process.ErrorDataReceived +=
                        (sender, args) => { sbErr.Append(args.Data); };
                    if (!process.Start()) return 0;
                    // Asynchronous reads must start before waiting. Otherwise a full stdout or
                    // stderr pipe could block the child until the timeout.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    Logger.WriteLine("ProcessArchive: started to wait for miwcget", Logger.Levels.DebugMessage);
                    wasCompleted = process.WaitForExit(timeout);
                    if (wasCompleted)
                    {
                        // The wait without a limit returns once the output has been read to its end.
                        process.WaitForExit();
                    }
                    Logger.WriteLine($"ProcessArchive: completed - {wasCompleted}", Logger.Levels.DebugMessage);
                    // On timeout the child is still running. It is killed here so it does not
                    // outlive the scan and keep the archive open.
                    if (!process.HasExited)
                    {
                        Logger.WriteLine("ProcessArchive: Killing the process (because of a timeout)",
                            Logger.Levels.DebugMessage);
                        process.Kill();
                    }
                    process.Close();
                    Logger.WriteLine($"{kExeModule} returned:{sbOut}", Logger.Levels.DebugMessage);
                    Logger.WriteLine($"{kExeModule} Error Output:{sbErr}", Logger.Levels.DebugMessage);
                }
                var s = sbOut.ToString();
                // Output starting with 'E' is treated as an error report from the helper. Any
                // output after a timeout is discarded, because it may be incomplete.
                if (!wasCompleted || sbOut.Length <= 0 || s[0] == 'E') return 0;
                var j = new SimpleJson();
                if (!j.Parse(s)) return 0;
                // The helper's JSON carries the result file name under key 7002, relative to the
                // user's temp folder.
                strResult.Append(Path.GetTempPath() + j.Get(7002));
                return 1;
            }

            // 32bit
            return ProcessArchive32(filename, strResult, sizeOfResult);
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// In-memory mirror of the folders and files of one archive. Size is used to sum folder
        /// sizes after all entries are added.
        /// </summary>
        public class TreeItem : IDisposable
        {
            #region Fields

            /// <summary>
            /// Keyed by name. Adding a child whose name already exists replaces the earlier child.
            /// </summary>
            private readonly Dictionary<string, TreeItem> _childs = new Dictionary<string, TreeItem>();

            #endregion Fields

            #region Constructors

            public TreeItem(ulong id = 0, string name = "", bool isFolder = false, ulong size = 0, TreeItem parent = null)
            {
                Id = id;
                Name = name;
                IsFolder = isFolder;
                Parent = parent;
                Size = size;
            }

            #endregion Constructors

            #region Properties

            public ulong Id { get; set; }
            public bool IsFolder { get; set; }
            public string Name { get; set; }
            public TreeItem Parent { get; private set; }
            public ulong Size { get; set; }

            #endregion Properties

            #region Methods

            /// <summary>
            /// Takes ownership of the child by setting its Parent. A null child is ignored and
            /// returned as null.
            /// </summary>
            public TreeItem addChild(TreeItem child)
            {
                if (child != null)
                {
                    child.Parent = this;
                    _childs[child.Name] = child;
                }
                return child;
            }

            public TreeItem findChildByName(string name)
            {
                TreeItem result = null;
                if (_childs.TryGetValue(name, out result))
                {
                    return result;
                }
                return null;
            }

            public Dictionary<string, TreeItem> EnumChilds()
            {
                return _childs;
            }

            /// <summary>
            /// Only drops the child references. The children are not disposed one by one.
            /// </summary>
            public void Dispose()
            {
                _childs.Clear();
            }

            #endregion Methods
        }

        #endregion Nested Types

        #region Fields

        /// <summary>
        /// Maps a folder path inside the archive (crumbs joined with '\') to its tree node. This
        /// lets entries in a known folder skip the walk from the root. It must be cleared for each
        /// archive, because the paths are relative to that archive.
        /// </summary>
        private readonly Dictionary<string, TreeItem> _pathToFolderDictionary = new Dictionary<string, TreeItem>();

        #endregion Fields

        #region Constructors

        public ScanPluginArchive()
        {
            ParseTheExtensionsList(Settings.ScanArchiveExtensions);
        }

        #endregion Constructors

        #region Methods

        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent,
            ScanParams scanParam)
        {
            try
            {
                // Paths cached for a previous archive would point at nodes and database ids of the
                // wrong parent.
                _pathToFolderDictionary.Clear();
                // First we will try to open it with the internal zip handling
                var extension = Path.GetExtension(path)?.ToLower();
                // This is a substring test on the list, so an extension such as ".z" or ".zip"
                // matches too. If the internal reader fails, the external grabber gets a second
                // try.
                if (extension != null && ".zip; .zipx;".Contains(extension) &&
                    ProcessFileZipInternal(path, item, idItem, idParent, scanParam))
                {
                    scanParam.IncrementArchives();
                    _pathToFolderDictionary.Clear();
                    return true;
                }
                // The 32-bit DLL writes the result path into this buffer, so it is sized for two
                // maximum-length paths plus a terminator.
                var sbResult = new StringBuilder((int) ShellApi.MAX_PATH * 2 + 1);
                if (ProcessArchive(path, sbResult, sbResult.Capacity) <= 0)
                {
                    _pathToFolderDictionary.Clear();
                    return false;
                }
                var output = sbResult.ToString();
                var result = ProcessOutput(output, item, idItem, idParent, scanParam);
                // The result file is a temp file produced by the grabber. It is removed whether or
                // not parsing succeeded.
                if (File.Exists(output))
                {
                    File.Delete(output);
                }
                if (result)
                {
                    scanParam.IncrementArchives();
                }
                _pathToFolderDictionary.Clear();
                return result;
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
            }
            _pathToFolderDictionary.Clear();
            return false;
        }

        /// <summary>
        /// Reads the grabber's binary result file. It holds a 4-byte header, then records of (int
        /// id, int char count, UTF-16 chars) pairs, each record ending with id 0. A first record
        /// with Id 1 holds the archive's own comment. Every later record is one entry.
        /// </summary>
        private bool ProcessOutput(string pathToTheResults, PropertyList item, ulong idItem, ulong idParent,
            ScanParams scanParams)
        {
            if (!File.Exists(pathToTheResults)) return false; // something wrong happened
            try
            {
                using (var file = new BinaryReader(File.OpenRead(pathToTheResults)))
                {
                    // The leading 4-byte header is skipped unread.
                    file.ReadUInt32();
                    var rec = new PropertyList();
                    // An empty result file means no entries, and the archive is not marked as
                    // processed.
                    if (!GetNextRecordFromFile(file, rec))
                    {
                        return false;
                    }
                    // Same catalogue type as set by ProcessFileZipInternal, so both paths mark the
                    // archive item alike.
                    item.CatalogType = CGlobals.ArchiveFileType;
                    using (var treeItemRoot = new TreeItem(idItem, item.FileName, true))
                    {
                        if (rec.Count > 0 && rec.Id == 1)
                        {
                            var comment = rec.GetValue(ShItemProps.KeySummaryComment);
                            // An empty comment still overwrites during a sync that does not keep
                            // comments, so a comment removed from the archive is cleared in the
                            // catalogue.
                            if (!string.IsNullOrEmpty(comment) || (scanParams.IsSync && !scanParams.KeepCommentsOnSync))
                            {
                                item.SetValue(ShItemProps.KeySummaryComment, comment);
                            }
                            GetNextRecordFromFile(file, rec);
                        }
                        // do/while because rec already holds the first entry. It must be processed
                        // before the next read.
                        do
                        {
                            ProcessArchiveEntry(item, treeItemRoot, rec, scanParams);
                        } while (!scanParams.StopRequested && GetNextRecordFromFile(file, rec));
                        // skipThis keeps the archive item's own size, which is the file size on
                        // disk, rather than the sum of the unpacked entries.
                        UpdateFolderSizes(treeItemRoot, true, scanParams);
                    }
                    file.Close();
                }
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
                return false;
            }
            return true;
        }

        /// <summary>
        ///     Iterates through the records on the file
        /// </summary>
        /// <param name="file">The file being processed</param>
        /// <param name="item">Receives the fields of the record</param>
        /// <returns>True if a record was read, false at end of file or on error</returns>
        private bool GetNextRecordFromFile(BinaryReader file, PropertyList item)
        {
            // Nothing really checks here for correct sequence of data
            try
            {
                // Fills item with one record and returns false only at end of stream or on a read
                // error. A truncated record throws inside the loop and is reported as false, not
                // as a partial record.
                int idValue = 0;
                item.Clear();
                if (file == null || file.BaseStream.Position >= file.BaseStream.Length)
                {
                    return false;
                }
                do
                {
                    idValue = file.ReadInt32();
                    if (idValue == 0)
                    {
                        break;
                    }
                    var sz = file.ReadInt32();
                    if (sz > 0)
                    {
                        // Each character is 2 bytes of UTF-16LE, so a count of 5 reads 10 bytes. A
                        // zero or negative count leaves the field unset.
                        var bytes = file.ReadBytes(sz*2); // read all the bytes
                        var stringBuilder = new StringBuilder(sz);
                        for (var i = 0; i < bytes.Length; i += 2)
                        {
                            stringBuilder.Append(BitConverter.ToChar(bytes, i));
                        }
                        item.SetValue(idValue, stringBuilder.ToString());
                    }
                } while (idValue != 0);
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Joins the first count+1 crumbs with '\'. For example, {"a","b","c"} with count 1 gives
        /// "a\b". A single crumb is returned as it is, whatever count is.
        /// </summary>
        private string CombinePath(string[] crumbs, int count)
        {
            var c = crumbs.Length;
            if (c == 0) return string.Empty;
            if (c == 1) return crumbs[0];

            var fullPath = new StringBuilder(256);
            fullPath.Append(crumbs[0]);
            var n = 1;
            while (n < c && count-- > 0)
            {
                fullPath.Append('\\');
                fullPath.Append(crumbs[n]);
                ++n;
            }
            return fullPath.ToString();
        }

        /// <summary>
        /// Adds one archive entry under treeItemRoot. Any missing intermediate folders are created
        /// in the catalogue first. During a sync, existing catalogue items are reused by name and
        /// recorded as touched, updated or added.
        /// </summary>
        public void ProcessArchiveEntry(PropertyList root, TreeItem treeItemRoot, PropertyList item, ScanParams scanParams)
        {
            var fullPath = item.FilePath;
            if (string.IsNullOrEmpty(fullPath))
            {
                // An entry without a path is named after the archive without its extension. If the
                // name has no '.', LastIndexOf returns -1 and Substring throws.
                var extensionDot = treeItemRoot.Name.LastIndexOf(".");
                fullPath = treeItemRoot.Name.Substring(0, extensionDot);
            }
            // Both separators are accepted, because zip entries use '/' and other formats may use
            // '\'.
            var crumbs = fullPath.Split('\\', '/');
            var lastFolderPath = string.Empty;
            if (crumbs.Length > 1)
            {
                // the folder the entry is in, without the entry's own name
                lastFolderPath = CombinePath(crumbs, crumbs.Length - 2);
            }
            var currentFolderStore = treeItemRoot;
            // A miss sets currentFolderStore to null, so it is reset to the root below before
            // walking the crumbs.
            var found = _pathToFolderDictionary.TryGetValue(lastFolderPath, out currentFolderStore);
            var name = crumbs[crumbs.Length - 1];
            // In a known folder an empty or already listed name is skipped, as the walk below skips it.
            if (found && (string.IsNullOrEmpty(name) || currentFolderStore.findChildByName(name) != null))
            {
                return;
            }
            // if the group of folders doesn't exist then we make!
            if (!found)
            {
                currentFolderStore = treeItemRoot;
                for (var i = 0; i < crumbs.Length; i++)
                {
                    name = crumbs[i];
                    var isFile = (i == crumbs.Length - 1);
                    // A trailing separator leaves an empty last crumb. For example, "dir/" splits
                    // to {"dir",""}. Such folder-only entries add nothing after their folders
                    // exist.
                    if (string.IsNullOrEmpty(name) && isFile)
                    {
                        return;
                    }
                    var tempFolderStore = currentFolderStore.findChildByName(name);
                    // A file whose name already exists in this folder is skipped, so the first
                    // entry with that name wins.
                    if (tempFolderStore != null && isFile)
                    {
                        return; // duplicate name
                    }
                    if (tempFolderStore == null && isFile)
                    {
                        break;
                    }
                    if (tempFolderStore == null && !isFile)
                    {
                        var fId = 0ul;
                        // for sync let's search in the database first
                        if (scanParams.IsSync)
                        {
                            // Reusing the existing folder id keeps the earlier entries and their
                            // tags instead of creating a duplicate during a re-sync.
                            fId = FindInCatalog(name, currentFolderStore.Id, scanParams);
                        }
                        if (fId != 0)
                        {
                            scanParams.SyncItemsTouched.Add(fId);
                        }
                        if (fId == 0)
                        {
                            var folderItem = new PropertyList();
                            folderItem.AddCommonInfo();
                            folderItem.AddFileInfo();
                            folderItem.CommonName = name;
                            folderItem.FileName = name;
                            folderItem.SetValue(ShItemProps.kFilenameIsFolder, "1");
                            folderItem.CatalogType = ListContents.kCatFolder;
                            folderItem.SetValue(ShItemProps.kFilenameExists, "1");
                            // Folder items get the same existence flags as file items. Only
                            // kFilenameIsFolder and CatalogType set them apart.
                            folderItem.SetValue(ShItemProps.kFilenameIsFile, "1");
                            folderItem.SetValue(9002, "1");
                            folderItem.SetValue(ShItemProps.kFilenamePathExists, "0");
                            folderItem.SetValue(ShItemProps.kFilenameFileExists, "1");
                            fId = scanParams.Database.AddItem(folderItem, currentFolderStore.Id, currentFolderStore.Id);
                            if (scanParams.IsSync)
                            {
                                scanParams.SyncItemsAdded.Add(fId);
                            }
                            scanParams.IncrementFolders();
                        }
                        tempFolderStore = currentFolderStore.addChild(new TreeItem(fId, name, true));
                        // CombinePath(crumbs, i) is the path up to and including crumb i. This
                        // matches the key that later entries in this folder look up.
                        _pathToFolderDictionary.Add(CombinePath(crumbs, i), tempFolderStore);
                    }
                    currentFolderStore = tempFolderStore;
                }
            }

            var id = 0ul;
            if (scanParams.IsSync)
            {
                id = FindInCatalog(name, currentFolderStore.Id, scanParams);
            }
            PropertyList ritem = null;
            if (id != 0)
            {
                ritem = scanParams.Database.LoadItem(id);
                scanParams.SyncItemsTouched.Add(id);
            }
            if (id == 0)
            {
                ritem = new PropertyList();
                ritem.AddCommonInfo();
                ritem.AddFileInfo();
                ritem.CommonName = name;
                ritem.FileName = name;
            }
            var syncTracker = false;
            var comment = item.GetValue(ShItemProps.KeySummaryComment);
            // Without a sync, or when comments are not kept, the entry's comment always replaces
            // the stored one, even if it is empty; when they are kept, only a comment the archive
            // has replaces it.
            if (!scanParams.IsSync || !scanParams.KeepCommentsOnSync || !string.IsNullOrEmpty(comment))
            {
                ritem.SetValue(ShItemProps.KeySummaryComment, comment);
                syncTracker = true;
            }
            if (id != 0)
            {
                // See if a sync dirty is necessary
                if (!syncTracker)
                {
                    // A sync item with an unchanged comment is marked updated only if date, size
                    // or the 3008 field differ from the catalogue copy.
                    foreach (
                        var key in
                        new[]
                        {
                            ShItemProps.KeyFileDateModified, ShItemProps.KeyCoreItemFileSizeBytes, CGlobals.FileFlagsIndex
                        })
                    {
                        var cmp1 = ritem?.GetValue(key);
                        var cmp2 = item.GetValue(key);
                        if (string.Compare(cmp1, cmp2, StringComparison.InvariantCulture) != 0)
                        {
                            syncTracker = true;
                            break;
                        }
                    }
                }
                if (syncTracker)
                {
                    scanParams.SyncItemsUpdated.Add(id);
                }
            }
            ritem.SetValue(ShItemProps.KeyCoreItemFileSizeBytes, item.GetValue(ShItemProps.KeyCoreItemFileSizeBytes));
            ritem.SetValue(ShItemProps.KeyFileDateModified, item.GetValue(ShItemProps.KeyFileDateModified));
            ritem.SetValue(ShItemProps.KeyFileDateCreated, item.GetValue(ShItemProps.KeyFileDateCreated));
            ritem.SetValue(ShItemProps.KeyFileCrc32, item.GetValue(ShItemProps.KeyFileCrc32));
            ritem.SetValue(CGlobals.FileMD5Index, item.GetValue(CGlobals.FileMD5Index));
            // Entries without their own modified date take both dates from the archive file's
            // item.
            if (string.IsNullOrEmpty(item.GetValue(ShItemProps.KeyFileDateModified)))
            {
                // take the data from the archive file if it exists
                ritem.SetValue(ShItemProps.KeyFileDateModified, root.GetValue(ShItemProps.KeyFileDateModified));
                ritem.SetValue(ShItemProps.KeyFileDateCreated,
                    root.GetValue(ShItemProps.KeyFileDateCreated));
            }
            var isFolder = item.GetValue<int>(ShItemProps.kFilenameIsFolder) == 1;
            ritem.SetValue(ShItemProps.kFilenameIsFolder, isFolder ? "1" : "0");
            ritem.CatalogType = isFolder ? ListContents.kCatFolder : ListContents.kCatFile;
            ritem.SetValue(ShItemProps.kFilenameExists, "1");
            ritem.SetValue(ShItemProps.kFilenameIsFile, "1");
            ritem.SetValue(9002, "1");
            ritem.SetValue(ShItemProps.kFilenamePathExists, "0");
            ritem.SetValue(ShItemProps.kFilenameFileExists, "1");
            ritem.SetValue(CGlobals.FileFlagsIndex, item.GetValue(CGlobals.FileFlagsIndex));
            if (id == 0)
            {
                id = scanParams.Database.AddItem(ritem, currentFolderStore.Id, currentFolderStore.Id);
                if (scanParams.IsSync)
                {
                    scanParams.SyncItemsAdded.Add(id);
                }
                scanParams.IncrementFiles();
            }
            else
            {
                // An entry found in the catalogue during a sync is saved with its new values.
                scanParams.Database.UpdateItem(ritem);
            }
            // Size comes from the stored value, so an entry with no size counts as 0 in the folder
            // totals.
            currentFolderStore.addChild(new TreeItem(id, name, isFolder, ritem.GetValue<ulong>(ShItemProps.KeyCoreItemFileSizeBytes), null));
        }

        /// <summary>
        ///     Recursively go over the tree nodes to summarizes the folders sizes
        /// </summary>
        /// <param name="item">The node whose size is summarized</param>
        /// <param name="skipThis">Do not store the size of this node in the database</param>
        /// <param name="scanParams">The current scan parameters</param>
        /// <returns>The summarized size of the node</returns>
        private ulong UpdateFolderSizes(TreeItem item, bool skipThis, ScanParams scanParams)
        {
            if (item == null)
            {
                return 0;
            }
            foreach (var child in item.EnumChilds())
            {
                item.Size += child.Value.IsFolder ? UpdateFolderSizes(child.Value, false, scanParams) : child.Value.Size;
            }
            if (!skipThis && (item.IsFolder && item.Id > 0))
            {
                scanParams.Database.UpdateItemSize(item.Id, item.Size);
            }
            return item.Size;
        }

        /// <summary>
        /// Entry names are decoded with the configured OEM code page, or the current culture's OEM
        /// page when the setting is 0. This fits zips that store names in the DOS code page. An
        /// unknown code page falls back to the library's default encoding.
        /// </summary>
        private ZipFile CreateZipFileObjectWithEncoding(string path)
        {
            var codepage = Settings.ScanArchivesOemEncoding >  0
                ? Settings.ScanArchivesOemEncoding
                : CultureInfo.CurrentCulture.TextInfo.OEMCodePage;
            try
            {
                return new ZipFile(path, Encoding.GetEncoding(codepage));
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
            }
            return new ZipFile(path);
        }

        // Try to process it using the internal zip code, failed if exception occur.
        private bool ProcessFileZipInternal(string path, PropertyList item, ulong idItem, ulong idParent,
            ScanParams scanParam)
        {
            try
            {
                using (var treeItemRoot = new TreeItem(item.Id, Path.GetFileName(path), true))
                using (var zipFile = CreateZipFileObjectWithEncoding(path))
                {
                    // Each entry is converted into the same PropertyList shape that the grabber
                    // records produce, so ProcessArchiveEntry serves both paths.
                    foreach (var entry in zipFile.Entries)
                    {
                        var fileEntry = new PropertyList
                        {
                            FilePath = entry.FileName
                        };
                        fileEntry.SetValue(ShItemProps.KeySummaryComment, entry.Comment);
                        fileEntry.SetValue(ShItemProps.KeyCoreItemFileSizeBytes, entry.UncompressedSize);
                        fileEntry.SetValue(ShItemProps.KeyFileCrc32,
                            entry.Crc != 0 ? $"{(uint) entry.Crc:x8}" : string.Empty);
                        fileEntry.SetValue(ShItemProps.KeyFileDateModified, entry.LastModified);
                        fileEntry.SetValue(ShItemProps.KeyFileDateCreated, entry.CreationTime);
                        fileEntry.SetValue(ShItemProps.kFilenameIsFolder, entry.IsDirectory ? "1" : "0");
                        ProcessArchiveEntry(item, treeItemRoot, fileEntry, scanParam);
                        // A stop request ends the listing early. Sizes are still summed and the
                        // method still reports success.
                        if (scanParam.StopRequested)
                        {
                            break;
                        }
                    }
                    UpdateFolderSizes(treeItemRoot, true, scanParam);
                    item.CatalogType = CGlobals.ArchiveFileType;
                    return true;
                }
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
                return false;
            }
        }

        /// <summary>
        /// Returns the id of the first direct child of the parent whose name (field 3003) matches,
        /// ignoring case, or 0 if none does. Each child is loaded from the database, so the cost
        /// grows with the folder's size.
        /// </summary>
        private ulong FindInCatalog(string name, ulong idParent, ScanParams scanParams)
        {
            foreach (var value in scanParams.Database.ListChildsStrict(idParent, false))
            {
                var item = scanParams.Database.LoadItem(value);
                var nameComparison = string.Compare(name, item?.GetValue(w3Consts.W3_FIELD_FILE_NAME),
                    StringComparison.CurrentCultureIgnoreCase);
                if (nameComparison == 0)
                {
                    return value;
                }
            }
            return 0;
        }

        #endregion Methods

        #region From World

        /// <summary>
        /// Guesses the encoding of t. It looks in order for a byte-order mark, then a UTF-8 byte
        /// pattern, then zero bytes that suggest UTF-16, then a charset= or encoding= declaration,
        /// and falls back to the system ANSI code page. Only the first taster bytes are inspected,
        /// and 0 means all of them.
        /// </summary>
        public Encoding detectTextEncoding(string t, out string text, int taster = 1000)
        {
            var b = Encoding.Default.GetBytes(t);

            //////////// First check the low hanging fruit by checking if a
            //////////// BOM/signature exists (sourced from http://www.unicode.org/faq/utf_bom.html#bom4)
            if (b.Length >= 4 && b[0] == 0x00 && b[1] == 0x00 && b[2] == 0xFE && b[3] == 0xFF)
            {
                text = Encoding.GetEncoding("utf-32BE").GetString(b, 4, b.Length - 4);
                return Encoding.GetEncoding("utf-32BE");
            } // UTF-32BE
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xFE && b[2] == 0x00 && b[3] == 0x00)
            {
                text = Encoding.UTF32.GetString(b, 4, b.Length - 4);
                return Encoding.UTF32;
            } // UTF-32LE
            if (b.Length >= 2 && b[0] == 0xFE && b[1] == 0xFF)
            {
                text = Encoding.BigEndianUnicode.GetString(b, 2, b.Length - 2);
                return Encoding.BigEndianUnicode;
            } // UTF-16BE
            if (b.Length >= 2 && b[0] == 0xFF && b[1] == 0xFE)
            {
                text = Encoding.Unicode.GetString(b, 2, b.Length - 2);
                return Encoding.Unicode;
            } // UTF-16LE
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
            {
                text = Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8;
            } // UTF-8
            if (b.Length >= 3 && b[0] == 0x2B && b[1] == 0x2F && b[2] == 0x76)
            {
                text = Encoding.UTF7.GetString(b, 3, b.Length - 3);
                return Encoding.UTF7;
            } // UTF-7
            //////////// If the code reaches here, no BOM/signature was found, so now
            //////////// we need to 'taste' the file to see if can manually discover
            //////////// the encoding. A high taster value is desired for UTF-8
            if (taster == 0 || taster > b.Length)
            {
                taster = b.Length; // Taster size can't be bigger than the filesize obviously.
            }

            // Some text files are encoded in UTF8, but have no BOM/signature. Hence
            // the below manually checks for a UTF8 pattern. This code is based off
            // the top answer at: http://stackoverflow.com/questions/6555015/check-for-invalid-utf8
            // For our purposes, an unnecessarily strict (and terser/slower)
            // implementation is shown at: http://stackoverflow.com/questions/1031645/how-to-detect-utf-8-in-plain-c
            // For the below, false positives should be exceedingly rare (and would
            // be either slightly malformed UTF-8 (which would suit our purposes
            // anyway) or 8-bit extended ASCII/UTF-16/32 at a vanishingly long shot).
            var i = 0;
            var utf8 = false;
            // The loop stops 4 bytes short of taster, so the multi-byte checks never read past the
            // array. Input of 4 bytes or fewer is never tested as UTF-8.
            while (i < taster - 4)
            {
                if (b[i] <= 0x7F)
                {
                    i += 1;
                    continue;
                } // If all characters are below 0x80, then it is valid UTF8, but UTF8 is not 'required' (and therefore the text is more desirable to be treated as the default codepage of the computer). Hence, there's no "utf8 = true;" code unlike the next three checks.
                if (b[i] >= 0xC2 && b[i] <= 0xDF && b[i + 1] >= 0x80 && b[i + 1] < 0xC0)
                {
                    i += 2;
                    utf8 = true;
                    continue;
                }
                if (b[i] >= 0xE0 && b[i] <= 0xF0 && b[i + 1] >= 0x80 && b[i + 1] < 0xC0 && b[i + 2] >= 0x80 &&
                    b[i + 2] < 0xC0)
                {
                    i += 3;
                    utf8 = true;
                    continue;
                }
                if (b[i] >= 0xF0 && b[i] <= 0xF4 && b[i + 1] >= 0x80 && b[i + 1] < 0xC0 && b[i + 2] >= 0x80 &&
                    b[i + 2] < 0xC0 && b[i + 3] >= 0x80 && b[i + 3] < 0xC0)
                {
                    i += 4;
                    utf8 = true;
                    continue;
                }
                utf8 = false;
                break;
            }
            if (utf8)
            {
                text = Encoding.UTF8.GetString(b);
                return Encoding.UTF8;
            }

            // The next check is a heuristic attempt to detect UTF-16 without a BOM.
            // We simply look for zeroes in odd or even byte places, and if a certain
            // threshold is reached, the code is 'probably' UF-16.          
            var threshold = 0.1; // proportion of chars step 2 which must be zeroed to be diagnosed as utf-16. 0.1 = 10%
            var count = 0;
            for (var n = 0; n < taster; n += 2)
            {
                if (b[n] == 0)
                {
                    count++;
                }
            }
            // The count is divided by all taster bytes, not by the half that was sampled. So more
            // than 10% of all bytes must be zero at even positions.
            if ((double) count/taster > threshold)
            {
                text = Encoding.BigEndianUnicode.GetString(b);
                return Encoding.BigEndianUnicode; // (utf-16BE)
            }
            count = 0;
            for (var n = 1; n < taster; n += 2)
            {
                if (b[n] == 0)
                {
                    count++;
                }
            }
            if ((double) count/taster > threshold)
            {
                text = Encoding.Unicode.GetString(b);
                return Encoding.Unicode;
            } // (utf-16LE)

            for (var n = 0; n < taster - 9; n++)
            {
                if (((b[n + 0] == 0x63 || b[n + 0] == 0x43) && // c
                     (b[n + 1] == 0x68 || b[n + 1] == 0x48) && // h
                     (b[n + 2] == 0x61 || b[n + 2] == 0x41) && // a
                     (b[n + 3] == 0x72 || b[n + 3] == 0x52) && // r
                     (b[n + 4] == 0x73 || b[n + 4] == 0x53) && // s
                     (b[n + 5] == 0x65 || b[n + 5] == 0x45) && // e
                     (b[n + 6] == 0x74 || b[n + 6] == 0x54) && // t
                     (b[n + 7] == 0x3d)) || (((b[n + 0] == 0x65 || b[n + 0] == 0x45) && // e
                                              (b[n + 1] == 0x6e || b[n + 1] == 0x4e) && // n
                                              (b[n + 2] == 0x63 || b[n + 2] == 0x43) && // c
                                              (b[n + 3] == 0x6F || b[n + 3] == 0x4F) && // o
                                              (b[n + 4] == 0x64 || b[n + 4] == 0x44) && // d
                                              (b[n + 5] == 0x69 || b[n + 5] == 0x49) && // i
                                              (b[n + 6] == 0x6e || b[n + 6] == 0x4E) && // n
                                              (b[n + 7] == 0x67 || b[n + 7] == 0x47) && (b[n + 8] == 0x3d)))) // g =
                {
                    // Skips past "charset=" (8 bytes) or "encoding=" (9 bytes), and then past one
                    // opening quote if present.
                    if (b[n + 0] == 0x63 || b[n + 0] == 0x43)
                    {
                        n += 8;
                    }
                    else
                    {
                        n += 9;
                    }
                    if (b[n + 0] == 0x22 || b[n + 0] == 0x27)
                    {
                        n++;
                    }
                    var oldn = n;
                    // The name is taken while its characters are letters, digits, '-' or '_'. For
                    // example, "utf-8" in charset="utf-8".
                    for (; n < taster &&
                           ((b[n] == 0x5F) || (b[n] == 0x2d) || (b[n] >= 0x30 && b[n] <= 0x39) ||
                            (b[n] >= 0x61 && b[n] <= 0x7A) ||
                            (b[n] >= 0x41 && b[n] <= 0x5A)); n++)
                    {
                    }
                    var nb = new byte[n - oldn];
                    Array.Copy(b, oldn, nb, 0, n - oldn);
                    try
                    {
                        var internalEnc = Encoding.ASCII.GetString(nb);
                        text = Encoding.GetEncoding(internalEnc).GetString(b);
                        return Encoding.GetEncoding(internalEnc);
                    }
                    catch
                    {
                        // An unknown name from Encoding.GetEncoding stops the search and falls
                        // through to the default code page.
                        break;
                    }
                }
            }

            // If all else fails, the encoding is probably (though certainly not
            // definitely) the user's local codepage! One might present to the user a
            // list of alternative encodings as shown here: http://stackoverflow.com/questions/8509339/what-is-the-most-common-encoding-of-each-language
            // A full list can be found using Encoding.GetEncodings();
            text = Encoding.Default.GetString(b);
            return Encoding.Default;
        }

        #endregion From World
    }
}
