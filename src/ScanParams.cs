using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using jalriRen.pellaNix;
using System.Threading;

namespace jalriRen
{
    /// <summary>
    /// Shared state of one scan or sync run, read by the worker and the progress window, which is
    /// why the counters are updated with Interlocked.
    /// </summary>
    internal class ScanParams : IDisposable
    {
        public enum ErrorCodes
        {
            NoError,             // ошибок не было
            CantOpenCatalog,     // не получается открыть каталог
            CantAddRootItem,     // не получается добавить в каталог корневую запись
            CantSyncRoot,        // не получается синхронизировать и каталог не обновлен
            LockFileExists,      // при попытке работы нашли lock-file и получается, что каталог используется в другом процессе
            CancelledByUser,     // прервали работу пользователем
            WindowsShutDown,     // пришел сигнал от ОС для выключения ПК
            UnhandledException,  // поймали исключение, которое отловить по-умолчанию не получилось. Попытка залогировать произошедшее
            SuccessfulCompletion // the run ended well
        }
        public enum TransactActions
        {
            Commit,
            Rollback
        }
        public Guid Guid;
        public ErrorCodes ErrorCode;              // код ошибки
        public TransactActions TransactAction;    // нужно ли запускать транзакции
        // process start folder
        public ulong IdParentDecent;       // non-strict. When we go through directories, all directories are possible parent ones
        // parent directories
        public ulong IdParentStrict;  // Strict. We add there real object which already was been added
        public ulong IdAddedRoot;
        // sync folder
        public ulong IdSyncRoot;         // root debug for synchronisation
        public bool KeepCommentsOnSync;  // whether keep the comments or let them be updated from the file
        private string _scanLockFilePath = string.Empty;
        /// <summary>
        /// Built lazily from the catalog file path and cached; stays empty until a catalog file is
        /// set.
        /// </summary>
        public string ScanlockFilename
        {
            get
            {
                if (string.IsNullOrEmpty(_scanLockFilePath) && !string.IsNullOrEmpty(CatalogFile))
                {
                    _scanLockFilePath = CatalogFile + ".scanlock";
                }
                return _scanLockFilePath;
            }
        }
        // 1 - whether it is directory sync
        public bool IsSync;
        public readonly List<ulong> SyncItemsUpdated = new List<ulong>();
        public readonly List<ulong> SyncItemsTouched = new List<ulong>();
        public readonly List<ulong> SyncItemsAdded = new List<ulong>();
        public readonly List<ulong> SyncItemsDeleted = new List<ulong>();
        // 2 - whether it is a simple scan
        public bool IsScan;
        public int FilesCount;            // added files count
        public int FilesTotal;            // total files count
        public volatile int Pictures;
        public int Files;
        public int Folders;
        public int Music;
        public int Videos;
        public int Archives;
        public volatile bool StopRequested;           // user has asked to stop
        public bool IsFile;                           // is it a simple file
        public bool IsRoot;                           // whether it is a real root
        public bool IsRootDetected;                   // is it a root ?
        public readonly Translation Translation = new Translation();   // необходим для отчета о проделанной работе
        public string LastThumbnailPath = string.Empty;
        public Image LastThumbnailImage;
        private readonly object _locker = new object();   // мониторим переменные класса
        public long DiskNumber;
        public ulong IdLocation;                      // location id
        public MainWnd ProgressWnd;
        public readonly w3Db Database = new w3Db();
        public string LastProcessedFilename = "";     // last filename
        public string CatalogFile = "";               // catalog file path
        public string CatalogPath = "";               // catalog path
        public readonly List<string> TempFilesToDelete = new List<string>();
        public string PathToScan = "";                 // for user - catalog path or root path
        public string NewRootPath = "";                // if scanning to catalog - catalog path else - root path
        public bool IsRootOfFileBranch;
        public string SubLocation = "";
        public string NewRootName = "";
        public readonly DateTime StartTime;
        public ScanParams()
        {
            ErrorCode = ErrorCodes.NoError;
            TransactAction = TransactActions.Commit;
            IdParentDecent = 1;
            Guid = Guid.NewGuid();
            Pictures = 0;
            Files = 0;
            Folders = 0;
            Music = 0;
            Videos = 0;
            Archives = 0;
            FilesCount = 0;
            // Starts at 1, not 0, so progress and remaining-time math never divide by a zero
            // total.
            FilesTotal = 1;
            StartTime = DateTime.Now;
        }

        public void IncrementFilesTotal()
        {
            Interlocked.Increment(ref FilesTotal);
        }

        public void IncrementFilesCount()
        {
            Interlocked.Increment(ref FilesCount);
        }

        public void IncrementPictures()
        {
            Interlocked.Increment(ref Pictures);
        }
        public void IncrementFiles()
        {
            Interlocked.Increment(ref Files);
        }

        public void IncrementFolders()
        {
            Interlocked.Increment(ref Folders);
        }

        public void IncrementMusic()
        {
            Interlocked.Increment(ref Music);
        }

        public void IncrementVideo()
        {
            Interlocked.Increment(ref Videos);
        }

        public void IncrementArchives()
        {
            Interlocked.Increment(ref Archives);
        }

        /// <summary>
        /// The caller keeps ownership of the passed image; a private clone is stored and the
        /// previous one disposed under the lock.
        /// </summary>
        public void SetLastThumbnail(Image img, string path)
        {
            lock (_locker)
            {
                if (LastThumbnailImage != null)
                {
                    LastThumbnailImage.Dispose();
                }
                LastThumbnailImage = null;
                LastThumbnailImage = PictureHelper.CloneImage(img);
                LastThumbnailPath = path;
            }
        }

        public bool LastThumbnailPathChanged(string path)
        {
            lock (_locker)
            {
                return string.Compare(path, LastThumbnailPath, StringComparison.CurrentCulture) != 0;
            }
        }

        public void GetLastThumbnail(out Image thumbnail, out string thumbnailPath)
        {
            lock (_locker)
            {
                // Returns a clone so the caller may dispose it while the worker replaces the
                // stored one.
                thumbnail = LastThumbnailImage != null ? PictureHelper.CloneImage(LastThumbnailImage) : null;
                thumbnailPath = LastThumbnailPath;
            }
        }

        /// <summary>
        /// Returns the shared instance, not a copy; it can be disposed by the next SetLastThumbnail
        /// call.
        /// </summary>
        public Image GetLastThumbnail()
        {
            lock (_locker)
            {
                return LastThumbnailImage;
            }
        }

        public void Dispose()
        {
            if (LastThumbnailImage != null)
            {
                LastThumbnailImage.Dispose();
            }
        }

        public TimeSpan ElapsedTime()
        {
            return DateTime.Now - StartTime;
        }
        public TimeSpan RemainingTime()
        {
            // No files processed yet means no rate to extrapolate from.
            if (FilesCount == 0)
            {
                return TimeSpan.Zero;   
            }
            var passedTime = ElapsedTime().TotalSeconds;
            // Average seconds per file times all files, minus time spent. Example: 100 of 400
            // files in 50 s gives 400*0.5-50 = 150 s left.
            var remainingSeconds = FilesTotal*(passedTime/FilesCount) - passedTime;
            if (remainingSeconds < 0)
            {
                remainingSeconds = 0;
            }
            // Estimates over 10 days are treated as unreliable and shown as zero.
            if (remainingSeconds > 10*24*3600)       // 10 days
            {
                remainingSeconds = 0;
            }
            return TimeSpan.FromSeconds(remainingSeconds);
        }
    }
}
