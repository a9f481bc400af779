using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using jalriRen.FFmpeg;
using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Reads the streams of an audio or video file with the MediaInfo library into the media
    /// fields (12000 and up), and gives a video a preview frame.
    /// </summary>
    internal class ScanPluginMediaInfo : ScanPluginBase
    {
        /// <summary>
        /// MediaInfo stream kinds, as its C interface numbers them.
        /// </summary>
        private const int kStreamGeneral = 0;
        private const int kStreamVideo = 1;
        private const int kStreamAudio = 2;

        /// <summary>
        /// MediaInfo_info_C values: the value of a parameter, looked up by its name.
        /// </summary>
        private const int kInfoText = 1;
        private const int kInfoName = 0;

        /// <summary>
        /// One stream block is 100 fields wide, and the media area ends at 12999, so only the
        /// first 10 streams of each kind get a block.
        /// </summary>
        private const int kMaxStreamBlocks = 10;
        private const int kStreamBlockWidth = 100;

        // The char (A) entry points of the C interface. With the "CharSet" option set to UTF-8
        // they take and give UTF-8 on every system, whereas the wchar_t ones differ in width
        // between Windows (2 bytes) and Linux (4 bytes). Under Mono the exe's config maps
        // MediaInfo.dll to libmediainfo.so.0.
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_New();

        [DllImport("MediaInfo.dll")]
        private static extern void MediaInfoA_Delete(IntPtr handle);

        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Option(IntPtr handle, byte[] option, byte[] value);

        [DllImport("MediaInfo.dll")]
        private static extern UIntPtr MediaInfoA_Open(IntPtr handle, byte[] fileName);

        [DllImport("MediaInfo.dll")]
        private static extern void MediaInfoA_Close(IntPtr handle);

        [DllImport("MediaInfo.dll")]
        private static extern UIntPtr MediaInfoA_Count_Get(IntPtr handle, int streamKind, IntPtr streamNumber);

        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Get(IntPtr handle, int streamKind, IntPtr streamNumber, byte[] parameter, int kindOfInfo, int kindOfSearch);

        /// <summary>
        /// Gets default extensions handled by this plugin.
        /// </summary>
        public static string DefaultExtensions
        {
            get { return ".avi; .mkv; .mp4; .m4v; .mov; .wmv; .asf; .mpg; .mpeg; .vob; .ts; .m2ts; .mts; .flv; .webm; .3gp; .ogv; .mp3; .wav; .flac; .ogg; .m4a; .wma; .aac; .ac3; .ape; .opus;"; }
        }

        public ScanPluginMediaInfo()
        {
            ParseTheExtensionsList(Settings.ScanMediaInfoExtensions);
        }

        /// <summary>
        /// Returns false when the library cannot open the file or finds neither an audio nor a
        /// video stream in it; the item is then left as it was.
        /// </summary>
        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            var handle = IntPtr.Zero;
            try
            {
                handle = MediaInfoA_New();
                MediaInfoA_Option(handle, ToUtf8("CharSet"), ToUtf8("UTF-8"));
                if (MediaInfoA_Open(handle, ToUtf8(path)) == UIntPtr.Zero)
                {
                    Logger.WriteLine("MediaInfo cannot open " + path, Logger.Levels.DebugMessage);
                    return false;
                }

                var audioCount = (int)MediaInfoA_Count_Get(handle, kStreamAudio, new IntPtr(-1));
                var videoCount = (int)MediaInfoA_Count_Get(handle, kStreamVideo, new IntPtr(-1));
                if (audioCount == 0 && videoCount == 0)
                {
                    return false;
                }

                item.SetValue(w3Consts.W3_FIELD_MEDIA_AUDIO_COUNT, audioCount);
                item.SetValue(w3Consts.W3_FIELD_MEDIA_VIDEO_COUNT, videoCount);
                item.SetValue(w3Consts.W3_FIELD_MEDIA_GENERAL_ARTIST, Get(handle, kStreamGeneral, 0, "Performer"));
                item.SetValue(w3Consts.W3_FIELD_MEDIA_GENERAL_ALBUM, Get(handle, kStreamGeneral, 0, "Album"));
                // In milliseconds.
                var duration = Get(handle, kStreamGeneral, 0, "Duration");
                item.SetValue(w3Consts.W3_FIELD_MEDIA_GENERAL_DURATION, duration);
                item.SetValue(w3Consts.W3_FIELD_MEDIA_GENERAL_TRACK, Get(handle, kStreamGeneral, 0, "Track/Position"));

                for (var i = 0; i < audioCount && i < kMaxStreamBlocks; i++)
                {
                    var shift = i * kStreamBlockWidth;
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_AUDIO_FORMAT + shift, Get(handle, kStreamAudio, i, "Format"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_AUDIO_CHANNELS + shift, Get(handle, kStreamAudio, i, "Channel(s)"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_AUDIO_SAMPLINGRATE + shift, Get(handle, kStreamAudio, i, "SamplingRate"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_AUDIO_BITRATE + shift, Get(handle, kStreamAudio, i, "BitRate"));
                    // The format is already kept above, so the codec is the container's codec id,
                    // e.g. "mp4a-40-2" for AAC in MP4.
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_AUDIO_CODEC + shift, Get(handle, kStreamAudio, i, "CodecID"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_AUDIO_LANGUAGE + shift, Get(handle, kStreamAudio, i, "Language"));
                }

                for (var i = 0; i < videoCount && i < kMaxStreamBlocks; i++)
                {
                    var shift = i * kStreamBlockWidth;
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_VIDEO_ASPECT_RATIO + shift, Get(handle, kStreamVideo, i, "DisplayAspectRatio"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_VIDEO_HEIGHT + shift, Get(handle, kStreamVideo, i, "Height"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_VIDEO_WIDTH + shift, Get(handle, kStreamVideo, i, "Width"));
                    // A video block has no format field, so its codec is the format name, e.g.
                    // "AVC", which tells more than the container's codec id.
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_VIDEO_CODEC + shift, Get(handle, kStreamVideo, i, "Format"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_VIDEO_FRAMERATE + shift, Get(handle, kStreamVideo, i, "FrameRate"));
                    item.SetValue(w3Consts.W3_FIELD_MEDIA_VIDEO_BITSPIXELS + shift, Get(handle, kStreamVideo, i, "Bits-(Pixel*Frame)"));
                }

                if (videoCount > 0)
                {
                    item.CatalogType = w3Consts.W3_TYPE_VIDEO;
                    scanParam.IncrementVideo();
                    if (Settings.ScanMediaInfoThumbnails)
                    {
                        SaveVideoThumbnail(path, duration, item, idItem, scanParam);
                    }
                }
                else
                {
                    item.CatalogType = w3Consts.W3_TYPE_AUDIO_TRACK;
                    scanParam.IncrementMusic();
                }
            }
            catch (Exception x)
            {
                Logger.WriteLine(x);
                return false;
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    MediaInfoA_Close(handle);
                    MediaInfoA_Delete(handle);
                }
            }
            return true;
        }

        /// <summary>
        /// The shell thumbnail, when it is not passed over for ffmpeg and it comes, is the
        /// preview; otherwise ffmpeg grabs the frame at a tenth of the duration into a temp file.
        /// No preview leaves the item without a picture and is not an error.
        /// </summary>
        private void SaveVideoThumbnail(string path, string durationMs, PropertyList item, ulong idItem, ScanParams scanParam)
        {
            using (var pictureHelper = new PictureHelper())
            {
                var loaded = !Settings.ScanMediaPreferFFmpeg && pictureHelper.LoadFromShell(path);
                if (!loaded)
                {
                    double duration;
                    double.TryParse(durationMs, NumberStyles.Float, CultureInfo.InvariantCulture, out duration);
                    var tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
                    try
                    {
                        loaded = new FFmpegTools(path).SaveScreenshot(tempFile, duration / 10)
                                 && File.Exists(tempFile)
                                 && pictureHelper.LoadFromFile(tempFile, true);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tempFile);
                        }
                        catch (Exception x)
                        {
                            Logger.WriteLine("Cannot delete temp file, saving for later", Logger.Levels.DebugMessage);
                            Logger.WriteLine(x, Logger.Levels.DebugMessage);
                            scanParam.TempFilesToDelete.Add(tempFile);
                        }
                    }
                }
                if (loaded && pictureHelper.SavePictureToDb(idItem, item, scanParam.Database))
                {
                    scanParam.SetLastThumbnail(pictureHelper.GetImage(), path);
                    item.SetValue((int)InterestingIntegers.ThumbnailImageExists, 1);
                }
            }
        }

        /// <summary>
        /// One parameter of one stream as text; empty when the stream lacks it.
        /// </summary>
        private static string Get(IntPtr handle, int streamKind, int streamNumber, string parameter)
        {
            return FromUtf8(MediaInfoA_Get(handle, streamKind, new IntPtr(streamNumber), ToUtf8(parameter), kInfoText, kInfoName));
        }

        /// <summary>
        /// A zero-terminated UTF-8 string for the library.
        /// </summary>
        private static byte[] ToUtf8(string value)
        {
            return Encoding.UTF8.GetBytes(value + "\0");
        }

        /// <summary>
        /// Reads the library's zero-terminated UTF-8 string; it stays owned by the library.
        /// </summary>
        private static string FromUtf8(IntPtr value)
        {
            if (value == IntPtr.Zero)
            {
                return string.Empty;
            }
            var length = 0;
            while (Marshal.ReadByte(value, length) != 0)
            {
                length++;
            }
            var bytes = new byte[length];
            Marshal.Copy(value, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
