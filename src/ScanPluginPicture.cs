/*
 * Catalogs one picture file. When EXIF reading is on and the extension is in the EXIF list,
 * ProcessExif first copies EXIF tags into the item's properties and, if allowed, stores the
 * embedded JPEG thumbnail as the item's preview. Only when no embedded thumbnail was saved does
 * ProcessFile decode the whole image through PictureHelper, skip tiny images, and store a
 * generated preview. GrabExifProperty turns each tag into a string property, and ProcessExif then
 * merges the EXIF user comment into the item's comment. The picture counter on ScanParams is
 * raised once per processed picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using ExifLib;
using jalriRen.pellaNix;

namespace jalriRen
{
    internal class ScanPluginPicture : ScanPluginBase
    {
        /// <summary>
        /// Lower-case extensions, each with its leading dot, whose files are tried for EXIF; filled
        /// by the constructor from Settings.ScanExifExtensions.
        /// </summary>
        protected readonly HashSet<string> _supportedExifExtensions = new HashSet<string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScanPluginPicture()
        {
            // ParseTheExtensionsList handles the picture list, and the EXIF list is parsed
            // separately because a file can be in one list and not the other. For example, .tif is
            // in the default EXIF list but not in the default picture list.
            ParseTheExtensionsList(Settings.ScanPicsExtensions);

            var exifExtsArray = Settings.ScanExifExtensions.Split(new[] { ';' });
            foreach(var oneExt in exifExtsArray)
            {
                // Trimming and lower-casing turn ".jpg; .JPEG;" into ".jpg" and ".jpeg"; the empty
                // item after the trailing semicolon is dropped by the check below.
                var normalizedExt = oneExt.Trim().ToLowerInvariant();
                if(!string.IsNullOrEmpty(normalizedExt))
                {
                    _supportedExifExtensions.Add(normalizedExt);
                }
            }
        }

        /// <summary>
        /// Gets default extensions handled by this plugin.
        /// </summary>
        public static string DefaultExtensions
        {
            // Used by Settings as the default when no list is stored; items are separated by ';'
            // and may carry spaces.
            get { return ".jpg; .png; .gif; .tiff; .jpeg; .bmp; .wmf; .emf; .ico; .tbn;"; }
        }

        /// <summary>
        /// Gets default exif extensions handled by this plugin.
        /// </summary>        
        public static string DefaultExifExtensions
        {
            get { return ".jpg; .jpeg; .png; .tiff; .tif;"; }
        }

        /// <summary>
        /// Returns true when a preview was stored from either source, or when the image was skipped
        /// as too small. Returns false when decoding fails or nothing could be stored, even if EXIF
        /// tags were already copied into item.
        /// </summary>
        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            Logger.WriteLine("Picture plugin started", Logger.Levels.DebugMessage);
            bool embeddedThumbInUse = false;

            bool pictureScanned = false;
             
            // GetExtension gives the dot form, so "IMG_1.JPG" yields ".JPG", lower-cased to ".jpg"
            // to match the set; a path without an extension gives an empty string and skips EXIF.
            var ext = Path.GetExtension(path)?.ToLowerInvariant();
            if(Settings.ScanExifEnable && !string.IsNullOrEmpty(ext) && _supportedExifExtensions.Contains(ext))
            {
                // Exif first
                ProcessExif(path, item, scanParam, out embeddedThumbInUse);
                // Only a saved embedded thumbnail counts as a scanned picture here; EXIF tags
                // alone leave the full decode below free to run.
                pictureScanned = embeddedThumbInUse;
            }

            if (!embeddedThumbInUse && Settings.ScanPicsEnable)
            {
                using (var pic = new PictureHelper())
                {
                    // A failed decode ends the plugin with false, even when EXIF tags were already
                    // stored on the item.
                    if (!pic.LoadFromFile(path, true))
                    {
                        return false;
                    }

                    // Check if we need this
                    if (Settings.ScanPicsExcludeSmall && pic.OriginalHeight <= Settings.ScanPicsSmallSize
                        && pic.OriginalWidth <= Settings.ScanPicsSmallSize)
                    {
                        // Both sides must be within the limit. With the default of 16, a 16×16
                        // icon is counted and skipped without a preview, while a 16×17 image goes
                        // on to get one.
                        scanParam.IncrementPictures();
                        return true;
                    }

                    // save the preview image
                    if(pic.SavePictureToDb(idItem, item, scanParam.Database))
                    {
                        item.SetValue(PropertyID.HasPreviewPicture, 1);
                        item.CatalogType = (int)CatalogCategory.Pictures;
                        scanParam.SetLastThumbnail(pic.GetImage(), path);
                        pictureScanned = true;
                    }
                }
            }

            // Counting happens once here for both sources, and the full decode is skipped when the
            // embedded thumbnail was used, so one file is not counted twice.
            if (pictureScanned)
            {
                scanParam.IncrementPictures();
            }
            Logger.WriteLine("Picture plugin result: " + pictureScanned, Logger.Levels.DebugMessage);
            return pictureScanned;
        }

        /// <summary>
        /// Copies one EXIF tag into item's field as text and returns whether it did. A missing tag
        /// gives false, and any exception while reading or converting is logged and also gives
        /// false, so the caller goes on to the next tag.
        /// </summary>
        private bool GrabExifProperty(ExifLib.ExifReader reader, ExifLib.ExifTags tag, int field, PropertyList item)
        {
            try
            {
                object exifValue;
                if (reader.GetTagValue(tag, out exifValue))
                {
                    // Rational tags come back as double; the second read asks for the raw pair so
                    // the stored text keeps both forms, e.g. 0.004 with raw values 1 and 250
                    // becomes "0.004 (1/250)".
                    if (exifValue is double)
                    {
                        // get the numerator and denominator, too
                        int[] rawValues;
                        if (reader.GetTagValue(tag, out rawValues))
                        {
                            exifValue = $"{exifValue} ({rawValues[0]}/{rawValues[1]})";
                        }
                    }
                    else if (exifValue is byte[])
                    {
                        // convert and save as a string
                        var sb = new StringBuilder();
                        // Each byte maps to the char with the same code, so values above 127
                        // become characters in the U+0080 to U+00FF range rather than being
                        // decoded by any text encoding.
                        foreach (var b in exifValue as byte[])
                        {
                            sb.Append((char)b);
                        }
                        exifValue = sb.ToString();
                    }
                    item.SetValue(field, exifValue.ToString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }

            return false;
        }

        /// <summary>
        /// Reads the original date, then the embedded JPEG thumbnail when enabled, then a fixed set
        /// of tags. embeddedThumbnail reports whether the thumbnail was saved to the database, and
        /// keeps that value even when reading stops early or throws afterwards.
        /// </summary>
        private void ProcessExif(string path, PropertyList item, ScanParams scanParams, out bool embeddedThumbnail)
        {
            embeddedThumbnail = false;

            try
            {
                Logger.WriteLine("Trying to process exif", Logger.Levels.DebugMessage);

                using (var reader = new ExifReader(path))
                {
                    bool exifIsDiscovered = false;

                    // Extract the tag data using the ExifTags enumeration
                    DateTime datePictureTaken;
                    // The date is stored through StringConverter.ToDbString, and finding it alone
                    // is enough to count the file as having EXIF.
                    if (reader.GetTagValue(ExifTags.DateTimeOriginal, out datePictureTaken))
                    {
                        item.SetValue(PropertyID.dtPicture, StringConverter.ToDbString(datePictureTaken));
                        exifIsDiscovered = true;
                    }

                    string prevComment;
                    // The thumbnail is tried before the tag checks, so it can be saved even for a
                    // file where none of the listed tags is found.
                    if (Settings.ScanPicsThumbsGrabEmbedded)
                    {
                        // jpg thumbnail
                        var thumbnail = reader.GetJpegThumbnailBytes();
                        if(thumbnail != null)
                        {
                            Logger.WriteLine("Trying to save embedded thumbnail", Logger.Levels.DebugMessage);

                            using (var tempStream = new MemoryStream(thumbnail))
                            {
                                embeddedThumbnail = scanParams.Database.SavePicture(item.Id, tempStream);
                                if (embeddedThumbnail)
                                {
                                    item.SetValue(PropertyID.HasPreviewPicture, 1);
                                    item.CatalogType = (int)CatalogCategory.Pictures;
                                    // The image built from the thumbnail bytes is disposed as soon
                                    // as SetLastThumbnail returns.
                                    using (var img = Image.FromStream(tempStream))
                                    {
                                        scanParams.SetLastThumbnail(img, path);
                                    }
                                }
                            }
                        }
                    }
                    
                    Logger.WriteLine("Loading other Exif tags", Logger.Levels.DebugMessage);

                    // Each call sits before '||' so it runs even after a tag has been found;
                    // swapping the operands would short-circuit and skip every remaining tag once
                    // one succeeds.
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ImageDescription, PropertyID.sComment, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.Model, PropertyID.PictModel, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.Make, PropertyID.PictMake, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.UserComment, PropertyID.PictUserComment, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.PixelXDimension, PropertyID.PictWidth, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.PixelYDimension, PropertyID.PictHeight, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.Flash, PropertyID.PictFlash, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.Orientation, PropertyID.PictOrientation, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.XResolution, PropertyID.PictXRes, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.YResolution, PropertyID.PictYRes, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ResolutionUnit, PropertyID.PictResolutionUnit, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ExifVersion, PropertyID.PictExifVersion, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ColorSpace, PropertyID.PictColorSpace, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.WhiteBalance, PropertyID.PictWhiteBalance, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.MeteringMode, PropertyID.PictMeteringMode, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ExposureProgram, PropertyID.PictExposureProgram, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ISOSpeedRatings, PropertyID.PictIsoSpeed, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.Compression, PropertyID.PictCompression, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.FocalLength, PropertyID.PictFocalLength, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ExposureTime, PropertyID.PictExposureTime, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.FNumber, PropertyID.PictFNumber, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.SubjectDistance, PropertyID.PictSubjectDistance, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.ExposureBiasValue, PropertyID.PictExposureBiasValue, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.FocalPlaneXResolution, PropertyID.PictFocalPlaneXRes, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.FocalPlaneYResolution, PropertyID.PictFocalPlaneYRes, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.FocalPlaneResolutionUnit, PropertyID.PictFocalPlaneResolutionUnit, item) || exifIsDiscovered;
                    exifIsDiscovered = GrabExifProperty(reader, ExifTags.BrightnessValue, PropertyID.PictBrightness, item) || exifIsDiscovered;

                    if(!exifIsDiscovered)
                    {
                        Logger.WriteLine("Don't have exif", Logger.Levels.DebugMessage);

                        return;
                    }

                    // Every item with any EXIF data gets a PictMake field, which is empty when the
                    // maker tag is absent.
                    if(!item.HasField(PropertyID.PictMake))
                    {
                        item.SetValue(PropertyID.PictMake, "");
                    }

                    // sComment may already hold the ImageDescription stored above, so the merge
                    // below joins that text with the user comment.
                    prevComment = item.GetValue(PropertyID.sComment);
                    if(!scanParams.IsSync || Settings.KeepCommentsOnSync == false || string.IsNullOrEmpty(prevComment))
                    {
                        string userComment = item.GetValue(PropertyID.PictUserComment);
                        if (!string.IsNullOrEmpty(userComment))
                        {
                            // For example, "Beach" and "Sunset" give "Beach / Sunset", and an
                            // empty previous comment gives just "Sunset"; Trim drops spaces at
                            // both ends.
                            string newComment = (prevComment + (string.IsNullOrEmpty(prevComment) || string.IsNullOrEmpty(userComment) ? "" : " / ") + userComment).Trim();
                            if(!string.IsNullOrEmpty(newComment))
                            {
                                item.SetValue(PropertyID.sComment, newComment);
                            }
                        }
                    }
                }
            }
            catch (ExifLibException ex)
            {
                // Errors from the EXIF library are logged as warnings and other failures as
                // critical errors. Neither reaches the caller, which goes on to the full decode
                // when no thumbnail was saved.
                Logger.WriteLine(ex, Logger.Levels.Warning);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }

            Logger.WriteLine("Exif done", Logger.Levels.DebugMessage);
        }
    }
}
