using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Catalogue item types the plugins give to the items they fill.
    /// </summary>
    internal static class ListContents
    {
        public const int kCatFile = w3Consts.W3_TYPE_FILE;
        public const int kCatEbook = w3Consts.W3_TYPE_EBOOK;
        public const int kCatFolder = w3Consts.W3_TYPE_FOLDER;
    }

    internal enum CatalogCategory
    {
        Pictures = w3Consts.W3_TYPE_PICTURE,
        Raws = w3Consts.W3_TYPE_PICTURE_RAW
    }

    internal enum InterestingIntegers
    {
        ThumbnailImageExists = w3Consts.W3_FIELD_PICTURE_COUNT
    }
}
