/*
 * Loads one image from the Windows shell thumbnail provider, an HBITMAP handle, a file or a
 * stream, keeps a private copy that can be shrunk to Settings.ScanPicsThumbSize and turned upright
 * from its EXIF orientation, and saves that copy as JPEG to the database. Each loader opens a
 * temporary image and hands it to LoadFromImage, which replaces the held picture with a clone or a
 * thumbnail; the loader then disposes the temporary image, so the held picture never shares the
 * source. Loaders report failure by returning false rather than throwing. The held picture stays
 * alive until the next load or Dispose.
 */
using System;
using System.Drawing;
using System.IO;
using jalriRen.pellaNix;

namespace jalriRen
{
    class PictureHelper : IDisposable
    {
        private Image _picture;

        public Image GetImage()
        {
            return _picture;
        }
        /// <summary>
        /// Set only by loads that ask for a thumbnail, and they keep the size from before
        /// shrinking: with a thumbnail size of 200, a 1600 by 1200 source leaves 1600 and 1200 here
        /// while the picture is 200 by 150.
        /// </summary>
        public int OriginalWidth { set; get; }
        public int OriginalHeight { set; get; }
        /// <summary>
        /// Get image from shell
        /// </summary>
        public bool LoadFromShell(string path)
        {
            try
            {
                // The previous picture is released before a new one replaces it; a failed load
                // leaves no picture.
                if (_picture != null)
                {
                    _picture.Dispose();
                    _picture = null;
                }
                // The shell already returns an image at thumbnail size, so LoadFromImage is told
                // not to shrink it again and only clones it.
                using (var image = ShellThumbnailGenerator.GetThumbnail(path, Settings.ScanPicsThumbSize, Settings.ScanPicsThumbSize, ShellThumbnailGenerator.ThumbnailOptions.ThumbnailOnly))
                {
                    return LoadFromImage(image, false);
                }
            }
            catch (Exception err)
            {
                Logger.WriteLine(err, Logger.Levels.CriticalError);
            }
            return false;
        }
        
        public bool LoadFromHBitmap(IntPtr hBitmap, bool makeThumbnail)
        {
            try
            {
                // The temporary Image is disposed after cloning, and the handle passed in stays
                // the caller's.
                using (var image = Image.FromHbitmap(hBitmap))
                {
                    return LoadFromImage(image, makeThumbnail);
                }
            }
            catch (Exception err)
            {
                Logger.WriteLine(err, Logger.Levels.Warning);
            }
            return false;
        }

        public static Image CloneImage(Image sourceImg)
        {
            // Clone gives an independent copy, so the source can be disposed afterwards, and a
            // null source returns null.
            return sourceImg != null ? (Image)sourceImg.Clone() : null;
        }
        
