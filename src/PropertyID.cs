/*
 * Gives the picture plugins their own names for catalogue field codes. Every constant before the
 * last two is a W3_FIELD_ code, so a value set under one of these names lands in that catalogue
 * field of the item's PropertyList. Being const, each value is copied into the code that uses it
 * when that code is compiled.
 */
using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Field codes the picture plugins write, the catalogue's W3_FIELD_ codes of the same meaning.
    /// </summary>
    internal static class PropertyID
    {
        /// <summary>
        /// The HTML plugin writes the page title here. During a sync with KeepCommentsOnSync on, it
        /// reads this field back and leaves any item whose comment is not empty.
        /// </summary>
        public const int sComment = w3Consts.W3_FIELD_COMMON_COMMENTS;
        /// <summary>
        /// This is the same code as InterestingIntegers.ThumbnailImageExists, so the thumbnail
        /// plugin setting this to 1 and the audio and video plugins setting that to 1 mark one
        /// field.
        /// </summary>
        public const int HasPreviewPicture = w3Consts.W3_FIELD_PICTURE_COUNT;
        // An empty PictMake marks the item as having Exif data: it is the Exif section's marker.
        public const int PictMake = w3Consts.W3_FIELD_EXIF_CAMERA_MAKE;
        public const int PictModel = w3Consts.W3_FIELD_EXIF_CAMERA_MODEL;
        public const int PictUserComment = w3Consts.W3_FIELD_EXIF_COMMENTS;
        public const int PictExifVersion = w3Consts.W3_FIELD_EXIF_VERSION;
        public const int PictWidth = w3Consts.W3_FIELD_EXIF_WIDTH;
        public const int PictHeight = w3Consts.W3_FIELD_EXIF_HEIGHT;
        public const int PictOrientation = w3Consts.W3_FIELD_EXIF_ORIENTATION;
        public const int PictFlash = w3Consts.W3_FIELD_EXIF_FLASH_USED;
        public const int PictColorSpace = w3Consts.W3_FIELD_EXIF_IS_COLOR;
        public const int PictWhiteBalance = w3Consts.W3_FIELD_EXIF_WHITE_BALANCE;
        public const int PictMeteringMode = w3Consts.W3_FIELD_EXIF_METERING_MODE;
        public const int PictExposureProgram = w3Consts.W3_FIELD_EXIF_EXPOSURE_PROG;
        public const int PictIsoSpeed = w3Consts.W3_FIELD_EXIF_ISO_EQUIVALENT;
        public const int PictCompression = w3Consts.W3_FIELD_EXIF_COMPRESSION_LVL;
        public const int PictFocalLength = w3Consts.W3_FIELD_EXIF_FOCAL_LENGTH;
        public const int PictExposureTime = w3Consts.W3_FIELD_EXIF_EXPOSURE_TIME;
        public const int PictFNumber = w3Consts.W3_FIELD_EXIF_APERTURE_NUMBER;
        public const int PictSubjectDistance = w3Consts.W3_FIELD_EXIF_DISTANCE;
        public const int PictExposureBiasValue = w3Consts.W3_FIELD_EXIF_EXPOSURE_BIAS;
        public const int PictFocalPlaneXRes = w3Consts.W3_FIELD_EXIF_FOCAL_PLANE_X_RES;
        public const int PictFocalPlaneYRes = w3Consts.W3_FIELD_EXIF_FOCAL_PLANE_Y_RES;
        public const int PictFocalPlaneResolutionUnit = w3Consts.W3_FIELD_EXIF_FOCAL_PLANE_UNITS;
        public const int PictXRes = w3Consts.W3_FIELD_EXIF_X_RESOLUTION;
        public const int PictYRes = w3Consts.W3_FIELD_EXIF_Y_RESOLUTION;
        public const int PictResolutionUnit = w3Consts.W3_FIELD_EXIF_RESOLUTION_UNITS;
        public const int PictBrightness = w3Consts.W3_FIELD_EXIF_BRIGHTNESS;
        public const int dtPicture = w3Consts.W3_FIELD_EXIF_DATE_TAKEN;
        // codes of the picture area that no other field uses: what the raw helper hands over
        public const int RawXmpFile = 7003;
        /// <summary>
        /// Unlike the rest of the class, these two codes are literal numbers rather than w3Consts
        /// codes.
        /// </summary>
        public const int RawBlobPicture = 7004;
    }
}
