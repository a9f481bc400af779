/*
 * Opens an ebook file with the reader its extension points to and writes the book's metadata into
 * the catalogue item. Authors, titles and descriptions are joined into strings. The joined author
 * and title either replace the item's shown name or lead its comment. The first cover becomes the
 * item's thumbnail. Every extracted cover file is then deleted, and any that cannot be deleted are
 * queued on the scan parameters. The book is closed in a finally block whether the scan succeeds
 * or fails.
 */
#region Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using jalriRen.eBooks;
using jalriRen.eBooks.ePub;
using jalriRen.eBooks.Fb2;
using jalriRen.eBooks.Mobi;
using jalriRen.pellaNix;

#endregion Directives

// ReSharper disable once CheckNamespace

namespace jalriRen
{
    internal class ScanPluginEbook : ScanPluginBase
    {
        #region Static Properties

        /// <summary>
        ///     List of the default extensions for the ebook plugin
        /// </summary>
        public static string DefaultExtensions
        {
            get { return ".epub; .mobi; .prc; .azw; .azw3; .ibook; .fb2;"; }
        }

        #endregion Static Properties

        #region Constructors

        public ScanPluginEbook()
        {
            ParseTheExtensionsList(Settings.ScanEbookExtensions);
        }

        #endregion Constructors

        #region Methods

        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent,
            ScanParams scanParam)
        {
            EBookBase eBook = null;
            try
            {
                var extension = Path.GetExtension(path);
                if (string.IsNullOrEmpty(extension))
                {
                    return false;
                }

                // The extension is lowered with the invariant culture, so ".EPUB" and ".epub" pick
                // the same reader.
                switch (extension.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case ".epub":
                    case ".ibook":
                        eBook = TryToOpenEpub(path);
                        break;
                    case ".azw":
                    case ".azw3":
                    case ".mobi":
                    case ".prc":
                        eBook = TryToOpenMobi(path);
                        break;
                    case ".fb2":
                        eBook = TryToOpenFb2(path);
                        break;
                    default:
                        // Any other extension, including one that settings add to the list, is
                        // tried as ePub, then Mobi, then FB2. The first reader that does not throw
                        // wins. If all three fail, eBook stays null and the file is not handled.
                        eBook = TryToOpenEpub(path) ?? TryToOpenMobi(path);
                        eBook = eBook ?? TryToOpenFb2(path);
                        break;
                }
                if (eBook == null) return false;
                item.CatalogType = ListContents.kCatEbook;
                // Building the Author(s) string
                var creator = CombineList(idItem, eBook.Creator, " & ", Settings.ScanEbookCreateKeyword, scanParam);
                // Building the Title string
                var title = CombineList(idItem, eBook.Title, " / ", false, scanParam);
                // Building the comment (Description) string
                var description = CombineList(idItem, eBook.Description, " // ", false, scanParam);
                // Replacing the original file name with an arrangement of publisher and title
                var sbTitle = new StringBuilder(creator);
                // The name is built from the authors and the title, with " / " between them only
                // when both are present. For example, "A & B" and "T" give "A & B / T", while an
                // empty author list gives just "T".
                var sbDescr = new StringBuilder();
                if (sbTitle.Length > 0 && !string.IsNullOrEmpty(title))
                {
                    sbTitle.Append(" / ");
                }
                sbTitle.Append(title);
                // When replacing is off or the built name is empty, the name goes on the first
                // line of the description instead. An empty name still adds a line break there.
                if (Settings.ScanEbookReplaceFilename && sbTitle.Length > 0)
                {
                    item.CommonName = sbTitle.ToString();
                }
                else
                {
                    sbDescr.AppendLine(sbTitle.ToString());
                }
                sbDescr.Append(description);
                // The existing comment is read before anything is written. During a sync, with
                // KeepCommentsOnSync set, a non-empty stored comment is kept; in every other case
                // it is overwritten, even with an empty string.
                var hasDescription = !string.IsNullOrEmpty(item.GetValue(ShItemProps.KeySummaryComment));
                if (!(scanParam.IsSync && Settings.KeepCommentsOnSync && hasDescription))
                {
                    item.SetValue(ShItemProps.KeySummaryComment, sbDescr.ToString());
                }
                if (eBook.Covers.Count > 0)
                {
                    using (var pictureHelper = new PictureHelper())
                    {
                        // Only the first cover is tried. The thumbnail flag is set only when that
                        // cover loads.
                        if (pictureHelper.LoadFromFile(eBook.Covers[0], true))
                        {
                            scanParam.SetLastThumbnail(pictureHelper.GetImage(), path);
                            pictureHelper.SavePictureToDb(idItem, item, scanParam.Database);
                            item.SetValue((int) InterestingIntegers.ThumbnailImageExists, 1);
                        }
                    }
                    // Delete the temp image
                    foreach (var dcover in eBook.Covers)
                    {
                        // Each cover is a temporary file. One that is still locked goes to
                        // TempFilesToDelete for later cleanup, so a failed delete does not fail
                        // the scan.
                        try
                        {
                            File.Delete(dcover);
                        }
                        catch (Exception x)
                        {
                            Logger.WriteLine("Cannot delete temp file, saving for later",
                                Logger.Levels.DebugMessage);
                            Logger.WriteLine(x, Logger.Levels.DebugMessage);
                            scanParam.TempFilesToDelete.Add(dcover);
                        }
                    }
                }
                scanParam.IncrementFiles();
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
                return false;
            }
            finally
            {
                // Close runs after the early false return and after an exception alike. eBook is
                // null only when no reader opened the file.
                eBook?.Close();
            }
            return true;
        }

        /// <summary>
        /// Skips null and empty entries and puts the separator only between the kept ones. For
        /// example, ["A", "", "B"] with " &amp; " gives "A &amp; B". With createTags set, each kept
        /// value is also added as a tag and linked to the item when AddTag returns a non-zero id.
        /// </summary>
        private string CombineList(ulong idItem, List<string> values, string separator, bool createTags, ScanParams scanParams)
        {
            var sb = new StringBuilder();
            foreach (var s in values)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(separator);
                    }
                    sb.Append(s);
                    if (createTags)
                    {
                        var idTag = scanParams.Database.AddTag(s);
                        if (idTag != 0)
                        {
                            scanParams.Database.LinkItemAndTag(idItem, idTag);
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        ///     Tries to open a file as an ePub, returns null on fail
        /// </summary>
        /// <param name="path">Path to the file</param>
        /// <returns>The opened book or null</returns>
        private static Epub TryToOpenEpub(string path)
        {
            // Any exception from the constructor means "not an ePub", and null is returned. The
            // caller's null checks and ?? chain rely on this.
            Epub eBook = null;
            try
            {
                eBook = new Epub(path);
            }
            catch (Exception)
            {
                // ignored
                eBook = null;
            }
            return eBook;
        }

        private static EBookBase TryToOpenFb2(string path)
        {
            Fb2Book eBook = null;
            try
            {
                eBook = new Fb2Book(path);
            }
            catch (Exception)
            {
                // ignored
                eBook = null;
            }
            return eBook;
        }

        private static EBookBase TryToOpenMobi(string path)
        {
            MobiBook eBook = null;
            try
            {
                eBook = new MobiBook(path);
            }
            catch (Exception)
            {
                // ignored
                eBook = null;
            }
            return eBook;
        }

        #endregion Methods
    }
}