        private bool LoadFromImage(Image image, bool makeThumbnail)
        {
            if (image == null)
            {
                return false;
            }
            try
            {
                // The previous picture is released before a new one replaces it.
                _picture?.Dispose();
                _picture = null;
                if (makeThumbnail)
                {
                    OriginalHeight = image.Height;
                    OriginalWidth = image.Width;
                    // Shrinking happens only if one side exceeds the thumbnail size: with size
                    // 200, a 150 by 100 image is just cloned, while a 300 by 100 image is scaled
                    // down.
                    makeThumbnail = makeThumbnail && (image.Width > Settings.ScanPicsThumbSize || image.Height > Settings.ScanPicsThumbSize); 
                    Logger.WriteLine("PictureHelper.LoadFromImage - an attempt to make thumbnail", Logger.Levels.DebugMessage);
                    _picture = makeThumbnail ? CreateThumbnail(image) : CloneImage(image);
                    Logger.WriteLine(string.Format("PictureHelper.LoadFromImage - thumbnail created: {0}", _picture != null), Logger.Levels.DebugMessage);
                }
                else
                {
                    Logger.WriteLine("PictureHelper.LoadFromImage - an attempt to clone image", Logger.Levels.DebugMessage);
                    _picture = CloneImage(image);
                    Logger.WriteLine(string.Format("PictureHelper.LoadFromImage - image cloned: {0}", _picture != null), Logger.Levels.DebugMessage);
                }
                // A null picture, for example after CreateThumbnail failed, reports false.
                return _picture != null;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Get picture from file
        /// </summary>
        public bool LoadFromFile(string path, bool makeThumbnail)
        {
            try
            {
                // Any failure, such as a missing or unreadable file, returns false and writes
                // nothing to the log.
                using (var image = Image.FromFile(path))
                {
                    return LoadFromImage(image, makeThumbnail);
                }
            }
            catch (Exception )
            {
            }
            return false;
        }

        public bool LoadFromStream(Stream stream, bool makeThumbnail)
        {
            try
            {
                // The false argument turns off embedded color management, so color profiles stored
                // in the image are not applied.
                using (var image = Image.FromStream(stream, false))
                {
                    return LoadFromImage(image, makeThumbnail);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e, Logger.Levels.CriticalError);
            }
            return false;
        }

        /// <summary>
        /// Make thumbnail
        /// </summary>
        private Image CreateThumbnail(Image src)
        {
            Logger.WriteLine("PictureHelper.CreateThumbnail started", Logger.Levels.DebugMessage);
            uint orientation = 1;
            try
            {
                // This is the EXIF Orientation tag. If the image lacks the tag, GetPropertyItem
                // throws, and the catch below keeps orientation at 1.
                const int PropertyTagOrientation = 0x0112;
                // get exif tags
                var prop = src.GetPropertyItem(PropertyTagOrientation);
                if (prop != null)
                {
                    orientation = BytesToUInt(prop.Value);
                }
            }
            catch(Exception err)
            {
                Logger.WriteLine(err, Logger.Levels.Warning);
                orientation = 1;
            }
            // recount
            try
            {
                var iSrcHeight = src.Height;
                var iSrcWidth = src.Width;
                var sizeThumbnail = Settings.ScanPicsThumbSize;
                float ratio;
                if (iSrcWidth > iSrcHeight)
                {
                    // The longer side sets the scale, so that side ends up at the thumbnail size:
                    // 1600 by 1200 with size 200 gives a ratio of 8 and a 200 by 150 thumbnail.
                    ratio = ((float)iSrcWidth) / sizeThumbnail;
                }
                else
                {
                    ratio = ((float)iSrcHeight) / sizeThumbnail;
                }
                // A ratio below 1 would enlarge small images, so those keep their own size.
                if (ratio < 1)
                {
                    ratio = 1;
                }
                var iThumbWidth = Convert.ToInt32(iSrcWidth / ratio);
                var iThumbHeight = Convert.ToInt32(iSrcHeight / ratio);
                // debug hack for img.save crash
                if (iThumbHeight <= 3)
                    iThumbHeight = 3;
                if (iThumbWidth <= 3)
                    iThumbWidth = 3;
                // create image
                Image ret = new Bitmap(src, iThumbWidth, iThumbHeight);
                // Values 1 to 8 follow the EXIF orientation meanings. Any other value, including 0
                // from an empty tag, leaves the image as scaled.
                switch (orientation)
                {
                    case 1:
                        // No rotation required.
                        break;
                    case 2:
                        ret.RotateFlip(RotateFlipType.RotateNoneFlipX);
                        break;
                    case 3:
                        ret.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case 4:
                        ret.RotateFlip(RotateFlipType.Rotate180FlipX);
                        break;
                    case 5:
                        ret.RotateFlip(RotateFlipType.Rotate90FlipX);
                        break;
                    case 6:
                        ret.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case 7:
                        ret.RotateFlip(RotateFlipType.Rotate270FlipX);
                        break;
                    case 8:
                        ret.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                }
                Logger.WriteLine("PictureHelper.CreateThumbnail completed", Logger.Levels.DebugMessage);
                return ret;
            }
            catch (Exception err)
            {
                Logger.WriteLine(err, Logger.Levels.CriticalError);
                return null;
            }
        }

        // just cast full value
        private uint BytesToUInt(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return 0;
            }
            try
            {
                // BitConverter reads in the machine's byte order, so a 2-byte EXIF short such as
                // {6, 0} yields 6 on a little-endian machine. Lengths other than 2, 4 or 8 use
                // only the first byte, and an 8-byte value is cut to its low 32 bits.
                switch (data.Length)
                {
                    case 4:
                        return BitConverter.ToUInt32(data, 0);
                    case 2:
                        return BitConverter.ToUInt16(data, 0);
                    case 8:
                        return (uint)BitConverter.ToUInt64(data, 0);
                    default:
                        return data[0];
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public bool SavePictureToDb(ulong idItem, PropertyList item, w3Db database)
        {
            try
            {
                using (MemoryStream pic = new MemoryStream())
                {
                    // The picture is always re-encoded as JPEG. If no picture is loaded, the
                    // exception that follows is caught and false is returned.
                    _picture.Save(pic, System.Drawing.Imaging.ImageFormat.Jpeg);
                    return database.SavePicture(idItem, pic);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (_picture != null)
            {
                _picture.Dispose();
            }
        }

    }
}
