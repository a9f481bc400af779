using System;
using System.IO;
using System.Linq;
using System.Text;
using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Reads the tags of an audio file (TagLib#) into the Id3 fields (6000 to 6010). Optionally it
    /// names the item after artist and title, makes the artist a tag and stores the embedded cover
    /// as the item's picture.
    /// </summary>
    internal class ScanPluginId3 : ScanPluginBase
    {
        /// <summary>
        /// Gets default extensions handled by this plugin.
        /// </summary>
        public static string DefaultExtensions
        {
            get { return ".mp3; .flac; .ogg; .oga; .opus; .m4a; .wma; .ape; .wv; .mpc; .aif; .aiff;"; }
        }

        public ScanPluginId3()
        {
            ParseTheExtensionsList(Settings.ScanId3Extensions);
        }

        /// <summary>
        /// Returns false when TagLib cannot read the file. A file without tags still gets its
        /// duration, bit rate, sample rate and channels.
        /// </summary>
        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    var tag = file.Tag;
                    var properties = file.Properties;
                    item.AddId3Info();
                    item.SetValue(CGlobals.Id3Artist, tag.JoinedPerformers ?? string.Empty);
                    item.SetValue(CGlobals.Id3Album, tag.Album ?? string.Empty);
                    item.SetValue(CGlobals.Id3Title, tag.Title ?? string.Empty);
                    item.SetValue(CGlobals.Id3Genre, tag.JoinedGenres ?? string.Empty);
                    item.SetValue(CGlobals.Id3Comments, tag.Comment ?? string.Empty);
                    // A missing track or year reads as 0 and is stored empty.
                    item.SetValue(CGlobals.Id3Track, tag.Track > 0 ? tag.Track.ToString() : string.Empty);
                    item.SetValue(CGlobals.Id3Year, tag.Year > 0 ? tag.Year.ToString() : string.Empty);
                    if (properties != null)
                    {
                        // Milliseconds, as the ID3 length frame counts; the bit rate is in kbit/s.
                        item.SetValue(CGlobals.Id3Duration, (long)properties.Duration.TotalMilliseconds);
                        item.SetValue(CGlobals.Id3Bitrate, properties.AudioBitrate);
                        item.SetValue(CGlobals.Id3SampleRate, properties.AudioSampleRate);
                        item.SetValue(CGlobals.Id3Channels, properties.AudioChannels);
                    }

                    if (Settings.ScanId3ReplaceFilename)
                    {
                        var name = MakeName(tag);
                        if (name.Length > 0)
                        {
                            item.CommonName = name;
                        }
                    }

                    if (Settings.ScanId3CreateKeyword)
                    {
                        foreach (var artist in tag.Performers.Where(a => !string.IsNullOrEmpty(a)))
                        {
                            var idTag = scanParam.Database.AddTag(artist);
                            if (idTag != 0)
                            {
                                scanParam.Database.LinkItemAndTag(idItem, idTag);
                            }
                        }
                    }

                    if (Settings.ScanId3Thumb)
                    {
                        SaveCover(tag, path, item, idItem, scanParam);
                    }
                }

                // The media info plugin runs first on a file both take. When it has filled the
                // media fields, it has already typed and counted the file (a video stays a video).
                if (!item.HasField(w3Consts.W3_FIELD_MEDIA_AUDIO_COUNT))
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
            return true;
        }

        /// <summary>
        /// "Artist - Title", either part alone when the other is empty, and with the track number
        /// first ("04. Artist - Title") when that option is on and the track is known. Empty when
        /// there is neither artist nor title.
        /// </summary>
        private static string MakeName(TagLib.Tag tag)
        {
            var sb = new StringBuilder(tag.JoinedPerformers ?? string.Empty);
            if (sb.Length > 0 && !string.IsNullOrEmpty(tag.Title))
            {
                sb.Append(" - ");
            }
            sb.Append(tag.Title);
            if (sb.Length > 0 && Settings.ScanId3AddTrackNumber && tag.Track > 0)
            {
                sb.Insert(0, tag.Track.ToString("00") + ". ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The front cover, or the first picture when none is marked as the front cover.
        /// </summary>
        private static void SaveCover(TagLib.Tag tag, string path, PropertyList item, ulong idItem, ScanParams scanParam)
        {
            var cover = tag.Pictures.FirstOrDefault(p => p.Type == TagLib.PictureType.FrontCover) ?? tag.Pictures.FirstOrDefault();
            if (cover == null)
            {
                return;
            }
            using (var pictureHelper = new PictureHelper())
            using (var stream = new MemoryStream(cover.Data.Data))
            {
                if (pictureHelper.LoadFromStream(stream, true) && pictureHelper.SavePictureToDb(idItem, item, scanParam.Database))
                {
                    scanParam.SetLastThumbnail(pictureHelper.GetImage(), path);
                    item.SetValue((int)InterestingIntegers.ThumbnailImageExists, 1);
                }
            }
        }
    }
}
