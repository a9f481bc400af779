using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Stores the title of a web page as the item comment.
    /// </summary>
    internal class ScanPluginHtml : ScanPluginBase
    {
        private static readonly Regex _titleRegex = new Regex(@"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Gets default extensions handled by this plugin.
        /// </summary>
        public static string DefaultExtensions
        {
            get { return ".htm; .html; .shtml; .xhtml;"; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScanPluginHtml()
        {
            ParseTheExtensionsList(Settings.ScanHtmlExtensions);
        }

        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            // During a sync with KeepCommentsOnSync on, an existing comment is kept and the page
            // is not read at all.
            if (scanParam.IsSync && Settings.KeepCommentsOnSync && !string.IsNullOrEmpty(item.GetValue(PropertyID.sComment)))
            {
                return false;
            }

            var title = GetTitle(path);
            if (string.IsNullOrEmpty(title))
            {
                return false;
            }
            item.SetValue(PropertyID.sComment, title);
            scanParam.IncrementFiles();
            return true;
        }

        /// <summary>
        /// The page title with entities decoded and white space collapsed, or an empty string when
        /// the page has none or cannot be read. The page is read as UTF-8 unless a byte order mark
        /// says otherwise.
        /// </summary>
        private static string GetTitle(string path)
        {
            try
            {
                var match = _titleRegex.Match(File.ReadAllText(path));
                if (match.Success)
                {
                    return Regex.Replace(WebUtility.HtmlDecode(match.Groups[1].Value), @"\s+", " ").Trim();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }
            return string.Empty;
        }
    }
}
