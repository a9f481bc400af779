/*
 * Checks the raw-photo plugin on a DNG built from a System.Drawing TIFF and on a file the helper
 * cannot read. MakeTiff adds a second IFD holding a JPEG thumbnail by hand, and exiftool then
 * writes the camera fields, so the plugin has both metadata and a preview to take. Scan turns on
 * only the raw plugin, runs it on one path and closes the database before the test queries the
 * catalogue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using jalriRen.pellaNix;
using Xunit;

namespace jalriRen.Tests
{
    public class RawTests
    {
        /// <summary>Runs only the raw plugin (and its helper) on a file, returns the item's id.</summary>
        private static ulong Scan(TestCatalog catalog, string path)
        {
            TestCatalog.PluginsOff();
            Settings.ScanRawEnable = true;
            Settings.ScanRawExtensions = ScanPluginRaw.DefaultExtensions;
            var scanParams = catalog.OpenParams();
            ulong id;
            TestCatalog.RunPlugins(scanParams, path, out id);
            scanParams.Database.CloseDatabase();
            return id;
        }

        [Fact]
        public void DngGetsCameraFieldsPreviewAndRawType()
        {
            using (var catalog = new TestCatalog())
            {
                var path = Path.Combine(catalog.Folder, "photo.dng");
                MakeTiff(path);
                // The helper's temporary files are counted before the scan, so any left behind
                // afterwards show up as a difference.
                var tempFiles = Directory.GetFiles(Path.GetTempPath(), "rawwcget-*").Length;
                var id = Scan(catalog, path);
                var exif = catalog.Query("select camera_make, camera_model, date_taken, width from w3_exifInfo where id_item = @p0", id)[0];
                // Make, model and date come from the exiftool call in MakeTiff; the width of 64 is
                // the bitmap's, read back as text.
                Assert.Equal(new object[] { "Maker", "Model 1", "2021-05-06 07:08:09", "64" }, exif);
                var row = catalog.Query("select comments, itype from w3_items where id = @p0", id)[0];
                Assert.Equal("About it", row[0]);
                Assert.Equal(5L, Convert.ToInt64(row[1]));
                Assert.Equal(1L, catalog.Scalar("select count(*) from w3_picture where id_item = @p0", id));
                // the helper's JSON file and preview are gone
                Assert.Equal(tempFiles, Directory.GetFiles(Path.GetTempPath(), "rawwcget-*").Length);
            }
        }

        [Fact]
        public void FileTheHelperCannotReadGetsNoCameraFields()
        {
            using (var catalog = new TestCatalog())
            {
                // A .nef the helper cannot read must leave neither camera fields nor a preview.
                var id = Scan(catalog, catalog.MakeFile("photo.nef"));
                Assert.Equal(0L, catalog.Scalar("select count(*) from w3_exifInfo where id_item = @p0", id));
                Assert.Equal(0L, catalog.Scalar("select count(*) from w3_picture where id_item = @p0", id));
            }
        }

        /// <summary>
        /// A 64x48 TIFF from System.Drawing, with an IFD1 holding a JPEG thumbnail; exiftool adds the
        /// camera fields.
        /// </summary>
        private static void MakeTiff(string path)
        {
            using (var bitmap = new Bitmap(64, 48))
            {
                bitmap.Save(path, ImageFormat.Tiff);
            }
            var tiff = new List<byte>(File.ReadAllBytes(path));
            // The 4-byte offset of IFD0 sits at byte 4, after the byte-order mark and the magic
            // number.
            var ifd0 = BitConverter.ToInt32(tiff.ToArray(), 4);
            // An IFD is a 2-byte entry count and 12-byte entries, so the 4-byte next-IFD offset
            // follows them. With 10 entries at offset 8, it lies at 8 + 2 + 120 = 130.
            var nextIfd = ifd0 + 2 + 12 * BitConverter.ToUInt16(tiff.ToArray(), ifd0);
            // An odd-length file gets one padding byte so that IFD1, placed at the end, starts on
            // an even offset.
            if (tiff.Count % 2 == 1)
            {
                tiff.Add(0);
            }
            var ifd1 = tiff.Count;
            // IFD0's next-IFD offset is overwritten in place so it points at IFD1.
            tiff.RemoveRange(nextIfd, 4);
            tiff.InsertRange(nextIfd, BitConverter.GetBytes(ifd1));
            byte[] jpeg;
            using (var thumbnail = new Bitmap(32, 24))
            using (var stream = new MemoryStream())
            {
                thumbnail.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // Compression = old JPEG, JPEGInterchangeFormat and its length, no next IFD
            void Entry(int tag, int type, int value)
            {
                tiff.AddRange(BitConverter.GetBytes((short)tag));
                tiff.AddRange(BitConverter.GetBytes((short)type));
                // The count is always 1, and the 4-byte value field also carries the SHORT value
                // of type 3 in its low bytes.
                tiff.AddRange(BitConverter.GetBytes(1));
                tiff.AddRange(BitConverter.GetBytes(value));
            }
            tiff.AddRange(BitConverter.GetBytes((short)3));
            Entry(0x103, 3, 6);
            // The JPEG starts after IFD1 itself: 2 bytes of count, 3 entries of 12 bytes and a
            // 4-byte zero next offset. With IFD1 at 1000, that is 1042.
            Entry(0x201, 4, ifd1 + 2 + 3 * 12 + 4);
            Entry(0x202, 4, jpeg.Length);
            tiff.AddRange(BitConverter.GetBytes(0));
            tiff.AddRange(jpeg);
            File.WriteAllBytes(path, tiff.ToArray());
            using (var exiftool = Process.Start(new ProcessStartInfo("exiftool", "-q -overwrite_original -Make=Maker \"-Model=Model 1\" " +
                "\"-DateTimeOriginal=2021:05:06 07:08:09\" \"-ImageDescription=About it\" \"" + path + "\"") { UseShellExecute = false }))
            {
                exiftool.WaitForExit();
            }
        }
    }
}
