using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Field codes of an archive entry, as the archive plugin and its helper's result file use them.
    /// </summary>
    internal static class ShItemProps
    {
        public const int KeySummaryComment = w3Consts.W3_FIELD_COMMON_COMMENTS;
        public const int KeyFileDateModified = w3Consts.W3_FIELD_FILE_DATE_CHANGE;
        public const int KeyFileDateCreated = w3Consts.W3_FIELD_FILE_DATE_CREATE;
        public const int KeyCoreItemFileSizeBytes = w3Consts.W3_FIELD_FILE_SIZE;
        public const int KeyFileCrc32 = w3Consts.W3_FIELD_FILE_CRC32;
        public const int kFilenameIsFolder = w3Consts.W3_FIELD_CATALOG_ISFOLDER;
        // flags kept only in the PropertyList: no query saves them
        public const int kFilenameExists = 9020;
        public const int kFilenameIsFile = 9021;
        public const int kFilenamePathExists = 9022;
        public const int kFilenameFileExists = 9023;
    }
}
