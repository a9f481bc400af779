/*
 * Holds the scanner's options as static fields, read once from one registry key under the current
 * user the first time Settings is used. Each value has a default that is used when the value or
 * the key is absent, and booleans are stored as DWORDs where non-zero means true. The extension
 * list defaults come from the plugins' DefaultExtensions properties, and the plugin constructors
 * later read the loaded lists back from here. After loading, non-positive text limit and thumbnail
 * sizes are replaced with their defaults.
 */
using Microsoft.Win32;

namespace jalriRen
{
    internal class Settings
    {
        /// <summary>
        /// Registry.GetValue takes this full path including the hive name; every setting is a value
        /// under this one key.
        /// </summary>
        private const string kUserRoot = @"HKEY_CURRENT_USER\SOFTWARE\TalraRex Software\WinCatalog\Settings";

        public static bool ScanShowSyncReport;
        public static bool DoNotAddSystemFiles;
        public static bool DoNotAddHiddenFiles;
        public static bool DoNotScanRecycleBin;
        public static bool SkipUnchangedFiles;
        /// <summary>
        /// When set, a sync keeps an existing comment: the text plugin skips the file, the RAW
        /// plugin does not copy sComment, and the picture plugin does not add the EXIF user
        /// comment.
        /// </summary>
        public static bool KeepCommentsOnSync;

        public static bool ScanExcludeFilesByMask;
        public static string ScanExcludeFilesMask;

        public static bool CalculateMD5;
        public static bool CalculateCRC32;
        public static bool CalculateSHA256;

        public static bool Md5ExcludeSmall;
        public static int Md5ExcludeSmallSize;

        public static bool ScanFoldersOnly;
        /// <summary>
        /// In seconds; the RAW plugin multiplies it by 1000 for its wait, and with
        /// ScanPluginTimeoutEnabled off there is no limit.
        /// </summary>
        public static int ScanPluginTimeout;
        public static bool ScanPluginTimeoutEnabled;

        public static bool ScanPicsEnable;
        public static int ScanPicsThumbSize;
        public static bool ScanPicsExcludeSmall;
        public static bool ScanPicsThumbsGrabEmbedded;
        /// <summary>
        /// Images whose width and height are both at or below this value are skipped when
        /// ScanPicsExcludeSmall is set.
        /// </summary>
        public static int ScanPicsSmallSize;
        public static string ScanPicsExtensions;

        public static bool ScanExifEnable;
        public static string ScanExifExtensions;

        public static bool ScanRawEnable;
        public static string ScanRawExtensions;

        public static bool ScanArchivesEnable;
        public static string ScanArchiveExtensions;
        public static int ScanArchivesOemEncoding;

        public static bool ScanMediaInfoEnable;
        public static bool ScanMediaInfoThumbnails;
        public static string ScanMediaInfoExtensions;
        public static bool ScanMediaPreferFFmpeg;

        public static bool ScanId3Enable;
        public static bool ScanId3ReplaceFilename;
        public static bool ScanId3CreateKeyword;
        public static bool ScanId3AddTrackNumber;
        public static bool ScanId3Thumb;
        public static string ScanId3Extensions;

        public static bool ScanTextEnable;
        public static bool ScanTextLimitEnable;
        /// <summary>
        /// Characters read from a text file when ScanTextLimitEnable is set; replaced by 255 if
        /// stored as zero or less.
        /// </summary>
        public static int ScanTextLimitSize;
        public static string ScanTextExtensions;

        public static bool ScanHtmlEnable;
        public static string ScanHtmlExtensions;

        public static bool LogFileEnabled;
        public static int LogFileLocation;
        public static int LogLevel;
        public static bool LogFileDeleteOnSuccess;
        
        public static bool ScanlockFileEnabled;

        public static bool ScanEbookEnable;
        public static bool ScanEbookReplaceFilename;
        public static bool ScanEbookThumbnails;
        public static bool ScanEbookCreateKeyword;
        public static string ScanEbookExtensions;

        public static bool ScanGeneralThumbnails;
        public static string ScanGeneralThumbnailsExtensions;

        /// <summary>
        /// Runs before the first use of any member, so plugins can read the fields directly.
        /// LoadSettings must come first because OnAfterLoadSettings corrects what it read. An
        /// exception here makes every later use of Settings throw TypeInitializationException.
        /// </summary>
        static Settings()
        {
            LoadSettings();
            OnAfterLoadSettings();
        }

