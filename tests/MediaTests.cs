/*
 * Checks the MediaInfo and Id3 plugins and the FFmpeg frame grab on files that ffmpeg generates
 * for each test. Each test first sets its media switches. Scan then turns off the other plugins,
 * writes the file, runs the plugins and returns the ScanParams so their counters can be read. The
 * tests read tag rows, item names and types, keywords, pictures and the custom-field JSON back
 * from the catalogue. A text file named .mp3 is used to show that neither plugin takes a file that
 * is not audio.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using jalriRen.FFmpeg;
using jalriRen.pellaNix;
using Xunit;

namespace jalriRen.Tests
{
    public class MediaTests
    {

        /// <summary>Makes a file with Debian's ffmpeg.</summary>
        private static void Ffmpeg(string arguments)
        {
            // Runs ffmpeg without a shell and fails the test unless it exits with 0. -nostdin
            // stops it from waiting on input, and -y lets it overwrite an existing file.
            using (var process = Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -loglevel error -y " + arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>An MP3 with ID3v2 tags and a red cover.</summary>
        private static void MakeMp3(string path)
        {
            // Two generated inputs are used: a one-second sine for the audio and a single 32x32
            // red frame encoded as MJPEG for the cover. The metadata options give the ID3v2.3 tags
            // the tests read back.
            Ffmpeg("-f lavfi -i sine=duration=1 -f lavfi -i color=c=red:size=32x32:duration=1 -map 0:a -map 1:v -frames:v 1 -c:v mjpeg -id3v2_version 3"
                   + " -metadata artist=Artist -metadata title=Title -metadata album=Album -metadata date=2001 -metadata track=4 \"" + path + "\"");
        }

        /// <summary>Runs the enabled plugins on the file made by make, as the scanner does.</summary>
        private static ScanParams Scan(TestCatalog catalog, string name, Action<string> make, out ulong id, out bool processed)
        {
            // Only the plugins outside the media pair are turned off here; the MediaInfo and Id3
            // switches stay as each test set them before calling.
            Settings.ScanPicsEnable = Settings.ScanExifEnable = Settings.ScanArchivesEnable = Settings.ScanRawEnable = false;
            Settings.ScanTextEnable = Settings.ScanHtmlEnable = Settings.ScanEbookEnable = Settings.ScanGeneralThumbnails = false;
            Settings.ScanMediaInfoExtensions = ScanPluginMediaInfo.DefaultExtensions;
            Settings.ScanId3Extensions = ScanPluginId3.DefaultExtensions;
            var path = Path.Combine(catalog.Folder, name);
            make(path);
            var scanParams = catalog.OpenParams();
            processed = TestCatalog.RunPlugins(scanParams, path, out id);
            scanParams.Database.CloseDatabase();
            // scanParams is returned after its database is closed so the caller can still read
            // counters such as Videos and Music.
            return scanParams;
        }

        private static SimpleJson CustomFields(TestCatalog catalog, ulong id)
        {
            var json = new SimpleJson();
            // Parse must succeed, so a missing or malformed fields value fails the test here and
            // not at a later Get.
            Assert.True(json.Parse((string)catalog.Scalar("select fields from w3_customfieldInfo where id_item = @p0", id)));
            return json;
        }

        [Fact]
        public void VideoGetsItsStreamsAndAFrame()
        {
            Settings.ScanMediaInfoEnable = Settings.ScanMediaInfoThumbnails = true;
            Settings.ScanMediaPreferFFmpeg = Settings.ScanId3Enable = false;
            using (var catalog = new TestCatalog())
            {
                var scanParams = Scan(catalog, "clip.mp4", path => Ffmpeg("-f lavfi -i testsrc=duration=1:size=64x48:rate=10 -f lavfi -i sine=duration=1"
                    + " -metadata:s:a:0 language=eng -shortest \"" + path + "\""), out var id, out var processed);
                Assert.True(processed);
                var json = CustomFields(catalog, id);
                // Fields are compared by index. 64 and 48 come from size=64x48, 10.000 from
                // rate=10 and "en" from language=eng in the command above.
                Assert.Equal(new[] { "1", "1", "AAC", "1", "44100", "en", "64", "48", "AVC", "10.000" },
                    new[] { json.Get(0), json.Get(1), json.Get(10), json.Get(11), json.Get(12), json.Get(15), json.Get(22), json.Get(21), json.Get(23), json.Get(24) });
                Assert.Equal(6L, catalog.Scalar("select itype from w3_items where id = @p0", id));
                Assert.Equal(1, scanParams.Videos);
                Assert.Equal(1L, catalog.Scalar("select count(*) from w3_picture where id_item = @p0", id));
            }
        }

        [Fact]
        public async Task FrameGrabFailsWhenFfmpegFailsOrStalls()
        {
            Settings.ScanPluginTimeoutEnabled = true;
            // A one-second plugin timeout limits how long SaveScreenshot may wait on ffmpeg.
            Settings.ScanPluginTimeout = 1;
            using (var catalog = new TestCatalog())
            {
                var frame = Path.Combine(catalog.Folder, "frame.png");
                // A file that does not exist must give false, not an exception.
                Assert.False(new FFmpegTools(Path.Combine(catalog.Folder, "none.mp4")).SaveScreenshot(frame, 0));
                // ffmpeg waits on a named pipe that nothing writes to
                var pipe = Path.Combine(catalog.Folder, "stalled.mp4");
                // mkfifo makes a named pipe. No writer ever opens it, so ffmpeg blocks on it and
                // only the timeout can end the grab.
                TestProgram.Run("mkfifo", "\"" + pipe + "\"").WaitForExit();
                var grab = Task.Run(() => new FFmpegTools(pipe).SaveScreenshot(frame, 0));
                // WhenAny returns grab only if it ends before the 30-second delay, which is far
                // above the 1-second timeout; otherwise Assert.Same fails.
                Assert.Same(grab, await Task.WhenAny(grab, Task.Delay(30000)));
                Assert.False(await grab);
            }
        }

        [Fact]
        public void TaggedMp3IsRenamedTaggedGetsItsCoverAndCountsOnce()
        {
            Settings.ScanMediaInfoEnable = Settings.ScanId3Enable = true;
            Settings.ScanId3ReplaceFilename = Settings.ScanId3AddTrackNumber = Settings.ScanId3CreateKeyword = Settings.ScanId3Thumb = true;
            using (var catalog = new TestCatalog())
            {
                var scanParams = Scan(catalog, "song.mp3", MakeMp3, out var id, out var processed);
                Assert.True(processed);
                var row = catalog.Query("select artist, title, album, year, track from w3_id3Info where id_item = @p0", id)[0];
                Assert.Equal(new object[] { "Artist", "Title", "Album", "2001", "4" }, row);
                // The new name puts the track number, zero-padded to two digits, in front of
                // "Artist - Title".
                Assert.Equal(new object[] { "04. Artist - Title", 3L }, catalog.Query("select name, itype from w3_items where id = @p0", id)[0]);
                Assert.Equal("Artist", catalog.Scalar("select i.name from w3_keyword_links k join w3_items i on i.id = k.id_keyword where k.id_item = @p0", id));
                Assert.Equal(1L, catalog.Scalar("select count(*) from w3_picture where id_item = @p0", id));
                var json = CustomFields(catalog, id);
                // MediaInfo also ran and wrote its custom fields, yet Music below is 1, so the
                // file is counted once even though two plugins handled it.
                Assert.Equal(new[] { "1", "0", "MPEG Audio" }, new[] { json.Get(0), json.Get(1), json.Get(10) });
                Assert.Equal(1, scanParams.Music);
            }
        }

        [Fact]
        public void Id3AloneKeepsTheNameWithItsOptionsOffAndStillCountsMusic()
        {
            // MediaInfo is off and every Id3 option is off, yet the tags are still stored, the
            // name stays and the music count still rises.
            Settings.ScanMediaInfoEnable = Settings.ScanId3ReplaceFilename = Settings.ScanId3CreateKeyword = Settings.ScanId3Thumb = false;
            Settings.ScanId3Enable = true;
            using (var catalog = new TestCatalog())
            {
                var scanParams = Scan(catalog, "song.mp3", MakeMp3, out var id, out _);
                Assert.Equal("Title", catalog.Scalar("select title from w3_id3Info where id_item = @p0", id));
                Assert.Equal(new object[] { "song.mp3", 3L }, catalog.Query("select name, itype from w3_items where id = @p0", id)[0]);
                Assert.Equal(0L, catalog.Scalar("select count(*) from w3_keyword_links where id_item = @p0", id));
                Assert.Equal(0L, catalog.Scalar("select count(*) from w3_picture where id_item = @p0", id));
                Assert.Equal(1, scanParams.Music);
            }
        }

        [Fact]
        public void TextNamedMp3IsLeftAlone()
        {
            Settings.ScanMediaInfoEnable = Settings.ScanId3Enable = Settings.ScanId3ReplaceFilename = true;
            using (var catalog = new TestCatalog())
            {
                var scanParams = Scan(catalog, "fake.mp3", path => File.WriteAllText(path, "no sound at all, just some text"), out var id, out var processed);
                // Neither plugin handles text under an .mp3 name, so RunPlugins reports false and
                // no tag row, field row or music count is written.
                Assert.False(processed);
                Assert.Equal("fake.mp3", catalog.Scalar("select name from w3_items where id = @p0", id));
                Assert.Equal(0L, catalog.Scalar("select count(*) from w3_id3Info where id_item = @p0", id));
                Assert.Equal(0L, catalog.Scalar("select count(*) from w3_customfieldInfo where id_item = @p0", id));
                Assert.Equal(0, scanParams.Music);
            }
        }
    }
}
