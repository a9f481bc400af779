/*
 * Shows a progress window for a disk scan or sync that a background DiskScanner runs, and both
 * sides share one ScanParams object. On Load, LoadScanParams reads the catalogue path and a JSON
 * settings file from the command line, opens or creates the catalogue, applies theme, translation,
 * owner window and position, and builds the scanner. On Shown, a lock file is written, the scanner
 * thread starts and a 500 ms timer begins copying counters, the current path, times and the latest
 * thumbnail from ScanParams into the controls. Closing pauses the scanner and asks whether to keep
 * or roll back the work, then only requests a stop; the window really closes when the scanner's
 * ThreadFinished handler notifies the owner, deletes the lock and calls SafeFormClose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace jalriRen
{
    /// <summary>
    /// Progress form for one scanner run; it builds the DiskScanner itself and is the only place
    /// that starts it.
    /// </summary>
    internal class MainWnd : ThreadSafeForm
    {
        #region fields and imports

        /// <summary>
        /// Positions in the array from Environment.GetCommandLineArgs; the values count up from 0,
        /// so ParamThisFilename is 0, ParamCatalogFile is 1 and ParamSettingsFile is 2, which are
        /// the indices LoadScanParams reads.
        /// </summary>
        private enum CommandLineParams
        {
            ParamThisFilename,
            ParamCatalogFile,
            ParamSettingsFile,
            ParentDecent,
            ParamPathToScan,
            ParamHwndOwner,
            ParamTop,
            ParamLeft,
            ParamWidth,
            ParamHeight,
            ParamColor,
            ParamTranslation,
            ParamCommandsCount
        }

        /// <summary>
        /// Null until LoadScanParams succeeds, and set back to null by SafeFormClose; OnFormClosing
        /// treats null as "nothing left to stop".
        /// </summary>
        private DiskScanner _diskScanner;
        /// <summary>
        /// State shared with the scanner thread: the scanner fills counters, paths and error codes,
        /// and this form reads them on each timer tick and writes the transaction choice back.
        /// </summary>
        private readonly ScanParams _scanParams = new ScanParams();
        /// <summary>
        /// Volatile because SafeSetThumbnail and SafeSetCaption read it on the calling thread
        /// before marshalling, while SafeFormClose and OnFormClosing set it on the UI thread.
        /// </summary>
        private volatile bool _closed;
        /// <summary>
        /// Environment.TickCount stamps that throttle thumbnail (1000 ms) and caption (500 ms)
        /// updates.
        /// </summary>
        private int _lastThumbnailUpdateTime;
        private int _lastFileUpdateTime;
        /// <summary>
        /// Raw handle of the owner window from the settings JSON; 0 means no owner, and
        /// MainWnd_Resize then does nothing.
        /// </summary>
        private int _hwndOwner;
        /// <summary>
        /// Set once the hint text has been built, so the hint is computed only on the first tick
        /// after the root is detected.
        /// </summary>
        private bool _smartHintTextSet;
        /// <summary>
        /// Guards MainWnd_Shown so that scanning is started only once even if Shown fires again.
        /// </summary>
        private bool _formShown;
        /// <summary>
        /// Message id from RegisterWindowMessage, sent to the owner when the scanner thread ends.
        /// </summary>
        private uint _messageDialogEnd;
        /// <summary>
        /// Path of the thumbnail now on screen; the timer passes it to LastThumbnailPathChanged to
        /// decide whether a new picture must be loaded.
        /// </summary>
        private string _lastThumbnailPath;
        /// <summary>
        /// Set when parameters or startup fail; both Shown handlers close the window when it is
        /// true.
        /// </summary>
        private bool _shouldClose;

        /// <summary>
        /// Index for SetWindowLong that sets the owner of a top-level window.
        /// </summary>
        private const int GWL_HWNDPARENT = -8;

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        public static extern int SendMessage(
            IntPtr hWnd, // handle to destination window
            Int32 wMsg, // message
            IntPtr wParam, // first message parameter
            IntPtr lParam // second message parameter
        );

        #endregion

        #region constructors and destructors

        /// <summary>
        /// The wait cursor stays until MainWnd_Shown sets it back to the default.
        /// </summary>
        public MainWnd()
        {
            _hwndOwner = 0;
            Cursor.Current = Cursors.WaitCursor;
            InitializeComponent();
            // Any process that registers the same string gets the same message id, so the owner
            // window can recognise the end-of-scan notice.
            _messageDialogEnd = RegisterWindowMessage("{026AAB7D-905C-4390-8E64-909031D46872}");
            // A second Shown handler next to MainWnd_Shown; both check _shouldClose set by a
            // failed LoadScanParams.
            Shown += (sender, args) =>
            {
                if (_shouldClose) Close();
            };
        }

        #endregion

        #region private methods

        /// <summary>
        ///     Delete scanlock file before closing the window
        /// </summary>
        private void SafeDeleteLockFile()
        {
            // The lock is removed only when its guid equals this run's guid, so a lock that
            // another run wrote over ours is left in place. A missing file or unreadable guid ends
            // in the catch and is only logged.
            try
            {
                var json = new SimpleJson();
                if (json.ReadFromFile(_scanParams.ScanlockFilename) &&
                    new Guid(json.Get("guid")) == _scanParams.Guid)
                    System.IO.File.Delete(_scanParams.ScanlockFilename);
            }
            catch (Exception e)
            {
                Logger.WriteLine(e, Logger.Levels.CriticalError);
            }
        }

        /// <summary>
        ///     Stop updating the UI when the synchronization finished
        /// </summary>
        /// <param name="bSuccess"></param>
        private void OnSyncFinished(bool bSuccess)
        {
            // Only the UI refresh stops here; the form stays open until ThreadFinished arrives.
            updateUiTimer.Stop();
        }

        /// <summary>
        ///     Close the form when the scanner stopped
        /// </summary>
        /// <param name="bSuccess"></param>
        private void OnThreadFinished(bool bSuccess)
        {
            updateUiTimer.Stop();
            // SendMessage blocks until the owner has handled the registered message, so the owner
            // hears of the end before the lock is deleted and the form closes.
            if (Owner != null) SendMessage(Owner.Handle, (int)_messageDialogEnd, IntPtr.Zero, IntPtr.Zero);
            SafeDeleteLockFile();
            SafeFormClose();
        }

        /// <summary>
        ///     Close the form, call from a secondary thread
        /// </summary>
        private void SafeFormClose()
        {
            // The _closed check makes repeated calls harmless; the work runs once, on the UI
            // thread after Invoke.
            if (_closed) return;
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(SafeFormClose));
                return;
            }
            _closed = true;
            // The scanner is dropped before Close, so OnFormClosing finds it null, allows the
            // close and shows no stop dialog.
            _diskScanner.RequestStop();
            _diskScanner = null;
            Close();
        }

        /// <summary>
        /// Scales an image down to fit maxWidth×maxHeight, keeping its aspect ratio, and never
        /// scales it up. An image that already fits is returned as the same instance, which callers
        /// compare against to know whether to dispose. Example: 316×111 into 158×111 gives fw=0.5,
        /// fh=1.0, f=0.5, so the result is 158×55. Errors are logged and give null.
        /// </summary>
        private static Image ResizeImage(Image img, int maxWidth, int maxHeight)
        {
            if (img == null)
                return null;
            try
            {
                if (img.Width <= maxWidth && img.Height <= maxHeight)
                    return img;
                var fw = (double)maxWidth / img.Width;
                var fh = (double)maxHeight / img.Height;
                var f = Math.Min(fw, fh);
                var iw = (int)(img.Width * f);
                var ih = (int)(img.Height * f);
                var thumb = new Bitmap(iw, ih);
                using (var gr = Graphics.FromImage(thumb))
                    gr.DrawImage(img, 0, 0, iw, ih);
                return thumb;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e, Logger.Levels.CriticalError);
                return null;
            }
        }

        /// <summary>
        ///     Update the thumbnail
        /// </summary>
        private void SafeSetThumbnail()
        {
            // Can be called from any thread. The check and the throttle run before Invoke, so
            // calls within 1000 ms of the last update return without touching the UI thread; the
            // int subtraction keeps working across the TickCount wrap as long as arithmetic is
            // unchecked.
            if (_closed) return;
            var iCurrentTime = System.Environment.TickCount;
            if (iCurrentTime - _lastThumbnailUpdateTime < 1000) return;
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SafeSetThumbnail()));
                return;
            }

            try
            {
                // The stamp is taken before loading, so a failing image still waits a full second
                // before the next try.
                _lastThumbnailUpdateTime = iCurrentTime;

                Image image = null;
                _scanParams.GetLastThumbnail(out image, out _lastThumbnailPath);
                var imageResized = ResizeImage(image, picThumb.Width, picThumb.Height);
                // The picture shown before is released, and so is the scanner's copy once it
                // was scaled down.
                if (imageResized != null)
                {
                    var shown = picThumb.Image;
                    picThumb.Image = imageResized;
                    shown?.Dispose();
                }
                if (imageResized != image)
                    image?.Dispose();
            }
            catch (Exception e)
            {
                Logger.WriteLine(e, Logger.Levels.CriticalError);
            }
        }

        /// <summary>
        /// Public entry point that runs the same throttled, thread-marshalled update.
        /// </summary>
        public void ShowThumbnail()
        {
            SafeSetThumbnail();
        }

        /// <summary>
        ///     Update caption, call from a secondary thread
        /// </summary>
        /// <param name="caption">text to show as caption</param>
        private void SafeSetCaption(string caption)
        {
            // Same pattern as SafeSetThumbnail with a 500 ms throttle; calls inside the window are
            // dropped, not queued.
            if (_closed) return;
            var iCurrentTime = System.Environment.TickCount;
            if (iCurrentTime - _lastFileUpdateTime < 500) return;
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SafeSetCaption(caption)));
                return;
            }
            _lastFileUpdateTime = iCurrentTime;
            // Long paths keep their first 10 and last 80 characters: a 120-character path shows as
            // 10 + "..." + 80 = 93 characters. Paths of 90 characters or fewer are shown whole.
            if (caption.Length > 90)
                lbPath.Text = caption.Substring(0, 10) + "..." + caption.Substring(caption.Length - 80);
            else
                lbPath.Text = caption;
        }

        /// <summary>
        /// Public entry point; the scanner can call it from its own thread because SafeSetCaption
        /// marshals to the UI thread.
        /// </summary>
        public void SetCurrentPath(string path)
        {
            SafeSetCaption(path);
        }

        #endregion

        #region form events

        /// <summary>
        /// Runs for every close request, including the Stop button and the Close calls from
        /// SafeFormClose and MainWnd_Shown.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // These four codes are expected endings, and NoError is a run still going, so any other
            // code is reported as an internal error before closing. A failure to show the message
            // is ignored so that closing still proceeds.
            if (_scanParams.ErrorCode != ScanParams.ErrorCodes.NoError &&
                _scanParams.ErrorCode != ScanParams.ErrorCodes.CancelledByUser &&
                _scanParams.ErrorCode != ScanParams.ErrorCodes.WindowsShutDown &&
                _scanParams.ErrorCode != ScanParams.ErrorCodes.SuccessfulCompletion &&
                _scanParams.ErrorCode != ScanParams.ErrorCodes.LockFileExists)
                try
                {
                    var szMessage = _scanParams.Translation.Translate(Properties.Resources.InternalErrorOccurred).Replace("%1", "{0}");
                    MessageBox.Show(this, string.Format(szMessage, "" + _scanParams.ErrorCode),
                                    _scanParams.Translation.Translate(Properties.Resources.Error), MessageBoxButtons.OK,
                                    MessageBoxIcon.Hand);
                }
                catch (Exception)
                {
                }
            // With no scanner, or one whose thread has ended, the close goes ahead at once; this
            // is the path taken when SafeFormClose has set _diskScanner to null.
            if (_diskScanner == null || !_diskScanner.IsAlive())
            {
                e.Cancel = false;
                _scanParams.TransactAction = ScanParams.TransactActions.Commit;
                return;
            }
            // The scanner is paused while the user decides, and every path below that leaves the
            // method ends with Continue so that it is never left paused.
            _diskScanner.Pause();
            base.OnFormClosing(e);
            // At shutdown there is no dialog: the work is committed, a stop is requested and the
            // form is allowed to close.
            if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                e.Cancel = false;
                _closed = true;
                _scanParams.TransactAction = ScanParams.TransactActions.Commit;
                _scanParams.ErrorCode = ScanParams.ErrorCodes.WindowsShutDown;
                _diskScanner.RequestStop();
                _diskScanner.Continue();
                return;
            }

            // Yes keeps the work (Commit), No rolls it back, and any other answer keeps scanning
            // with e.Cancel set.
            var dlg = new DlgSuspendOrStopScan(BackColor, btnStop.BackColor, _scanParams.Translation, _scanParams.IsSync);
            var res = dlg.ShowDialog(this);
            dlg.Dispose();
            if (DialogResult.Yes == res)
            {
                _scanParams.TransactAction = ScanParams.TransactActions.Commit;
                _scanParams.ErrorCode = ScanParams.ErrorCodes.CancelledByUser;
                e.Cancel = false;
                Cursor.Current = Cursors.WaitCursor;
            }
            else if (DialogResult.No == res)
            {
                _scanParams.TransactAction = ScanParams.TransactActions.Rollback;
                _scanParams.ErrorCode = ScanParams.ErrorCodes.CancelledByUser;
                e.Cancel = false;
                Cursor.Current = Cursors.WaitCursor;
            }
            else
            {
                _scanParams.TransactAction = ScanParams.TransactActions.Commit;
                e.Cancel = true;
            }
            // Even after Yes or No the close is cancelled here; the scanner is only asked to stop,
            // and the form closes later through OnThreadFinished and SafeFormClose. The marquee
            // bar and disabled Stop button show that the stop is under way.
            if (!e.Cancel)
            {
                _scanParams.ErrorCode = ScanParams.ErrorCodes.CancelledByUser;
                e.Cancel = true;
                _diskScanner.RequestStop();
                btnStop.Enabled = false;
                progressBar.Style = ProgressBarStyle.Marquee;
            }
            _diskScanner.Continue();
        }

        /// <summary>
        /// Goes through OnFormClosing, so the user is asked before anything stops.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Zero gives "-". From one hour up, hours are floored and grouped: 3725 s gives "1:02:05".
        /// Below one hour only minutes and seconds are shown: 125 s gives "2:05".
        /// </summary>
        private string FormatTimeSpan(TimeSpan span)
        {
            if (span.TotalSeconds == 0.0)
                return "-";
            if (span.TotalHours >= 1.0)
                return string.Format("{0:N0}:{1:D2}:{2:D2}", Math.Floor(span.TotalHours), span.Minutes, span.Seconds);
            return string.Format("{0}:{1:D2}", span.Minutes, span.Seconds);
        }

        /// <summary>
        /// Polls ScanParams every 500 ms on the UI thread. The three try blocks are separate, so a
        /// thumbnail failure does not stop the counters, and a counter failure does not stop the
        /// hint.
        /// </summary>
        private void UpdateUiTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_scanParams.LastThumbnailPathChanged(_lastThumbnailPath))
                    SafeSetThumbnail();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }
            try
            {
                string szText = _scanParams.LastProcessedFilename;
                // Same 10 + "..." + 80 cut as SafeSetCaption.
                if (szText.Length > 90)
                    lbPath.Text = szText.Substring(0, 10) + "..." + szText.Substring(szText.Length - 80);
                else
                    lbPath.Text = szText;
                tbProgressText.Text = _scanParams.Translation.TranslateAndFormatString(Properties.Resources.ItemsProcessed, string.Format("{0:N0}", _scanParams.FilesCount),
                    string.Format("{0:N0}", _scanParams.FilesTotal));
                tbPictures.Text = string.Format("{0:N0}", _scanParams.Pictures);
                tbFiles.Text = string.Format("{0:N0}", _scanParams.Files);
                tbFolders.Text = string.Format("{0:N0}", _scanParams.Folders);
                tbArchives.Text = string.Format("{0:N0}", _scanParams.Archives);
                tbAudio.Text = string.Format("{0:N0}", _scanParams.Music);
                tbVideo.Text = string.Format("{0:N0}", _scanParams.Videos);
                // Maximum is set first, and Value only when it fits, because a Value above Maximum
                // makes the ProgressBar throw.
                progressBar.Maximum = _scanParams.FilesTotal;
                if (_scanParams.FilesCount <= progressBar.Maximum)
                    progressBar.Value = _scanParams.FilesCount;
                tbElapsed.Text = FormatTimeSpan(_scanParams.ElapsedTime());
                tbRemaining.Text = FormatTimeSpan(_scanParams.RemainingTime());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }
            // The hint waits for IsRootDetected, since the disk-or-folder wording depends on
            // IsRoot. Sync runs name NewRootPath and scans name PathToScan.
            if (!_smartHintTextSet && _scanParams.IsRootDetected)
            {
                try
                {
                    // The flag is set before the work, so a failure falls back to the generic text
                    // once and is not retried on later ticks.
                    _smartHintTextSet = true;
                    string szTextToTranslate = _scanParams.Translation.TranslateAndFormatString(_scanParams.IsRoot ? Properties.Resources.ScanningDisk : Properties.Resources.ScanningFolder,
                        VolumeHelper.PathAddBackslash(_scanParams.IsSync ? _scanParams.NewRootPath : _scanParams.PathToScan));
                    // The translated text carries <b> tags that a Label would show literally, so
                    // they are removed.
                    smartHint.Text = szTextToTranslate.Replace("<b>", "").Replace("</b>", "");
                }
                catch (Exception ex)
                {
                    smartHint.Text = _scanParams.Translation.Translate(Properties.Resources.ScanningIsInProgress);
                    Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }
            }
        }

        /// <summary>
        /// Returns false only when a lock from another jalriRen run exists and the user does not
        /// confirm with OK; that run then ends with LockFileExists and Rollback. Otherwise it
        /// writes this run's lock with its guid and returns true, and also returns true when locks
        /// are disabled in Settings.
        /// </summary>
        private bool CheckAndCreateScanlock()
        {
            if (!Settings.ScanlockFileEnabled)
                return true;
            Logger.WriteLine("[CheckAndCreateScanlock] Started", Logger.Levels.DebugMessage);

            var json = new SimpleJson();
            // An existing file counts as a lock only when its reason is "jalriRen". Any other file
            // at that path is overwritten below without asking.
            if (System.IO.File.Exists(_scanParams.ScanlockFilename) &&
                json.ReadFromFile(_scanParams.ScanlockFilename) && string.Compare(json.Get("reason"), "jalriRen", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                var szDate = json.Get("date");
                var szComputer = json.Get("computer");
                var szUser = json.Get("user");
                try
                {
                    // A stored date that will not parse is shown as "unknown" instead of stopping
                    // the check.
                    var dt = DateTime.Parse(szDate);
                    szDate = dt.ToLongDateString() + " " + dt.ToLongTimeString();
                }
                catch (Exception)
                {
                    szDate = "unknown";
                }
                var szMessage = string.Format(_scanParams.Translation.Translate(Properties.Resources.CatalogFileIsLockedText).Replace("\\n","\n"), _scanParams.CatalogFile, szComputer, szUser, szDate);
                var dlg = new DlgCatalogFileLocked(BackColor, btnStop.BackColor, _scanParams.Translation)
                {
                    Filename = _scanParams.CatalogFile,
                    Computer = szComputer,
                    Date = szDate,
                    User = szUser
                };
                var res = dlg.ShowDialog(this);
                if (res != DialogResult.OK)
                {
                    _scanParams.ErrorCode = ScanParams.ErrorCodes.LockFileExists;
                    _scanParams.TransactAction = ScanParams.TransactActions.Rollback;
                    Logger.WriteLine("[CheckAndCreateScanlock] Operation cancelled, return false", Logger.Levels.DebugMessage);
                    return false;
                }
            }
            // Written after the check, also when the user chose to override an existing lock, so
            // the file now carries this run's guid for SafeDeleteLockFile.
            json.Set("date", StringConverter.ToDbString(DateTime.Now));
            json.Set("computer", Environment.MachineName);
            json.Set("user", Environment.UserName);
            json.Set("guid", _scanParams.Guid.ToString());
            json.Set("reason", "jalriRen");
            json.WriteToFile(_scanParams.ScanlockFilename);
            Logger.WriteLine("[CheckAndCreateScanlock] Done, return true", Logger.Levels.DebugMessage);

            return true;
        }

        /// <summary>
        ///     Load scanning parameters from the command line
        /// </summary>
        /// <param name="args">command line arguments</param>
        private void LoadScanParams(string[] args)
        {
            // Errors thrown below are shown to the user and set _shouldClose, so the window closes
            // on Shown instead of scanning.
            Logger.WriteLine("[LoadScanParams] Started", Logger.Levels.DebugMessage);
            try
            {
                // Lets code that holds ScanParams reach this window.
                _scanParams.ProgressWnd = this;

                //after the program itself there should be a catalog file and a settings file
                if (args.Length != 3)
                    throw new ArgumentException(_scanParams.Translation.Translate(Properties.Resources.WrongNumberOfArgumentsPassed));
                // GetCommandLineArgs puts the executable path at index 0, so the three arguments
                // are program, catalog file and settings file.
                _scanParams.CatalogFile = args[(int)CommandLineParams.ParamCatalogFile];
                if (!System.IO.File.Exists(_scanParams.CatalogFile))
                    throw new ArgumentException(string.Format(_scanParams.Translation.Translate(Properties.Resources.CatalogFileDoesNotExist), _scanParams.CatalogFile));

                Logger.WriteLine("[LoadScanParams] Trying to open the catalog file", Logger.Levels.DebugMessage);
                // A new catalogue is an empty file: it gets its tables before it is opened.
                var isNewCatalog = new System.IO.FileInfo(_scanParams.CatalogFile).Length == 0;
                // When CreateDatabase fails on a new catalogue, OpenDatabase is skipped and the
                // same error is thrown.
                if ((isNewCatalog && !_scanParams.Database.CreateDatabase(_scanParams.CatalogFile)) || !_scanParams.Database.OpenDatabase(_scanParams.CatalogFile))
                    throw new ArgumentException(string.Format(_scanParams.Translation.Translate(Properties.Resources.CannotOpenCatalogFileForWriting), _scanParams.CatalogFile));

                //the third param is the path to the json file with the scan settings
                var szSettingsFile = args[(int)CommandLineParams.ParamSettingsFile];

                var json = new SimpleJson();
                Logger.WriteLine("[LoadScanParams] An attempt to load the JSON file", Logger.Levels.DebugMessage);
                // Read without a byte-order mark; a missing or unreadable file stops the whole
                // load.
                if (!System.IO.File.Exists(szSettingsFile) || !json.ReadFromFileNoBom(szSettingsFile))
                    throw new ArgumentException(_scanParams.Translation.Translate(Properties.Resources.ScanParamsAreMissing));
                //we're done with parameters checking

                //colors
                var szTheme = json.Get("Theme");
                // Only "black" and "silver" change the colours; any other or missing theme keeps
                // the designer colours. The stop and lock dialogs take these colours from
                // BackColor and btnStop.BackColor.
                var color0 = Color.FromArgb(131, 131, 131);
                var color0b = Color.FromArgb(160, 159, 160);
                var color1 = Color.FromArgb(233, 237, 241);
                var color1b = Color.FromArgb(237, 239, 240);
                if (string.Compare(szTheme, "black", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    BackColor = color0;
                    btnStop.BackColor = color0b;
                }
                else if (string.Compare(szTheme, "silver", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    BackColor = color1;
                    btnStop.BackColor = color1b;
                }

                //translation
                try
                {
                    var szTranslationFile = json.Get("Translation");
                    // Translation failures are only logged; the form keeps its designer texts.
                    if (!string.IsNullOrEmpty(szTranslationFile) && _scanParams.Translation.Load(szTranslationFile))
                        _scanParams.Translation.TranslateForm(this);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }

                //Owner parameters
                try
                {
                    var szOwnerHwnd = json.Get("OwnerHwnd");
                    if (!string.IsNullOrEmpty(szOwnerHwnd))
                    {
                        // SetWindowLong on this.Handle creates the window handle now if it does
                        // not exist yet; the owner handle is kept for MainWnd_Resize.
                        _hwndOwner = Convert.ToInt32(szOwnerHwnd);
                        SetWindowLong(this.Handle, GWL_HWNDPARENT, _hwndOwner);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }
                try
                {
                    // OwnerRect is "top left width height" separated by spaces; any other count of
                    // values leaves the designer placement (CenterScreen), and parse errors are
                    // logged.
                    var szOwnerRect = json.Get("OwnerRect");
                    var szValues = szOwnerRect.Split(' ');
                    if (szValues.Length == 4)
                    {
                        var iOwnerRectTop = Convert.ToInt32(szValues[0]);
                        var iOwnerRectLeft = Convert.ToInt32(szValues[1]);
                        var iOwnerRectWidth = Convert.ToInt32(szValues[2]);
                        var iOwnerRectHeight = Convert.ToInt32(szValues[3]);
                        var rcWindow = Screen.FromControl(this).WorkingArea;
                        //we take into account only the owner size
                        if (iOwnerRectWidth > 0 && iOwnerRectHeight > 0)
                        {
                            //if the form is always on top of the owner window then we can try to make it centered as well
                            var iTryTop = iOwnerRectTop + (iOwnerRectHeight - Height) / 2;
                            var iTryLeft = iOwnerRectLeft + (iOwnerRectWidth - Width) / 2;
                            var ptTryLocation = new Point(iTryLeft, iTryTop);
                            // The first screen where at most a third of the width hangs off the
                            // left, at least two thirds of the width fit before the right edge,
                            // the top is inside and two thirds of the height fit is taken; if none
                            // qualifies, the form stays centred on the screen.
                            foreach (var screen in Screen.AllScreens)
                            {
                                var rcScreen = screen.Bounds;
                                if (ptTryLocation.X + Width / 3 >= rcScreen.Left && ptTryLocation.X <= rcScreen.Left + rcScreen.Width - 2 * Width / 3 &&
                                    ptTryLocation.Y >= rcScreen.Top && ptTryLocation.Y <= rcScreen.Top + rcScreen.Height - 2 * Height / 3)
                                {
                                    // Manual, or Mono centres the window on the screen once it shows.
                                    StartPosition = FormStartPosition.Manual;
                                    Location = ptTryLocation;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }

                //commands
                if (string.Compare(json.Get("Command"), "scan", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    _scanParams.IsScan = true;
                    _scanParams.IsSync = false;
                }
                else
                {
                    _scanParams.IsSync = true;
                    _scanParams.IsScan = false;
                    try
                    {
                        _scanParams.IdSyncRoot = Convert.ToUInt64(json.Get("SyncRoot"));
                    }
                    catch (Exception ex)
                    {
                        _scanParams.IdSyncRoot = 0;
                        Logger.WriteLine(ex, Logger.Levels.CriticalError);
                    }
                    try
                    {
                        _scanParams.IdParentStrict = Convert.ToUInt64(json.Get("ParentStrict"));
                    }
                    catch (Exception ex)
                    {
                        _scanParams.IdParentStrict = 0;
                        Logger.WriteLine(ex, Logger.Levels.CriticalError);
                    }
                }

                _scanParams.PathToScan = json.Get("PathToScan");
                _scanParams.NewRootPath = json.Get("NewRootPath");

                try
                {
                    // Defaults to 1 when the value fails to parse.
                    _scanParams.IdParentDecent = Convert.ToUInt64(json.Get("ParentDecent"));
                }
                catch (Exception ex)
                {
                    _scanParams.IdParentDecent = 1;
                    Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }
                try
                {
                    // DiskNumber and Location default to 0; their failures are logged only in scan
                    // mode.
                    _scanParams.DiskNumber = Convert.ToInt64(json.Get("DiskNumber"));
                }
                catch (Exception ex)
                {
                    _scanParams.DiskNumber = 0;
                    if (_scanParams.IsScan)
                        Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }
                try
                {
                    _scanParams.IdLocation = Convert.ToUInt64(json.Get("Location"));
                }
                catch (Exception ex)
                {
                    _scanParams.IdLocation = 0;
                    if (_scanParams.IsScan)
                        Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }
                _scanParams.SubLocation = json.Get("SubLocation");
                _scanParams.NewRootName = json.Get("NewName");

                //create the thread for scanning
                _diskScanner = new DiskScanner(_scanParams);
                _diskScanner.ThreadFinished += OnThreadFinished;
                _diskScanner.SyncFinished += OnSyncFinished;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                _shouldClose = true;
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }
            Logger.WriteLine(
                string.Format("[LoadScanParams] Completed; Should Close = {0}", _shouldClose),
                Logger.Levels.DebugMessage);
        }
        /// <summary>
        /// The command line is read here, before the window is first shown; any failure that
        /// LoadScanParams does not catch is only logged.
        /// </summary>
        private void MainWnd_Load(object sender, EventArgs e)
        {
            try
            {
                LoadScanParams(Environment.GetCommandLineArgs());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }
        }

        /// <summary>
        /// WM_SYSCOMMAND codes used to mirror minimize and restore to the owner window.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_RESTORE = 0xF120;

        /// <summary>
        /// Minimizing this window minimizes the owner, and returning to normal or maximized
        /// restores it; nothing happens without an owner handle.
        /// </summary>
        private void MainWnd_Resize(object sender, EventArgs e)
        {
            if (_hwndOwner != 0)
            {
                if (WindowState == FormWindowState.Minimized)
                {
                    SendMessage((IntPtr)_hwndOwner, WM_SYSCOMMAND, (IntPtr)SC_MINIMIZE, IntPtr.Zero);
                }
                else
                if (WindowState == FormWindowState.Normal || WindowState == FormWindowState.Maximized)
                {
                    SendMessage((IntPtr)_hwndOwner, WM_SYSCOMMAND, (IntPtr)SC_RESTORE, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// As soon as the form becomes visible, make the thread start scanning
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWnd_Shown(object sender, EventArgs e)
        {
            // Order matters: the lock must be taken before the scanner starts, and the timer
            // starts after it. A refused lock closes the window; OnFormClosing then finds a
            // scanner that never started, sees LockFileExists and closes without an error box.
            Cursor.Current = Cursors.Default;
            if (_shouldClose)
            {
                Logger.WriteLine("[MainWnd_Shown] The window should be closed, so close it", Logger.Levels.DebugMessage);
                Close(); 
                Logger.WriteLine("[MainWnd_Shown] exiting the function", Logger.Levels.DebugMessage);
                return;
            }
            if (_formShown)
            {
                Logger.WriteLine("[MainWnd_Shown] The form is already shown, exiting the function", Logger.Levels.DebugMessage);
                return;
            }
            try
            {
                Logger.WriteLine("[MainWnd_Shown] Bring window to front", Logger.Levels.DebugMessage);
                BringToFront();
                Logger.WriteLine("[MainWnd_Shown] OK", Logger.Levels.DebugMessage);
            }
            catch (Exception)
            {
            }
            _formShown = true;
            try
            {
                Logger.WriteLine("[MainWnd_Shown] An attempt to set background image", Logger.Levels.DebugMessage);
                // The placeholder image is scaled to the picture box size and later replaced and
                // disposed by SafeSetThumbnail.
                picThumb.Image = ResizeImage(Properties.Resources.ImageBackground, picThumb.Width, picThumb.Height);
                Logger.WriteLine("[MainWnd_Shown] background image set", Logger.Levels.DebugMessage);
            }
            catch (Exception) 
            { 
            }

            try
            {
                Logger.WriteLine("[MainWnd_Shown] Checking the scanlock file", Logger.Levels.DebugMessage);
                if (!CheckAndCreateScanlock())
                {
                    Logger.WriteLine("[MainWnd_Shown] Scanlock checked, we have to exit", Logger.Levels.DebugMessage);
                    Close();
                    return;
                }

                Logger.WriteLine("[MainWnd_Shown] Starting the DiskScanner thread", Logger.Levels.DebugMessage);
                _diskScanner.Start();
                Logger.WriteLine("[MainWnd_Shown] Starting the Update timer", Logger.Levels.DebugMessage);
                updateUiTimer.Start();
            }
            catch (Exception ex)
            {
                // Startup errors are logged, shown to the user and stored in _shouldClose.
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
                MessageBox.Show(this, ex.Message, _scanParams.Translation.Translate(Properties.Resources.Error), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                _shouldClose = true;
            }
            Logger.WriteLine("[MainWnd_Shown] Completed", Logger.Levels.DebugMessage);
        }

        #endregion form events

        #region Designer generated code

        /// <summary>
        /// The timer belongs to components, so disposing the form also disposes it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls created by InitializeComponent; the tb labels are the ones UpdateUiTimer_Tick
        /// fills.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lbPath;
        private System.Windows.Forms.PictureBox picThumb;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.GroupBox groupBoxStatistics;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label tbProgressText;
        private System.Windows.Forms.Timer updateUiTimer;
        private System.Windows.Forms.Label tbPictures;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label tbVideo;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label tbAudio;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label tbArchives;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label tbFolders;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label tbFiles;
        private System.Windows.Forms.Label label4;
        private Label smartHint;
        private Label tbRemaining;
        private Label label3;
        private Label tbElapsed;
        private Label label7;

        /// <summary>
        /// Builds the fixed-size layout and wires the Load, Shown and Resize handlers, the Stop
        /// button and the 500 ms timer, which stays stopped until MainWnd_Shown starts it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbPath = new System.Windows.Forms.Label();
            this.picThumb = new System.Windows.Forms.PictureBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.groupBoxStatistics = new System.Windows.Forms.GroupBox();
            this.tbRemaining = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbElapsed = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tbVideo = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.tbAudio = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.tbArchives = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tbFolders = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tbFiles = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbPictures = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbProgressText = new System.Windows.Forms.Label();
            this.updateUiTimer = new System.Windows.Forms.Timer(this.components);
            this.smartHint = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picThumb)).BeginInit();
            this.groupBoxStatistics.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbPath
            // 
            this.lbPath.AutoEllipsis = true;
            this.lbPath.Location = new System.Drawing.Point(12, 87);
            this.lbPath.Name = "lbPath";
            this.lbPath.Size = new System.Drawing.Size(530, 19);
            this.lbPath.TabIndex = 1;
            this.lbPath.Text = "Preparing to scan...";
            // 
            // picThumb
            // 
            this.picThumb.InitialImage = null;
            this.picThumb.Location = new System.Drawing.Point(6, 19);
            this.picThumb.Name = "picThumb";
            this.picThumb.Size = new System.Drawing.Size(158, 111);
            this.picThumb.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picThumb.TabIndex = 2;
            this.picThumb.TabStop = false;
            // 
            // btnStop
            // 
            this.btnStop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(227)))), ((int)(((byte)(238)))));
            this.btnStop.Location = new System.Drawing.Point(473, 297);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 7;
            this.btnStop.Text = "&Stop";
            this.btnStop.UseVisualStyleBackColor = false;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(13, 110);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(531, 15);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 2;
            // 
            // groupBoxStatistics
            // 
            this.groupBoxStatistics.Controls.Add(this.tbRemaining);
            this.groupBoxStatistics.Controls.Add(this.label3);
            this.groupBoxStatistics.Controls.Add(this.tbElapsed);
            this.groupBoxStatistics.Controls.Add(this.label7);
            this.groupBoxStatistics.Controls.Add(this.tbVideo);
            this.groupBoxStatistics.Controls.Add(this.label12);
            this.groupBoxStatistics.Controls.Add(this.tbAudio);
            this.groupBoxStatistics.Controls.Add(this.label10);
            this.groupBoxStatistics.Controls.Add(this.tbArchives);
            this.groupBoxStatistics.Controls.Add(this.label8);
            this.groupBoxStatistics.Controls.Add(this.tbFolders);
            this.groupBoxStatistics.Controls.Add(this.label6);
            this.groupBoxStatistics.Controls.Add(this.tbFiles);
            this.groupBoxStatistics.Controls.Add(this.label4);
            this.groupBoxStatistics.Controls.Add(this.tbPictures);
            this.groupBoxStatistics.Controls.Add(this.label2);
            this.groupBoxStatistics.Location = new System.Drawing.Point(12, 155);
            this.groupBoxStatistics.Name = "groupBoxStatistics";
            this.groupBoxStatistics.Size = new System.Drawing.Size(360, 136);
            this.groupBoxStatistics.TabIndex = 5;
            this.groupBoxStatistics.TabStop = false;
            this.groupBoxStatistics.Text = "Statistics:";
            // 
            // tbRemaining
            // 
            this.tbRemaining.AutoSize = true;
            this.tbRemaining.Location = new System.Drawing.Point(296, 111);
            this.tbRemaining.Name = "tbRemaining";
            this.tbRemaining.Size = new System.Drawing.Size(13, 13);
            this.tbRemaining.TabIndex = 15;
            this.tbRemaining.Text = "0";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(192, 111);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(104, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Remaining time:";
            // 
            // tbElapsed
            // 
            this.tbElapsed.AutoSize = true;
            this.tbElapsed.Location = new System.Drawing.Point(120, 111);
            this.tbElapsed.Name = "tbElapsed";
            this.tbElapsed.Size = new System.Drawing.Size(13, 13);
            this.tbElapsed.TabIndex = 13;
            this.tbElapsed.Text = "0";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 111);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(112, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Elapsed time:";
            // 
            // tbVideo
            // 
            this.tbVideo.AutoSize = true;
            this.tbVideo.Location = new System.Drawing.Point(296, 82);
            this.tbVideo.Name = "tbVideo";
            this.tbVideo.Size = new System.Drawing.Size(13, 13);
            this.tbVideo.TabIndex = 11;
            this.tbVideo.Text = "0";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(192, 82);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(104, 13);
            this.label12.TabIndex = 10;
            this.label12.Text = "Video:";
            // 
            // tbAudio
            // 
            this.tbAudio.AutoSize = true;
            this.tbAudio.Location = new System.Drawing.Point(296, 53);
            this.tbAudio.Name = "tbAudio";
            this.tbAudio.Size = new System.Drawing.Size(13, 13);
            this.tbAudio.TabIndex = 9;
            this.tbAudio.Text = "0";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(192, 53);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(104, 13);
            this.label10.TabIndex = 8;
            this.label10.Text = "Audio:";
            // 
            // tbArchives
            // 
            this.tbArchives.AutoSize = true;
            this.tbArchives.Location = new System.Drawing.Point(120, 82);
            this.tbArchives.Name = "tbArchives";
            this.tbArchives.Size = new System.Drawing.Size(13, 13);
            this.tbArchives.TabIndex = 7;
            this.tbArchives.Text = "0";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 82);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(112, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "Archives:";
            // 
            // tbFolders
            // 
            this.tbFolders.AutoSize = true;
            this.tbFolders.Location = new System.Drawing.Point(120, 53);
            this.tbFolders.Name = "tbFolders";
            this.tbFolders.Size = new System.Drawing.Size(13, 13);
            this.tbFolders.TabIndex = 5;
            this.tbFolders.Text = "0";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 53);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(112, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Folders:";
            // 
            // tbFiles
            // 
            this.tbFiles.AutoSize = true;
            this.tbFiles.Location = new System.Drawing.Point(120, 24);
            this.tbFiles.Name = "tbFiles";
            this.tbFiles.Size = new System.Drawing.Size(13, 13);
            this.tbFiles.TabIndex = 3;
            this.tbFiles.Text = "0";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(112, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Files:";
            // 
            // tbPictures
            // 
            this.tbPictures.AutoSize = true;
            this.tbPictures.Location = new System.Drawing.Point(296, 24);
            this.tbPictures.Name = "tbPictures";
            this.tbPictures.Size = new System.Drawing.Size(13, 13);
            this.tbPictures.TabIndex = 1;
            this.tbPictures.Text = "0";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(192, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Pictures:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.picThumb);
            this.groupBox2.Location = new System.Drawing.Point(378, 155);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(170, 136);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Latest thumbnail:";
            // 
            // tbProgressText
            // 
            this.tbProgressText.Location = new System.Drawing.Point(15, 132);
            this.tbProgressText.Name = "tbProgressText";
            this.tbProgressText.Size = new System.Drawing.Size(533, 20);
            this.tbProgressText.TabIndex = 3;
            this.tbProgressText.Text = "Items processed: Calculating...";
            // 
            // updateUiTimer
            // 
            this.updateUiTimer.Interval = 500;
            this.updateUiTimer.Tick += new System.EventHandler(this.UpdateUiTimer_Tick);
            // 
            // smartHint
            // 
            this.smartHint.BackColor = System.Drawing.SystemColors.Info;
            this.smartHint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smartHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.smartHint.Image = global::jalriRen.Properties.Resources.PngIconAdd;
            this.smartHint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.smartHint.Location = new System.Drawing.Point(8, 8);
            this.smartHint.Name = "smartHint";
            this.smartHint.Size = new System.Drawing.Size(544, 72);
            this.smartHint.TabIndex = 0;
            this.smartHint.Text = "Preparing to scan...";
            this.smartHint.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainWnd
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(221)))), ((int)(((byte)(238)))));
            this.ClientSize = new System.Drawing.Size(560, 326);
            this.Controls.Add(this.smartHint);
            this.Controls.Add(this.tbProgressText);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBoxStatistics);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.lbPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainWnd";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Scanning the disk...";
            this.Load += new System.EventHandler(this.MainWnd_Load);
            this.Shown += new System.EventHandler(this.MainWnd_Shown);
            this.Resize += new System.EventHandler(this.MainWnd_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.picThumb)).EndInit();
            this.groupBoxStatistics.ResumeLayout(false);
            this.groupBoxStatistics.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion Designer generated code
    }
}
