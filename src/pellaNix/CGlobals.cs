/*
 * Gives the catalogue's root item ids, item types and field codes the names the rest of the
 * program uses, each a constant taken from w3Consts. Root ids are ulong, and types and codes are
 * int, so a w3Consts value that does not fit the declared type fails at compile time. As consts,
 * the values are compiled into every place that reads them.
 */
namespace jalriRen.pellaNix
{
    /// <summary>
    /// Root item ids, item types and field codes of the catalogue, named as w3Db uses them. The
    /// values are those of w3Consts.
    /// </summary>
    internal static class CGlobals
    {
        // root items
        public const ulong Collection = w3Consts.W3_ID_MY_COLLECTION;
        public const ulong Contacts = w3Consts.W3_ID_MY_CONTACTS;
        /// <summary>
        /// Tags is this code's name for the keyword root; TagFileType below pairs with it by name.
        /// </summary>
        public const ulong Tags = w3Consts.W3_ID_MY_KEYWORDS;
        /// <summary>
        /// Trash is the name used here for the recycle bin root.
        /// </summary>
        public const ulong Trash = w3Consts.W3_ID_RECYCLE_BIN;
        public const ulong Locations = w3Consts.W3_ID_MY_LOCATIONS;

        // item types
        public const int ArchiveFileType = w3Consts.W3_TYPE_ARCHIVE;
        /// <summary>
        /// Maps to w3Consts' keyword type under the Tags naming used above.
        /// </summary>
        public const int TagFileType = w3Consts.W3_TYPE_KEYWORD;
        public const int FolderFileType = w3Consts.W3_TYPE_FOLDER;

        // section markers: each section's first code, the one PropertyList.Add*Info creates
        public const int CommonInfoIndex = w3Consts.W3_FIELD_COMMON_INFO_FIRST;
        /// <summary>
        /// The markers are int field codes like the ones after them, not item ids.
        /// </summary>
        public const int LocationIndex = w3Consts.W3_FIELD_LOCATION_INFO_FIRST;
        public const int FileInfoIndex = w3Consts.W3_FIELD_FILE_INFO_FIRST;
        public const int ExifInfoIndex = w3Consts.W3_FIELD_EXIF_INFO_FIRST;
        public const int Id3TagsIndex = w3Consts.W3_FIELD_ID3_INFO_FIRST;
        public const int PictureStreamIndex = w3Consts.W3_FIELD_PICTURE_INFO_FIRST;
        public const int VolumeInfoIndex = w3Consts.W3_FIELD_VOLUME_INFO_FIRST;
        /// <summary>
        /// CustomFieldIndex is the marker of the section that w3Consts calls media info.
        /// </summary>
        public const int CustomFieldIndex = w3Consts.W3_FIELD_MEDIA_INFO_FIRST;

        // common info
        public const int CommonNameIndex = w3Consts.W3_FIELD_COMMON_NAME;
        /// <summary>
        /// The common section's comments, which has its own code apart from ExifComments and
        /// Id3Comments.
        /// </summary>
        public const int CommentsIndex = w3Consts.W3_FIELD_COMMON_COMMENTS;
        public const int CommonRatingIndex = w3Consts.W3_FIELD_COMMON_RATING;
        // LoadCommonInfo reads itype here, and UpdateItem saves it back as the catalog type
        public const int CatalogTypeIndex = w3Consts.W3_FIELD_CATALOG_TYPE;
        /// <summary>
        /// CommonFlagsIndex maps to the catalog section's whole-flags code, not to a code of the
        /// common-info group.
        /// </summary>
        public const int CommonFlagsIndex = w3Consts.W3_FIELD_CATALOG_WHOLE_FLAGS;

        // file info
        public const int FileChangeDateIndex = w3Consts.W3_FIELD_FILE_DATE_CHANGE;
        public const int FileCreateDateIndex = w3Consts.W3_FIELD_FILE_DATE_CREATE;
        public const int FileSizeIndex = w3Consts.W3_FIELD_FILE_SIZE;
        /// <summary>
        /// FileFlagsIndex likewise maps to the whole-flags code of the file section.
        /// </summary>
        public const int FileFlagsIndex = w3Consts.W3_FIELD_FILE_WHOLE_FLAGS;
        public const int FileMD5Index = w3Consts.W3_FIELD_FILE_MD5;
        public const int FileCrc32Index = w3Consts.W3_FIELD_FILE_CRC32;

        // volume info
        public const int VolumeNameIndex = w3Consts.W3_FIELD_VOLUME_LABEL;
        public const int VolumeSerialIndex = w3Consts.W3_FIELD_VOLUME_SERIAL;
        /// <summary>
        /// The one volume code without the Index suffix; it is used under this exact name.
        /// </summary>
        public const int VolumeFileSystem = w3Consts.W3_FIELD_VOLUME_FILE_SYSTEM;
        public const int VolumePathIndex = w3Consts.W3_FIELD_VOLUME_ROOT_PATH;
        public const int VolumeTypeIndex = w3Consts.W3_FIELD_VOLUME_TYPE;
        /// <summary>
        /// Total and free size are two separate codes, named here as maximum and available
        /// capacity.
        /// </summary>
        public const int VolumeMaxCapacityIndex = w3Consts.W3_FIELD_VOLUME_TOTAL_SIZE;
        public const int VolumeAvailableCapacityIndex = w3Consts.W3_FIELD_VOLUME_FREE_SIZE;
        public const int VolumeDiskNumberIndex = w3Consts.W3_FIELD_VOLUME_DISK_NUMBER;
        /// <summary>
        /// The date added and the last update are separate codes from the file section's change and
        /// create dates.
        /// </summary>
        public const int VolumeDateAddedIndex = w3Consts.W3_FIELD_VOLUME_DATE_ADDED;
        public const int VolumeLastUpdateIndex = w3Consts.W3_FIELD_VOLUME_DATE_UPDATED;

