using System;

namespace ExifLib
{
    // SKELETON: compiles only; its issue fills it.
    public enum ExifTags
    {
        DateTimeOriginal, ImageDescription, Model, Make, UserComment, PixelXDimension, PixelYDimension, Flash,
        Orientation, XResolution, YResolution, ResolutionUnit, ExifVersion, ColorSpace, WhiteBalance,
        MeteringMode, ExposureProgram, ISOSpeed, Compression, FocalLength, ExposureTime, ApertureValue,
        SubjectDistance, ExposureBiasValue, FocalPlaneXResolution, FocalPlaneYResolution,
        FocalPlaneResolutionUnit, BrightnessValue
    }

    public class ExifLibException : Exception
    {
    }

    public class ExifReader : IDisposable
    {
        public ExifReader(string path)
        {
            throw new ExifLibException();
        }

        public bool GetTagValue<T>(ExifTags tag, out T result)
        {
            result = default(T);
            return false;
        }

        public byte[] GetJpegThumbnailBytes()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