        /// <summary>
        /// Registry.GetValue returns the default when the value is missing, and null when the key
        /// itself is missing (a first run), which gives the default too. The cast throws if the
        /// stored value is not a DWORD, and the exception escapes the static constructor.
        /// </summary>
        public static int LoadInt(string key, int defValue)
        {
            return (int)(Registry.GetValue(kUserRoot, key, defValue) ?? defValue);
        }

        /// <summary>
        /// As with LoadInt, the cast throws if the stored value is not a string, for example a
        /// DWORD.
        /// </summary>
        public static string LoadString(string key, string defValue)
        {
            // The default is used when the value or the key itself does not exist.
            return (string)(Registry.GetValue(kUserRoot, key, defValue) ?? defValue);
        }
        
        public static bool LoadBoolFromInt(string key, bool defValue)
        {
            // A stored 2 gives true and a stored 0 gives false; when the value is absent, a
            // default of true is passed as 1 and comes back true.
            return LoadInt(key, defValue ? 1 : 0) != 0;
        }

        private static void OnAfterLoadSettings()
        {
            // Only these two sizes are corrected; a text limit of 0 would otherwise make the text
            // plugin read no characters and store nothing.
            if (ScanTextLimitSize <= 0)
            {
                ScanTextLimitSize = 255;
            }
            if (ScanPicsThumbSize <= 0)
            {
                ScanPicsThumbSize = 200;
            }
        }