        // exif
        public const int ExifCameraMake = w3Consts.W3_FIELD_EXIF_CAMERA_MAKE;
        public const int ExifCameraModel = w3Consts.W3_FIELD_EXIF_CAMERA_MODEL;
        /// <summary>
        /// Has its own code apart from the common CommentsIndex.
        /// </summary>
        public const int ExifComments = w3Consts.W3_FIELD_EXIF_COMMENTS;
        public const int ExifVersion = w3Consts.W3_FIELD_EXIF_VERSION;
        public const int ExifWidth = w3Consts.W3_FIELD_EXIF_WIDTH;
        public const int ExifHeight = w3Consts.W3_FIELD_EXIF_HEIGHT;
        public const int ExifOrientation = w3Consts.W3_FIELD_EXIF_ORIENTATION;
        public const int ExifFlashUsed = w3Consts.W3_FIELD_EXIF_FLASH_USED;
        public const int ExifIsColor = w3Consts.W3_FIELD_EXIF_IS_COLOR;
        public const int ExifProcess = w3Consts.W3_FIELD_EXIF_PROCESS;
        public const int ExifWhiteBalance = w3Consts.W3_FIELD_EXIF_WHITE_BALANCE;
        public const int ExifMeteringMode = w3Consts.W3_FIELD_EXIF_METERING_MODE;
        public const int ExifExposureProgram = w3Consts.W3_FIELD_EXIF_EXPOSURE_PROG;
        public const int ExifIsoEquivalent = w3Consts.W3_FIELD_EXIF_ISO_EQUIVALENT;
        /// <summary>
        /// Maps to w3Consts' abbreviated COMPRESSION_LVL code.
        /// </summary>
        public const int ExifCompressionLevel = w3Consts.W3_FIELD_EXIF_COMPRESSION_LVL;
        public const int ExifFocalLength = w3Consts.W3_FIELD_EXIF_FOCAL_LENGTH;
        public const int ExifExposureTime = w3Consts.W3_FIELD_EXIF_EXPOSURE_TIME;
        public const int ExifAperture = w3Consts.W3_FIELD_EXIF_APERTURE_NUMBER;
        public const int ExifDistance = w3Consts.W3_FIELD_EXIF_DISTANCE;
        public const int ExifCCDWidth = w3Consts.W3_FIELD_EXIF_CCD_WIDTH;
        public const int ExifExposureBias = w3Consts.W3_FIELD_EXIF_EXPOSURE_BIAS;
        /// <summary>
        /// The focal-plane X and Y resolutions and their units are three separate codes, as are the
        /// image X and Y resolutions with their unit below.
        /// </summary>
        public const int ExifFocalPlaneXResolution = w3Consts.W3_FIELD_EXIF_FOCAL_PLANE_X_RES;
        public const int ExifFocalPlaneYResolution = w3Consts.W3_FIELD_EXIF_FOCAL_PLANE_Y_RES;
        public const int ExifFocalPlaneResolutionUnits = w3Consts.W3_FIELD_EXIF_FOCAL_PLANE_UNITS;
        public const int ExifXResolution = w3Consts.W3_FIELD_EXIF_X_RESOLUTION;
        public const int ExifYResolution = w3Consts.W3_FIELD_EXIF_Y_RESOLUTION;
        public const int ExifResolutionUnit = w3Consts.W3_FIELD_EXIF_RESOLUTION_UNITS;
        public const int ExifBrightness = w3Consts.W3_FIELD_EXIF_BRIGHTNESS;
        /// <summary>
        /// The EXIF date taken is a separate code from the file section's dates.
        /// </summary>
        public const int ExifDateTaken = w3Consts.W3_FIELD_EXIF_DATE_TAKEN;

        // id3
        public const int Id3Artist = w3Consts.W3_FIELD_ID3_ARTIST;
        public const int Id3Album = w3Consts.W3_FIELD_ID3_ALBUM;
        public const int Id3Title = w3Consts.W3_FIELD_ID3_TITLE;
        public const int Id3Genre = w3Consts.W3_FIELD_ID3_GENRE;
        public const int Id3Track = w3Consts.W3_FIELD_ID3_TRACK;
        /// <summary>
        /// Id3Duration is the name here for w3Consts' ID3 length field.
        /// </summary>
        public const int Id3Duration = w3Consts.W3_FIELD_ID3_LENGTH;
        public const int Id3Year = w3Consts.W3_FIELD_ID3_YEAR;
        public const int Id3Bitrate = w3Consts.W3_FIELD_ID3_BITRATE;
        public const int Id3SampleRate = w3Consts.W3_FIELD_ID3_SAMPLE_RATE;
        public const int Id3Channels = w3Consts.W3_FIELD_ID3_CHANNELS;
        /// <summary>
        /// Has its own code apart from CommentsIndex and ExifComments.
        /// </summary>
        public const int Id3Comments = w3Consts.W3_FIELD_ID3_COMMENTS;
    }
}
