/*
 * Exercises the file plugins one case at a time: pictures with and without EXIF, text, HTML
 * titles, shell thumbnails, extension lists and comments during sync. xUnit makes a new instance
 * for every test, so each test gets a fresh catalogue. The constructor opens the scan parameters
 * and then calls PluginsOff, and each test turns on only the switches it needs. Scan runs the
 * plugins on one file and returns whether they processed it. Dispose closes the database before it
 * disposes of the catalogue.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using jalriRen.pellaNix;
using Microsoft.Win32;
using Xunit;

namespace jalriRen.Tests
{
    /// <summary>
    /// The file plugins, run through ScanPluginBunch on items of a fresh catalogue.
    /// </summary>
    public class PluginTests : IDisposable
    {
        private readonly TestCatalog _catalog = new TestCatalog();
        private readonly ScanParams _scanParams;

        public PluginTests()
        {
            _scanParams = _catalog.OpenParams();
            TestCatalog.PluginsOff();
        }

        public void Dispose()
        {
            _scanParams.Database.CloseDatabase();
            _catalog.Dispose();
        }

        private bool Scan(string path, out long id, string comment = null)
        {
            ulong itemId;
            var result = TestCatalog.RunPlugins(_scanParams, path, out itemId, comment);
            // The id is turned into long because the catalogue queries below compare against long
            // values.
            id = (long)itemId;
            return result;
        }

        private object Comment(long id)
        {
            return _catalog.Scalar("select comments from w3_items where id = @p0", id);
        }

        private string Picture(string name, int width, int height, ImageFormat format)
        {
            var path = Path.Combine(_catalog.Folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.SteelBlue);
                }
                bitmap.Save(path, format);
            }
            return path;
        }

        [Fact]
        public void JpegGetsExifAndItsEmbeddedThumbnail()
        {
            Settings.ScanPicsEnable = Settings.ScanExifEnable = Settings.ScanPicsThumbsGrabEmbedded = true;
            var jpeg = Picture("photo.jpg", 640, 480, ImageFormat.Jpeg);
            var thumb = Picture("thumb.jpg", 160, 120, ImageFormat.Jpeg);
            // exiftool writes the camera fields and embeds thumb.jpg as the EXIF thumbnail; the
            // test fails unless it exits with 0.
            var exiftool = Process.Start(new ProcessStartInfo("exiftool", "-q -overwrite_original -Make=Acme -Model=Snap1 "
                + "\"-DateTimeOriginal=2021:05:04 10:20:30\" -ExposureTime=1/250 -FNumber=2.8 -ApertureValue=2.8 \"-ThumbnailImage<=" + thumb + "\" \"" + jpeg + "\"")
                { UseShellExecute = false });
            exiftool.WaitForExit();
            Assert.Equal(0, exiftool.ExitCode);

            Assert.True(Scan(jpeg, out var id));

            var exif = _catalog.Query("select camera_make, camera_model, date_taken, exposure_time, aperture_number from w3_exifInfo where id_item = @p0", id)[0];
            // Exposure and aperture are stored as a decimal followed by the fraction: 1/250 is
            // 0.004, and 2.8 is 14/5.
            Assert.Equal(new object[] { "Acme", "Snap1", "2021-05-04 10:20:30", "0.004 (1/250)", "2.8 (14/5)" }, exif);
            // The stored preview matches the embedded thumbnail byte for byte, so it is taken as
            // it is and not rebuilt from the 640x480 picture.
            Assert.Equal(File.ReadAllBytes(thumb), _catalog.Scalar("select data from w3_picture where id_item = @p0", id));
            Assert.Equal((long)CatalogCategory.Pictures, _catalog.Scalar("select itype from w3_items where id = @p0", id));
            Assert.Equal(new Size(160, 120), _scanParams.LastThumbnailImage.Size);
        }

        [Fact]
        public void PictureWithoutExifIsDecodedAndASmallOneIsSkipped()
        {
            Settings.ScanPicsEnable = Settings.ScanExifEnable = Settings.ScanPicsExcludeSmall = true;
            Settings.ScanPicsSmallSize = 16;

            Assert.True(Scan(Picture("large.png", 300, 150, ImageFormat.Png), out var large));
            Assert.True(Scan(Picture("small.png", 10, 10, ImageFormat.Png), out var small));

            using (var preview = Image.FromStream(new MemoryStream((byte[])_catalog.Scalar("select data from w3_picture where id_item = @p0", large))))
            {
                // A 300x150 picture keeps its 2:1 shape, so its preview is ScanPicsThumbSize wide
                // and half that high.
                Assert.Equal(new Size(Settings.ScanPicsThumbSize, Settings.ScanPicsThumbSize / 2), preview.Size);
            }
            // 10x10 is under the ScanPicsSmallSize of 16, so this file gets no preview, yet both
            // files still count as pictures.
            Assert.Null(_catalog.Scalar("select data from w3_picture where id_item = @p0", small));
            Assert.Equal(2, _scanParams.Pictures);
        }

        [Fact]
        public void TextStartBecomesTheComment()
        {
            Settings.ScanTextEnable = Settings.ScanTextLimitEnable = true;
            Settings.ScanTextLimitSize = 5;

            Assert.True(Scan(_catalog.MakeFile("notes.txt", "Hello world"), out var id));

            // With a limit of 5, the comment is the first five characters followed by "...".
            Assert.Equal("Hello...", Comment(id));
        }

        [Fact]
        public void PageTitleBecomesTheComment()
        {
            Settings.ScanHtmlEnable = true;
            var page = _catalog.MakeFile("page.html", "<html><head><TITLE lang=\"en\">\n  Fish &amp;\n Chips </TITLE></head><body><title>no</title></body></html>");

            Assert.True(Scan(page, out var id));

            // Only the title inside head is used. Its tag is matched in any case and with
            // attributes, &amp; is decoded, and line breaks and runs of spaces collapse to single
            // spaces with the ends trimmed.
            Assert.Equal("Fish & Chips", Comment(id));
        }

        [Fact]
        public void HtmlScanningTakesItsOwnOptionNotId3s()
        {
            var key = (string)typeof(Settings).GetField("kUserRoot", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Registry.SetValue(key, "Scanning.ScanPlugin.Id3.Enable", 0);
            try
            {
                // The value written above under the key named by the private kUserRoot is loaded
                // through LoadSettings by reflection.
                typeof(Settings).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                // Registry.SetValue takes the full key name with its hive, but OpenSubKey wants
                // the path under CurrentUser, hence the text after the first backslash. Deleting
                // in finally keeps the value away from later tests.
                Registry.CurrentUser.OpenSubKey(key.Substring(key.IndexOf('\\') + 1), true).DeleteValue("Scanning.ScanPlugin.Id3.Enable");
            }

            // No HTML switch is set in this test, so the page is read only if LoadSettings turns
            // HTML scanning on despite the Id3 value of 0.
            Assert.True(Scan(_catalog.MakeFile("page.htm", "<title>Still read</title>"), out var id));

            Assert.Equal("Still read", Comment(id));
        }

        [Fact]
        public void ShellThumbnailFailureLeavesNoPreview()
        {
            Settings.ScanGeneralThumbnails = true;

            // Text under a .pdf name gives no shell thumbnail, so the scan reports false and
            // stores no picture.
            Assert.False(Scan(_catalog.MakeFile("report.pdf", "not a pdf"), out var id));

            Assert.Null(_catalog.Scalar("select data from w3_picture where id_item = @p0", id));
        }

        [Fact]
        public void ExtensionsMatchTrimmedAndInAnyCase()
        {
            Settings.ScanHtmlEnable = true;
            // Entries are trimmed, the empty entry between ;; is skipped, and case is ignored.
            Settings.ScanHtmlExtensions = " .HTM ;; .Html";
            const string page = "<title>T</title>";

            Assert.True(Scan(_catalog.MakeFile("A.HTML", page), out _));
            Assert.True(Scan(_catalog.MakeFile("b.htm", page), out _));
            // A longer extension does not match by prefix, and a name with no dot has no extension
            // to match.
            Assert.False(Scan(_catalog.MakeFile("c.htmx", page), out _));
            Assert.False(Scan(_catalog.MakeFile("html", page), out _));
        }

        [Fact]
        public void CommentIsKeptOnSyncOnlyWhenAsked()
        {
            Settings.ScanHtmlEnable = true;
            _scanParams.IsSync = true;
            var page = _catalog.MakeFile("page.htm", "<title>From page</title>");

            Settings.KeepCommentsOnSync = true;
            // With KeepCommentsOnSync on, an existing comment stops the plugin but an empty one
            // does not. With it off, the page title replaces the comment.
            Assert.False(Scan(page, out var kept, "Mine"));
            Assert.True(Scan(page, out var empty, ""));
            Settings.KeepCommentsOnSync = false;
            Assert.True(Scan(page, out var replaced, "Mine"));

            Assert.Equal("Mine", Comment(kept));
            Assert.Equal("From page", Comment(empty));
            Assert.Equal("From page", Comment(replaced));
        }
    }
}
