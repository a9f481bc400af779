/*
 * Stores the text of small text files as the item's comment: either the whole file, or its first
 * ScanTextLimitSize characters with "..." added when the file is longer. During a sync with
 * KeepCommentsOnSync set, an item that already has a comment is left as it is and the file is not
 * read.
 */
using System;
using System.IO;
using System.Text;
using jalriRen.pellaNix;

namespace jalriRen
{
    internal class ScanPluginText : ScanPluginBase
    {
        /// <summary>
        /// Gets default extensions handled by this plugin.
        /// </summary>
        public static string DefaultExtensions
        {
            get { return ".txt; .diz; .me; .ion;"; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScanPluginText()
        {
            ParseTheExtensionsList(Settings.ScanTextExtensions);
        }

        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            if (scanParam.IsSync && Settings.KeepCommentsOnSync && !string.IsNullOrEmpty(item.GetValue(PropertyID.sComment)))
            {
                return false;
            }

            if (GetTextFromFile(path, out var text))
            {
                item.SetValue(PropertyID.sComment, text);
                // Counted as a file, not as a picture.
                scanParam.IncrementFiles();
                return true;
            }

            return false;
        }

        private bool GetTextFromFile(string path, out string text)
        {
            if (!Settings.ScanTextLimitEnable)
            {
                try
                {
                    // Without a limit an empty file still returns true and stores an empty
                    // comment.
                    text = File.ReadAllText(path, Encoding.Default);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex, Logger.Levels.CriticalError);
                }
                text = string.Empty;
                return false;
            }
            try
            {
                var fi = new FileInfo(path);
                using (var sr = new StreamReader(path, Encoding.Default))
                {
                    var chars = new char[Settings.ScanTextLimitSize];
                    var read = sr.Read(chars, 0, Settings.ScanTextLimitSize);
                    if (read > 0)
                    {
                        // fi.Length counts bytes while read counts chars. With the default limit
                        // of 255, a 1000-byte file gives its first 255 chars plus "..."; an empty
                        // file reads 0 chars and returns false.
                        text = new string(chars, 0, read) + ((fi.Length > read) ? "..." : string.Empty);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine("The file could not be read:", Logger.Levels.CriticalError);
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }
            text = string.Empty;
            return false;
        }
    }
}