        private static void LoadSettings()
        {
            ScanShowSyncReport = LoadBoolFromInt("Scanning.Update.SyncReport.Show", true);
            DoNotAddSystemFiles = LoadBoolFromInt("Scanning.DoNotAddSystemFiles", true);
            DoNotAddHiddenFiles = LoadBoolFromInt("Scanning.DoNotAddHiddenFiles", false);
            DoNotScanRecycleBin = LoadBoolFromInt("Scanning.DoNotScanRecycleBin", true);
            // Each key name must match the stored value name exactly; changing a string here makes
            // the stored value be ignored and the default used.
            SkipUnchangedFiles = LoadBoolFromInt("Scanning.Update.SkipUnchanchedFiles", true);
            KeepCommentsOnSync = LoadBoolFromInt("Scanning.KeepCommentsOnSync", true);

            ScanExcludeFilesByMask = LoadBoolFromInt("Scanning.ExcludeFilesByMask", true);
            ScanExcludeFilesMask = LoadString("Scanning.ExcludeFilesMask", @"Thumbs.db;desktop.ini;*.tmp;*.bak");

            CalculateSHA256 = LoadBoolFromInt("Scanning.ScanPlugin.SHA256.Calculate", false);
            CalculateMD5 = LoadBoolFromInt("Scanning.ScanPlugin.MD5.Calculate", false);
            CalculateCRC32 = LoadBoolFromInt("Scanning.ScanPlugin.CRC32.Calculate", false);
            Md5ExcludeSmall = LoadBoolFromInt("Scanning.ScanPlugin.MD5.ExcludeSmall", true);
            Md5ExcludeSmallSize = LoadInt("Scanning.ScanPlugin.MD5.ExcludeSize", 1024);


            ScanFoldersOnly = LoadBoolFromInt("Scanning.FoldersOnly", false);
            ScanPluginTimeout = LoadInt("Scanning.ScanPlugin.External.Timeout.Seconds", 10);
            ScanPluginTimeoutEnabled = LoadBoolFromInt("Scanning.ScanPlugin.External.Timeout.Enabled", true);

            ScanPicsEnable = LoadBoolFromInt("Scanning.ScanPlugin.Pictures.Enable", true);
            ScanPicsThumbSize = LoadInt("Scanning.ScanPlugin.Pictures.ThumbSize", 200);
            ScanPicsExcludeSmall = LoadBoolFromInt("Scanning.ScanPlugin.Pictures.ExcludeSmall", true);
            ScanPicsSmallSize = LoadInt("Scanning.ScanPlugin.Pictures.SmallSize", 16);
            ScanPicsThumbsGrabEmbedded = LoadBoolFromInt("Scanning.ScanPlugin.Pictures.ThumbsGrabEmbedded", true);
            // A stored list replaces the plugin's default list entirely rather than adding to it.
            ScanPicsExtensions = LoadString("Scanning.ScanPlugin.Pictures.Ext", ScanPluginPicture.DefaultExtensions);

            ScanExifEnable = LoadBoolFromInt("Scanning.ScanPlugin.Exif.Enable", true);
            ScanExifExtensions = LoadString("Scanning.ScanPlugin.Exif.Ext", ScanPluginPicture.DefaultExifExtensions);

            ScanRawEnable = LoadBoolFromInt("Scanning.ScanPlugin.Raw.Enable", true);
            ScanRawExtensions = LoadString("Scanning.ScanPlugin.Raw.Ext", ScanPluginRaw.DefaultExtensions);

            ScanArchivesEnable = LoadBoolFromInt("Scanning.ScanPlugin.Archives.Enable", true);
            ScanArchiveExtensions = LoadString("Scanning.ScanPlugin.Archives.Ext", ScanPluginArchive.DefaultExtensions);
            ScanArchivesOemEncoding = LoadInt("Scanning.ScanPlugin.Archives.OEMEncoding", 0);

            ScanMediaInfoEnable = LoadBoolFromInt("Scanning.ScanPlugin.MediaInfo", true);
            ScanMediaInfoThumbnails = LoadBoolFromInt("Scanning.ScanPlugin.MediaInfo.Thumbnails", true);
            ScanMediaInfoExtensions = LoadString("Scanning.ScanPlugin.MediaInfo.Ext", ScanPluginMediaInfo.DefaultExtensions);
            ScanMediaPreferFFmpeg = LoadBoolFromInt("Scanning.ScanPlugin.MediaInfo.PreferFFmpeg", false);

            ScanId3Enable = LoadBoolFromInt("Scanning.ScanPlugin.Id3.Enable", true);
            ScanId3ReplaceFilename = LoadBoolFromInt("Scanning.ScanPlugin.Id3.ReplaceFilename", true);
            ScanId3CreateKeyword = LoadBoolFromInt("Scanning.ScanPlugin.Id3.CreateKeyword", false);
            ScanId3AddTrackNumber = LoadBoolFromInt("Scanning.ScanPlugin.Id3.AddTrackNumber", false);
            ScanId3Thumb = LoadBoolFromInt("Scanning.ScanPlugin.Id3.ExtractThumbnail", true);
            ScanId3Extensions = LoadString("Scanning.ScanPlugin.Id3.Ext", ScanPluginId3.DefaultExtensions);

            ScanTextEnable = LoadBoolFromInt("Scanning.ScanPlugin.Text.Enable", true);
            ScanTextLimitEnable = LoadBoolFromInt("Scanning.ScanPlugin.Text.Limit", true);
            ScanTextLimitSize = LoadInt("Scanning.ScanPlugin.Text.LimitSize", 255);
            ScanTextExtensions = LoadString("Scanning.ScanPlugin.Text.Ext", ScanPluginText.DefaultExtensions);

            ScanHtmlEnable = LoadBoolFromInt("Scanning.ScanPlugin.Html.Enable", true);
            ScanHtmlExtensions = LoadString("Scanning.ScanPlugin.Html.Ext", ScanPluginHtml.DefaultExtensions);

            ScanEbookEnable = LoadBoolFromInt("Scanning.ScanPlugin.EbookInfo", true);
            ScanEbookReplaceFilename = LoadBoolFromInt("Scanning.ScanPlugin.EbookInfo.ReplaceFilename", true);
            ScanEbookThumbnails = LoadBoolFromInt("Scanning.ScanPlugin.EbookInfo.Thumbnails", true);
            ScanEbookCreateKeyword = LoadBoolFromInt("Scanning.ScanPlugin.EbookInfo.CreateKeyword", false);
            ScanEbookExtensions = LoadString("Scanning.ScanPlugin.EbookInfo.Ext", ScanPluginEbook.DefaultExtensions);

            ScanGeneralThumbnails = LoadBoolFromInt("Scanning.ScanPlugin.GeneralThumbnails.Enable", true);
            ScanGeneralThumbnailsExtensions = LoadString("Scanning.ScanPlugin.GeneralThumbnails.Ext", ScanPluginGeneralThumbnails.DefaultExtensions);

            LogFileEnabled = LoadBoolFromInt("Scanning.DebugLog.Enable", false);
            LogFileLocation = LoadInt("Scanning.DebugLog.Location", 0);
            // The default is the DebugMessage level of Logger.Levels, stored as its integer value.
            LogLevel = LoadInt("Scanning.DebugLog.Level", (int)Logger.Levels.DebugMessage);
            LogFileDeleteOnSuccess = LoadBoolFromInt("Scanning.DebugLog.DeleteOnSuccess", false);

            // Like every other field here, this is read once; a change in the registry is seen
            // only by a new process.
            ScanlockFileEnabled = LoadBoolFromInt("Scanning.LockFile.Enable", false);
        }
    }
}
