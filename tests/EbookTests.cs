/*
 * Builds small EPUB, FB2 and MOBI files on disk, runs the e-book plugin on each through a test
 * catalogue, and checks the item row, the stored cover and the keyword. Make and Mobi write proper
 * books from the shared Author, Title and Description constants. The negative tests write plain
 * text under the same extensions. Scan writes the file before it opens the scan parameters, and it
 * closes their database before returning, so every assertion reads the catalogue after the plugin
 * run has ended.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Ionic.Zip;
using jalriRen.pellaNix;
using Xunit;

namespace jalriRen.Tests
{
    public class EbookTests
    {
        /// <summary>
        /// The expected item name is Author + " / " + Title, so FB2's separate first and last name
        /// must be joined with one space to give back Author.
        /// </summary>
        private const string Author = "Ann Author", Title = "A Title", Description = "About it";

        /// <summary>Runs only the e-book plugin on a file made by make, returns the item's id.</summary>
        private static ulong Scan(TestCatalog catalog, string name, Action<string> make)
        {
            TestCatalog.PluginsOff();
            // Settings are static, so each scan switches the e-book options on again instead of
            // relying on what an earlier test left.
            Settings.ScanEbookEnable = Settings.ScanEbookReplaceFilename = Settings.ScanEbookCreateKeyword = true;
            Settings.ScanEbookExtensions = ScanPluginEbook.DefaultExtensions;
            var path = Path.Combine(catalog.Folder, name);
            make(path);
            var scanParams = catalog.OpenParams();
            ulong id;
            TestCatalog.RunPlugins(scanParams, path, out id);
            scanParams.Database.CloseDatabase();
            return id;
        }

        [Theory]
        [InlineData("book.epub")]
        [InlineData("book3.epub")]
        [InlineData("book.fb2")]
        [InlineData("book.mobi")]
        public void BookGetsAuthorTitleDescriptionCoverAndTag(string name)
        {
            using (var catalog = new TestCatalog())
            {
                var id = Scan(catalog, name, Make);
                var row = catalog.Query("select name, comments, itype from w3_items where id = @p0", id)[0];
                Assert.Equal(Author + " / " + Title, row[0]);
                Assert.Equal(Description, row[1]);
                Assert.Equal(7L, Convert.ToInt64(row[2]));
                // Exactly one picture row means the cover was found and stored, whichever of the
                // four book kinds carried it.
                Assert.Equal(1L, catalog.Scalar("select count(*) from w3_picture where id_item = @p0", id));
                Assert.Equal(Author, catalog.Scalar("select i.name from w3_keyword_links k join w3_items i on i.id = k.id_keyword where k.id_item = @p0", id));
            }
        }

        [Fact]
        public void MobiWithoutExthIsNamedByItsFullName()
        {
            using (var catalog = new TestCatalog())
            {
                // Mobi(false, ...) leaves EXTH out, so there is no author or title, and only the
                // full name stored in record 0 can name the item.
                var id = Scan(catalog, "plain.mobi", path => File.WriteAllBytes(path, Mobi(false, Png())));
                Assert.Equal("Full Name", catalog.Scalar("select name from w3_items where id = @p0", id));
            }
        }

        [Theory]
        [InlineData("text.epub")]
        [InlineData("text.fb2")]
        [InlineData("text.mobi")]
        public void FileThatIsNoBookKeepsItsName(string name)
        {
            using (var catalog = new TestCatalog())
            {
                // The same text is written under every extension, so the plugin must reject it by
                // content and not by extension.
                var id = Scan(catalog, name, path => File.WriteAllText(path, "<p>no book at all, just some text</p>"));
                var row = catalog.Query("select name, itype from w3_items where id = @p0", id)[0];
                Assert.Equal(name, row[0]);
                Assert.NotEqual(7L, Convert.ToInt64(row[1]));
            }
        }

        private static byte[] Png()
        {
            using (var bitmap = new Bitmap(8, 12))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static void Make(string path)
        {
            var png = Png();
            if (path.EndsWith(".fb2"))
            {
                // The cover is linked by "#c.png" and held base64-encoded in a binary element with
                // the matching id, so the reader must resolve that fragment to find the picture.
                File.WriteAllText(path, "<?xml version=\"1.0\"?><FictionBook xmlns=\"http://www.gribuser.ru/xml/fictionbook/2.0\" xmlns:l=\"http://www.w3.org/1999/xlink\">" +
                    $"<description><title-info><author><first-name>Ann</first-name><last-name>Author</last-name></author><book-title>{Title}</book-title>" +
                    $"<annotation><p>{Description}</p></annotation><coverpage><image l:href=\"#c.png\"/></coverpage></title-info></description>" +
                    $"<body/><binary id=\"c.png\" content-type=\"image/png\">{Convert.ToBase64String(png)}</binary></FictionBook>");
            }
            else if (path.EndsWith(".mobi"))
            {
                File.WriteAllBytes(path, Mobi(true, png));
            }
            else
            {
                // book.epub names its cover with the EPUB 2 meta, book3.epub with the EPUB 3 property.
                var epub3 = path.EndsWith("3.epub");
                using (var zip = new ZipFile())
                {
                    // The mimetype entry is added first, as EPUB expects it to be the archive's
                    // first entry.
                    zip.AddEntry("mimetype", Encoding.ASCII.GetBytes("application/epub+zip"));
                    zip.AddEntry("META-INF/container.xml", "<container xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles>" +
                        "<rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                    zip.AddEntry("OEBPS/content.opf", "<package xmlns=\"http://www.idpf.org/2007/opf\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\">" +
                        $"<dc:title>{Title}</dc:title><dc:creator>{Author}</dc:creator><dc:description>{Description}</dc:description>" +
                        (epub3 ? "" : "<meta name=\"cover\" content=\"c\"/>") + "</metadata><manifest>" +
                        "<item id=\"t\" href=\"text.xhtml\" media-type=\"application/xhtml+xml\"/>" +
                        $"<item id=\"c\" href=\"img/my%20cover.png\" media-type=\"image/png\"{(epub3 ? " properties=\"cover-image\"" : "")}/></manifest></package>");
                    // The entry name has a real space while the manifest href is percent-encoded,
                    // so the reader must decode the href and join it to OEBPS/, the folder of
                    // content.opf, to reach this entry.
                    zip.AddEntry("OEBPS/img/my cover.png", png);
                    zip.Save(path);
                }
            }
        }

        /// <summary>
        /// A MOBI of two records: record 0 (PalmDOC header, MOBI header, EXTH when asked, full name)
        /// and the cover picture as the first image record.
        /// </summary>
        private static byte[] Mobi(bool withExth, byte[] cover)
        {
            // Be writes a 32-bit value big-endian: Be(0x0102) gives 00 00 01 02.
            byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
            void Put(byte[] buffer, int at, byte[] data) => Array.Copy(data, 0, buffer, at, data.Length);
            var exth = new List<byte>();
            // An EXTH record is type, length and data, and the length counts its own 8 header
            // bytes: "Ann Author" is 10 bytes, so that record's length is 18.
            void Record(int type, byte[] data) { exth.AddRange(Be(type)); exth.AddRange(Be(data.Length + 8)); exth.AddRange(data); }
            Record(100, Encoding.UTF8.GetBytes(Author));
            Record(103, Encoding.UTF8.GetBytes(Description));
            Record(503, Encoding.UTF8.GetBytes(Title));
            Record(201, Be(0));
            exth.InsertRange(0, Encoding.ASCII.GetBytes("EXTH"));
            // At this point exth.Count is 4 for "EXTH" plus 61 for the records (18 + 16 + 15 +
            // 12). Adding the 8 bytes of length and count gives 73, the full EXTH size.
            exth.InsertRange(4, Be(exth.Count + 8));
            exth.InsertRange(8, Be(4));
            if (!withExth)
            {
                exth.Clear();
            }
            var mobi = new byte[0xE8];
            Put(mobi, 0, Encoding.ASCII.GetBytes("MOBI"));
            Put(mobi, 4, Be(mobi.Length));
            Put(mobi, 0x0C, Be(65001));
            // The full name starts after the 16-byte PalmDOC header, this 232-byte header and
            // EXTH: 16 + 232 + 73 = 321 with EXTH, or 248 without it. The 9 at 0x48 is the byte
            // length of "Full Name".
            Put(mobi, 0x44, Be(16 + mobi.Length + exth.Count));
            Put(mobi, 0x48, Be(9));
            Put(mobi, 0x5C, Be(1));
            Put(mobi, 0x70, Be(withExth ? 0x40 : 0));
            var record0 = new List<byte>(new byte[16]);
            record0.AddRange(mobi);
            record0.AddRange(exth);
            record0.AddRange(Encoding.ASCII.GetBytes("Full Name"));
            // A 78-byte Palm database header is followed by two 8-byte record entries. The record
            // count of 2 sits in the low byte at 77.
            var file = new byte[78 + 16];
            Put(file, 60, Encoding.ASCII.GetBytes("BOOKMOBI"));
            file[77] = 2;
            Put(file, 78, Be(file.Length));
            // Each entry starts with its record's offset: record 0 at 94, right after the entries,
            // and the cover at 94 plus the length of record 0.
            Put(file, 86, Be(file.Length + record0.Count));
            var result = new List<byte>(file);
            result.AddRange(record0);
            result.AddRange(cover);
            return result.ToArray();
        }
    }
}
