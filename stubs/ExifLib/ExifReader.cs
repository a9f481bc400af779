// Stand-in for the ExifLib library (not served by NuGet): the members ScanPluginPicture calls,
// with the parsing handed on to NuGet MetadataExtractor.

using System;
using System.Collections.Generic;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;

namespace ExifLib
{
    /// <summary>
    /// The tags read by the picture plugin; each value is the tag's Exif number.
    /// </summary>
    public enum ExifTags
    {
        DateTimeOriginal = 0x9003,
        ImageDescription = 0x010E,
        Model = 0x0110,
        Make = 0x010F,
        UserComment = 0x9286,
        PixelXDimension = 0xA002,
        PixelYDimension = 0xA003,
        Flash = 0x9209,
        Orientation = 0x0112,
        XResolution = 0x011A,
        YResolution = 0x011B,
        ResolutionUnit = 0x0128,
        ExifVersion = 0x9000,
        ColorSpace = 0xA001,
        WhiteBalance = 0xA403,
        MeteringMode = 0x9207,
        ExposureProgram = 0x8822,
        ISOSpeedRatings = 0x8827,
        Compression = 0x0103,
        FocalLength = 0x920A,
        ExposureTime = 0x829A,
        FNumber = 0x829D,
        SubjectDistance = 0x9206,
        ExposureBiasValue = 0x9204,
        FocalPlaneXResolution = 0xA20E,
        FocalPlaneYResolution = 0xA20F,
        FocalPlaneResolutionUnit = 0xA210,
        BrightnessValue = 0x9203
    }

    /// <summary>
    /// Thrown when a file holds no Exif data or cannot be parsed.
    /// </summary>
    public class ExifLibException : Exception
    {
        public ExifLibException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The Exif tags of one file, read once in the constructor.
    /// </summary>
    public class ExifReader : IDisposable
    {
        private readonly string _path;
        private readonly List<ExifDirectoryBase> _directories;

        public ExifReader(string path)
        {
            _path = path;
            try
            {
                _directories = ImageMetadataReader.ReadMetadata(path).OfType<ExifDirectoryBase>().ToList();
            }
            catch (ImageProcessingException ex)
            {
                throw new ExifLibException("Unable to read the file's metadata", ex);
            }
            if (_directories.Count == 0)
            {
                throw new ExifLibException("The file has no Exif data");
            }
        }

        /// <summary>
        /// Gives the tag's value from the first Exif directory that holds it (the thumbnail's own
        /// directory serves only GetJpegThumbnailBytes): text as string, a rational as double, or as {numerator, denominator} when
        /// asked as int[], undefined bytes as byte[], numbers as they are stored. Returns false
        /// when the tag is absent or does not fit T.
        /// </summary>
        public bool GetTagValue<T>(ExifTags tag, out T result)
        {
            result = default(T);
            var directory = _directories.FirstOrDefault(d => !(d is ExifThumbnailDirectory) && d.ContainsTag((int)tag));
            if (directory == null)
            {
                return false;
            }
            var value = directory.GetObject((int)tag);
            if (typeof(T) == typeof(DateTime))
            {
                DateTime date;
                if (!directory.TryGetDateTime((int)tag, out date))
                {
                    return false;
                }
                value = date;
            }
            else if (value is Rational rational)
            {
                value = typeof(T) == typeof(int[])
                    ? new[] { (int)rational.Numerator, (int)rational.Denominator }
                    : (object)rational.ToDouble();
            }
            else if (value is StringValue text)
            {
                value = text.ToString();
            }
            if (!(value is T))
            {
                return false;
            }
            result = (T)value;
            return true;
        }

        /// <summary>
        /// The JPEG thumbnail embedded in a JPEG file's Exif, or null when there is none.
        /// </summary>
        public byte[] GetJpegThumbnailBytes()
        {
            var thumbnail = _directories.OfType<ExifThumbnailDirectory>().FirstOrDefault();
            int offset, length;
            if (thumbnail == null || !thumbnail.TryGetInt32(ExifThumbnailDirectory.TagThumbnailOffset, out offset)
                || !thumbnail.TryGetInt32(ExifThumbnailDirectory.TagThumbnailLength, out length))
            {
                return null;
            }
            try
            {
                // The offset counts from the TIFF header, which follows the "Exif\0\0" preamble
                // of the APP1 segment.
                var preamble = MetadataExtractor.Formats.Exif.ExifReader.JpegSegmentPreamble.Length;
                var segment = JpegSegmentReader.ReadSegments(_path, new[] { JpegSegmentType.App1 })
                    .First(s => MetadataExtractor.Formats.Exif.ExifReader.StartsWithJpegExifPreamble(s.Bytes));
                var bytes = new byte[length];
                Array.Copy(segment.Bytes, preamble + offset, bytes, 0, length);
                return bytes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
        }
    }
}
