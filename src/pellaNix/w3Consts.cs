using System;
using System.Diagnostics.CodeAnalysis;

namespace jalriRen.pellaNix;

internal class w3Consts
{
    /// field MyCollection the first element and the root one
    public const ulong W3_ID_MY_COLLECTION = 1;
    /// field MyContacts (W3_TYPE_CONTACTS_LIST)
    public const ulong W3_ID_MY_CONTACTS = 2;
    /// field MyKeywords (W3_TYPE_KEYWORDS_LIST)
    public const ulong W3_ID_MY_KEYWORDS = 3;
    /// field RecycleBin (W3_TYPE_TRASH)
    public const ulong W3_ID_RECYCLE_BIN = 4;
    /// field MyLocations (W3_TYPE_LOCATIONS_LIST)
    public const ulong W3_ID_MY_LOCATIONS = 5;
    /// The last top level item ID
    public const ulong W3_ID_TOP_LEVEL_LAST = 5;



    /// The first field in field area "COMMON_INFO"
    public const int W3_FIELD_COMMON_INFO_FIRST = 1;
    /// The last field in field area "COMMON_INFO"
    public const int W3_FIELD_COMMON_INFO_LAST = 999;

    /// The first field in field area "LOCATION_INFO"
    public const int W3_FIELD_LOCATION_INFO_FIRST = 1000;
    /// The last field in field area "LOCATION_INFO"
    public const int W3_FIELD_LOCATION_INFO_LAST = 1999;

    /// The first field in field area "USER_INFO"
    public const int W3_FIELD_USER_INFO_FIRST = 2000;
    /// The last field in field area "USER_INFO"
    public const int W3_FIELD_USER_INFO_LAST =  2999;

    /// The first field in field area "FILE_INFO"
    public const int W3_FIELD_FILE_INFO_FIRST = 3000;
    /// The last field in field area "FILE_INFO"
    public const int W3_FIELD_FILE_INFO_LAST =  3999;

    /// The first field in field area "IMAGE_INFO"
    public const int W3_FIELD_IMAGE_INFO_FIRST = 4000;
    /// The last field in field area "IMAGE_INFO"
    public const int W3_FIELD_IMAGE_INFO_LAST =  4999;

    /// The first field in field area "EXIF_INFO"
    public const int W3_FIELD_EXIF_INFO_FIRST = 5000;
    /// The last field in field area "EXIF_INFO"
    public const int W3_FIELD_EXIF_INFO_LAST =  5999;

    /// The first field in field area "ID3_INFO"
    public const int W3_FIELD_ID3_INFO_FIRST = 6000;
    /// The last field in field area "ID3_INFO"
    public const int W3_FIELD_ID3_INFO_LAST =  6999;

    /// The first field in field area "PICTURE_INFO"
    public const int W3_FIELD_PICTURE_INFO_FIRST = 7000;
    /// The last field in field area "PICTURE_INFO"
    public const int W3_FIELD_PICTURE_INFO_LAST =  7999;

    /// The first field in field area "CUSTOM_FIELDS"
    public const int W3_FIELD_CUSTOM_FIELDS_FIRST = 8000;
    /// The last field in field area "CUSTOM_FIELDS"
    public const int W3_FIELD_CUSTOM_FIELDS_LAST =  8999;

    /// The first field in field area "CATALOG_INFO"
    public const int W3_FIELD_CATALOG_INFO_FIRST = 9000;
    /// The last field in field area "CATALOG_INFO"
    public const int W3_FIELD_CATALOG_INFO_LAST =  9999;

    /// The first field in field area "VOLUME_INFO"
    public const int W3_FIELD_VOLUME_INFO_FIRST = 10000;
    /// The last field in field area "VOLUME_INFO"
    public const int W3_FIELD_VOLUME_INFO_LAST =  10999;

    /// The first field in field area "ICON_INFO"
    public const int W3_FIELD_ICON_INFO_FIRST = 11000;
    /// The last field in field area "ICON_INFO"
    public const int W3_FIELD_ICON_INFO_LAST =  11999;

    /// The first field in field area "MEDIA_INFO"
    public const int W3_FIELD_MEDIA_INFO_FIRST = 12000;
    /// The last field in field area "MEDIA_INFO"
    public const int W3_FIELD_MEDIA_INFO_LAST = 12999;

    /// field "W3_FIELD_CATALOG_ID"
    public const int W3_FIELD_CATALOG_ID = 9000;
    /// field "W3_FIELD_CATALOG_IDPARENT"
    public const int W3_FIELD_CATALOG_IDPARENT = 9001;
    /// field "W3_FIELD_CATALOG_CANMOVE"
    public const int W3_FIELD_CATALOG_CANMOVE = 9002;
    /// field "W3_FIELD_CATALOG_CANDELETE"
    public const int W3_FIELD_CATALOG_CANDELETE = 9003;
    /// field "W3_FIELD_CATALOG_CANDRAG"
    public const int W3_FIELD_CATALOG_CANDRAG = 9004;
    /// field "W3_FIELD_CATALOG_ACCEPTDRAG"
    public const int W3_FIELD_CATALOG_ACCEPTDRAG = 9005;
    /// field "W3_FIELD_CATALOG_TYPE"
    public const int W3_FIELD_CATALOG_TYPE = 9007;
    /// field "W3_FIELD_CATALOG_WHOLE_FLAGS" - bit 1 - HAS_FILES (for folders in
    /// entire collection only), bit 2 - HAS_FOLDERS
    public const int W3_FIELD_CATALOG_WHOLE_FLAGS = 9008;
    /// field "W3_FIELD_CATALOG_ISFOLDER"
    public const int W3_FIELD_CATALOG_ISFOLDER = 9011;
    /// field "W3_FIELD_CATALOG_ISINFERIORFOLDER" - only for W3_TYPE_OVERLAY_LEN - all items
    /// (that were in this folder in time of scanning) are in overlay
    public const int W3_FIELD_CATALOG_ISINFERIORFOLDER = 9012;
    /// field "W3_FIELD_CATALOG_PATH"
    public const int W3_FIELD_CATALOG_PATH = 9013;
    /// "W3_FIELD_COMMON_NAME"
    public const int W3_FIELD_COMMON_NAME = 1;

    /// "W3_FIELD_COMMON_COMMENTS"
    public const int W3_FIELD_COMMON_COMMENTS = 2;

    /// "W3_FIELD_COMMON_RATING"
    public const int W3_FIELD_COMMON_RATING = 3;

    /// "W3_FIELD_FILE_DATE_CHANGE"
    public const int W3_FIELD_FILE_DATE_CHANGE = 3000;

    /// "W3_FIELD_FILE_DATE_CREATE"
    public const int W3_FIELD_FILE_DATE_CREATE = 3001;

    /// "W3_FIELD_FILE_SIZE"
    public const int W3_FIELD_FILE_SIZE = 3002;

    /// "W3_FIELD_FILE_NAME"
    public const int W3_FIELD_FILE_NAME = 3003;

    /// "W3_FIELD_FILE_FLAG_HIDDEN"
    public const int W3_FIELD_FILE_FLAG_HIDDEN = 3004;

    /// "W3_FIELD_FILE_FLAG_SYSTEM"
    public const int W3_FIELD_FILE_FLAG_SYSTEM = 3005;

    /// "W3_FIELD_FILE_FLAG_READONLY"
    public const int W3_FIELD_FILE_FLAG_READONLY = 3006;

    /// "W3_FIELD_FILE_FLAG_ARCHIVE"
    public const int W3_FIELD_FILE_FLAG_ARCHIVE = 3007;

    /// "W3_FIELD_FILE_WHOLE_FLAGS"
    public const int W3_FIELD_FILE_WHOLE_FLAGS = 3008;

    /// "W3_FIELD_FILE_MD5"
    public const int W3_FIELD_FILE_MD5 = 3009;

    /// "W3_FIELD_FILE_CRC32"
    public const int W3_FIELD_FILE_CRC32 = 3010;

    /// "W3_FIELD_FILE_PATH"
    public const int W3_FIELD_FILE_PATH = 3011;

    /// "W3_FIELD_FILE_SHA256"
    public const int W3_FIELD_FILE_SHA256 = 3012;

    /// "W3_FIELD_LOCATION_SUB"
    public const int W3_FIELD_LOCATION_SUB = 1000;

    /// "W3_FIELD_USER_NICKNAME"
    public const int W3_FIELD_USER_NICKNAME = 2000;

    /// "W3_FIELD_USER_FULLNAME"
    public const int W3_FIELD_USER_FULLNAME = 2001;

    /// "W3_FIELD_USER_PHONE"
    public const int W3_FIELD_USER_PHONE = 2002;

    /// "W3_FIELD_USER_EMAIL"
    public const int W3_FIELD_USER_EMAIL = 2003;

    /// "W3_FIELD_USER_ICQ"
    public const int W3_FIELD_USER_ICQ = 2004;

    /// "W3_FIELD_USER_ADDRESS"
    public const int W3_FIELD_USER_ADDRESS = 2005;

    /// "W3_FIELD_USER_WEBPAGE"
    public const int W3_FIELD_USER_WEBPAGE = 2006;

    /// "W3_FIELD_USER_COMPANY"
    public const int W3_FIELD_USER_COMPANY = 2007;

    /// "W3_FIELD_USER_POSITION"
    public const int W3_FIELD_USER_POSITION = 2008;

    /// "W3_FIELD_VOLUME_LABEL"
    public const int W3_FIELD_VOLUME_LABEL = 10000;

    /// "W3_FIELD_VOLUME_SERIAL"
    public const int W3_FIELD_VOLUME_SERIAL = 10001;

    /// "W3_FIELD_VOLUME_FILE_SYSTEM"
    public const int W3_FIELD_VOLUME_FILE_SYSTEM = 10002;

    /// "W3_FIELD_VOLUME_ROOT_PATH"
    public const int W3_FIELD_VOLUME_ROOT_PATH = 10003;

    /// "W3_FIELD_VOLUME_TYPE"
    public const int W3_FIELD_VOLUME_TYPE = 10004;

    /// "W3_FIELD_VOLUME_TOTAL_SIZE"
    public const int W3_FIELD_VOLUME_TOTAL_SIZE = 10005;

    /// "W3_FIELD_VOLUME_FREE_SIZE"
    public const int W3_FIELD_VOLUME_FREE_SIZE = 10006;

    /// "W3_FIELD_VOLUME_DISK_NUMBER"
    public const int W3_FIELD_VOLUME_DISK_NUMBER = 10007;

    /// "W3_FIELD_VOLUME_DATE_ADDED"
    public const int W3_FIELD_VOLUME_DATE_ADDED = 10008;

    /// "W3_FIELD_VOLUME_DATE_UPDATED"
    public const int W3_FIELD_VOLUME_DATE_UPDATED = 10009;

    /// "W3_FIELD_VOLUME_USED_SIZE"
    public const int W3_FIELD_VOLUME_USED_SIZE = 10010;

    /// "W3_FIELD_ICON_NORMAL"
    public const int W3_FIELD_ICON_NORMAL = 11000;

    /// "W3_FIELD_ICON_SELECTED"
    public const int W3_FIELD_ICON_SELECTED = 11001;

    /// "W3_FIELD_PICTURE_COUNT"
    public const int W3_FIELD_PICTURE_COUNT = 7000;

    /// "W3_FIELD_PICTURE_THUMBNAIL"
    public const int W3_FIELD_PICTURE_THUMBNAIL = 7001;

    /// "W3_FIELD_PICTURE_THUMBNAIL_FN"
    public const int W3_FIELD_PICTURE_THUMBNAIL_FN = 7002;

    /// "W3_FIELD_EXIF_CAMERA_MAKE"
    public const int W3_FIELD_EXIF_CAMERA_MAKE = 5000;

    /// "W3_FIELD_EXIF_CAMERA_MODEL"
    public const int W3_FIELD_EXIF_CAMERA_MODEL = 5001;

    /// "W3_FIELD_EXIF_COMMENTS"
    public const int W3_FIELD_EXIF_COMMENTS = 5002;

    /// "W3_FIELD_EXIF_VERSION"
    public const int W3_FIELD_EXIF_VERSION = 5003;

    /// "W3_FIELD_EXIF_WIDTH"
    public const int W3_FIELD_EXIF_WIDTH = 5004;

    /// "W3_FIELD_EXIF_HEIGHT"
    public const int W3_FIELD_EXIF_HEIGHT = 5005;

    /// "W3_FIELD_EXIF_ORIENTATION"
    public const int W3_FIELD_EXIF_ORIENTATION = 5006;

    /// "W3_FIELD_EXIF_FLASH_USED"
    public const int W3_FIELD_EXIF_FLASH_USED = 5007;

    /// "W3_FIELD_EXIF_IS_COLOR"
    public const int W3_FIELD_EXIF_IS_COLOR = 5008;

    /// "W3_FIELD_EXIF_PROCESS"
    public const int W3_FIELD_EXIF_PROCESS = 5009;

    /// "W3_FIELD_EXIF_WHITE_BALANCE"
    public const int W3_FIELD_EXIF_WHITE_BALANCE = 5010;

    /// "W3_FIELD_EXIF_METERING_MODE"
    public const int W3_FIELD_EXIF_METERING_MODE = 5011;

    /// "W3_FIELD_EXIF_EXPOSURE_PROG"
    public const int W3_FIELD_EXIF_EXPOSURE_PROG = 5012;

    /// "W3_FIELD_EXIF_ISO_EQUIVALENT"
    public const int W3_FIELD_EXIF_ISO_EQUIVALENT = 5013;

    /// "W3_FIELD_EXIF_COMPRESSION_LVL"
    public const int W3_FIELD_EXIF_COMPRESSION_LVL = 5014;

    /// "W3_FIELD_EXIF_FOCAL_LENGTH"
    public const int W3_FIELD_EXIF_FOCAL_LENGTH = 5015;

    /// "W3_FIELD_EXIF_EXPOSURE_TIME"
    public const int W3_FIELD_EXIF_EXPOSURE_TIME = 5016;

    /// "W3_FIELD_EXIF_APERTURE_NUMBER"
    public const int W3_FIELD_EXIF_APERTURE_NUMBER = 5017;

    /// "W3_FIELD_EXIF_DISTANCE"
    public const int W3_FIELD_EXIF_DISTANCE = 5018;

    /// "W3_FIELD_EXIF_CCD_WIDTH"
    public const int W3_FIELD_EXIF_CCD_WIDTH = 5019;

    /// "W3_FIELD_EXIF_EXPOSURE_BIAS"
    public const int W3_FIELD_EXIF_EXPOSURE_BIAS = 5020;

    /// "W3_FIELD_EXIF_FOCAL_PLANE_X_RES"
    public const int W3_FIELD_EXIF_FOCAL_PLANE_X_RES = 5021;

    /// "W3_FIELD_EXIF_FOCAL_PLANE_Y_RES"
    public const int W3_FIELD_EXIF_FOCAL_PLANE_Y_RES = 5022;

    /// "W3_FIELD_EXIF_FOCAL_PLANE_UNITS"
    public const int W3_FIELD_EXIF_FOCAL_PLANE_UNITS = 5023;

    /// "W3_FIELD_EXIF_X_RESOLUTION"
    public const int W3_FIELD_EXIF_X_RESOLUTION = 5024;

    /// "W3_FIELD_EXIF_Y_RESOLUTION"
    public const int W3_FIELD_EXIF_Y_RESOLUTION = 5025;

    /// "W3_FIELD_EXIF_RESOLUTION_UNITS"
    public const int W3_FIELD_EXIF_RESOLUTION_UNITS = 5026;

    /// "W3_FIELD_EXIF_BRIGHTNESS"
    public const int W3_FIELD_EXIF_BRIGHTNESS = 5027;

    /// "W3_FIELD_EXIF_DATE_TAKEN"
    public const int W3_FIELD_EXIF_DATE_TAKEN = 5028;

    /// "W3_FIELD_EXIF_GPS_LATITUDE"
    public const int W3_FIELD_EXIF_GPS_LATITUDE = 5029;

    /// "W3_FIELD_EXIF_GPS_LONGITUDE"
    public const int W3_FIELD_EXIF_GPS_LONGITUDE = 5030;

    /// "W3_FIELD_EXIF_GPS_ALTITUDE"
    public const int W3_FIELD_EXIF_GPS_ALTITUDE = 5031;

    /// "W3_FIELD_EXIF_MAKER_NOTE"
    public const int W3_FIELD_EXIF_MAKER_NOTE = 5032;

    /// "W3_FIELD_ID3_ARTIST"
    public const int W3_FIELD_ID3_ARTIST = 6000;

    /// "W3_FIELD_ID3_ALBUM"
    public const int W3_FIELD_ID3_ALBUM = 6001;

    /// "W3_FIELD_ID3_TITLE"
    public const int W3_FIELD_ID3_TITLE = 6002;

    /// "W3_FIELD_ID3_GENRE"
    public const int W3_FIELD_ID3_GENRE = 6003;

    /// "W3_FIELD_ID3_TRACK"
    public const int W3_FIELD_ID3_TRACK = 6004;

    /// "W3_FIELD_ID3_LENGTH"
    public const int W3_FIELD_ID3_LENGTH = 6005;

    /// "W3_FIELD_ID3_YEAR"
    public const int W3_FIELD_ID3_YEAR = 6006;

    /// "W3_FIELD_ID3_BITRATE"
    public const int W3_FIELD_ID3_BITRATE = 6007;

    /// "W3_FIELD_ID3_SAMPLE_RATE"
    public const int W3_FIELD_ID3_SAMPLE_RATE = 6008;

    /// "W3_FIELD_ID3_CHANNELS"
    public const int W3_FIELD_ID3_CHANNELS = 6009;

    /// "W3_FIELD_ID3_COMMENTS"
    public const int W3_FIELD_ID3_COMMENTS = 6010;

    /// "W3_FIELD_MEDIA_AUDIO_COUNT"
    public const int W3_FIELD_MEDIA_AUDIO_COUNT = 12000;

    /// "W3_FIELD_MEDIA_VIDEO_COUNT"
    public const int W3_FIELD_MEDIA_VIDEO_COUNT = 12001;

    /// "W3_FIELD_MEDIA_GENERAL_ARTIST"
    public const int W3_FIELD_MEDIA_GENERAL_ARTIST = 12002;

    /// "W3_FIELD_MEDIA_GENERAL_ALBUM"
    public const int W3_FIELD_MEDIA_GENERAL_ALBUM = 12003;

    /// "W3_FIELD_MEDIA_GENERAL_DURATION"
    public const int W3_FIELD_MEDIA_GENERAL_DURATION = 12004;

    /// "W3_FIELD_MEDIA_GENERAL_TRACK"
    public const int W3_FIELD_MEDIA_GENERAL_TRACK = 12005;

    /// "W3_FIELD_MEDIA_AUDIO_FORMAT"
    public const int W3_FIELD_MEDIA_AUDIO_FORMAT = 12010;

    /// "W3_FIELD_MEDIA_AUDIO_CHANNELS"
    public const int W3_FIELD_MEDIA_AUDIO_CHANNELS = 12011;

    /// "W3_FIELD_MEDIA_AUDIO_SAMPLINGRATE"
    public const int W3_FIELD_MEDIA_AUDIO_SAMPLINGRATE = 12012;

    /// "W3_FIELD_MEDIA_AUDIO_BITRATE"
    public const int W3_FIELD_MEDIA_AUDIO_BITRATE = 12013;

    /// "W3_FIELD_MEDIA_AUDIO_CODEC"
    public const int W3_FIELD_MEDIA_AUDIO_CODEC = 12014;

    /// "W3_FIELD_MEDIA_AUDIO_LANGUAGE"
    public const int W3_FIELD_MEDIA_AUDIO_LANGUAGE = 12015;

    /// "W3_FIELD_MEDIA_VIDEO_ASPECT_RATIO"
    public const int W3_FIELD_MEDIA_VIDEO_ASPECT_RATIO = 12020;

    /// "W3_FIELD_MEDIA_VIDEO_HEIGHT"
    public const int W3_FIELD_MEDIA_VIDEO_HEIGHT = 12021;

    /// "W3_FIELD_MEDIA_VIDEO_WIDTH"
    public const int W3_FIELD_MEDIA_VIDEO_WIDTH = 12022;

    /// "W3_FIELD_MEDIA_VIDEO_CODEC"
    public const int W3_FIELD_MEDIA_VIDEO_CODEC = 12023;

    /// "W3_FIELD_MEDIA_VIDEO_FRAMERATE"
    public const int W3_FIELD_MEDIA_VIDEO_FRAMERATE = 12024;

    /// "W3_FIELD_MEDIA_VIDEO_BITSPIXELS"
    public const int W3_FIELD_MEDIA_VIDEO_BITSPIXELS = 12025;

    /// "W3_FIELD_MEDIA_VIDEO_BITRATE"
    public const int W3_FIELD_MEDIA_VIDEO_BITRATE = 12026;

    /// The Shift for const entries
    public const int W3_SHIFT_CONST = 10000;



    /// Type is unknown
    public const int W3_TYPE_UNKNOWN = 0;

    /// Type of a "File"
    public const int W3_TYPE_FILE = 1;

    /// Type of an "Image file"
    public const int W3_TYPE_PICTURE = 2;

    /// Type of an "Audio" track
    public const int W3_TYPE_AUDIO_TRACK = 3;

    /// Type of an "Overlay file"
    public const int W3_TYPE_OVERLAY_LENT = 4;

    /// Type of a "Raw Picture". Obsolete, use W3_TYPE_PICTURE instead.
    public const int W3_TYPE_PICTURE_RAW = 5;

    /// Type of a "Video"
    public const int W3_TYPE_VIDEO = 6;

    /// Type of an "E-Book" (EPub, Mobi, etc.)
    public const int W3_TYPE_EBOOK = 7;

    /// Type of a "Custom Record"
    public const int W3_TYPE_CUSTOM_RECORD = 50;

    /// Type of an "Archive folder"
    public const int W3_TYPE_ARCHIVE = 100;

    /// Type of a "Keyword file"
    public const int W3_TYPE_KEYWORD = 110;

    /// Type of a "Person file"
    public const int W3_TYPE_CONTACT = 111;

    /// Type of a "Location file"
    public const int W3_TYPE_LOCATION = 112;

    /// Type of a "Movie" (Video series)
    public const int W3_TYPE_MOVIE = 120;

    /// Type of a "Book" (Books series)
    public const int W3_TYPE_BOOK = 121;

    /// The last file type
    public const int W3_TYPE_FILE_LAST = 121;

    /// The first folder type
    public const int W3_TYPE_FOLDER_FIRST = 122;

    /// Type of an "Audio CD" folder (Result of scanning an Audio CD)
    public const int W3_TYPE_AUDIOCD = 122;

    /// Type of a "My Collection" virtual folder.
    public const int W3_TYPE_MY_COLLECTION = 150;

    /// Type of a "My Contacts" virtual folder.
    public const int W3_TYPE_CONTACTS_LIST = 151;

    /// Type of a "My Keywords" virtual folder.
    public const int W3_TYPE_KEYWORDS_LIST = 152;

    /// Type of a "Recycle Bin" virtual folder.
    public const int W3_TYPE_TRASH = 153;

    /// Type of a "My Locations" virtual folder.
    public const int W3_TYPE_LOCATIONS_LIST = 154;

    /// Type of a user defined virtual "folder".
    public const int W3_TYPE_VFOLDER = 160;

    /// Type of a "5.25-inch drive"
    public const int W3_TYPE_FLOPPY525 = 170;

    /// Type of a "3.5-inch drive"
    public const int W3_TYPE_FLOPPY35 = 171;

    /// Type of a "Hard Disk"
    public const int W3_TYPE_FIXED = 172;

    /// Type of a "Removable drive" (USB storages etc.)
    public const int W3_TYPE_REMOVABLE = 173;

    /// Type of a "Flash drive" (Card Readers etc.)
    public const int W3_TYPE_FLASH = 174;

    /// Type of a "Digital camera"
    public const int W3_TYPE_CAMERA = 175;

    /// Type of an "MP3 player"
    public const int W3_TYPE_MP3_PLAYER = 176;

    /// Type of a "Mobile device" (Phones, Tablets, etc.)
    public const int W3_TYPE_MOBILE_DEVICE = 177;

    /// Type of a "CD drive"
    public const int W3_TYPE_CD = 178;

    /// Type of a "CD-RW drive"
    public const int W3_TYPE_CDRW = 179;

    /// Type of a "DVD-ROM drive"
    public const int W3_TYPE_DVD = 180;

    /// Type of a "DVD-RW drive"
    public const int W3_TYPE_DVDRW = 181;

    /// Type of a "Dual layer DVD-R drive"
    public const int W3_TYPE_DVDR_DL = 182;

    /// Type of a "Dual layer DVD-RW drive"
    public const int W3_TYPE_DVDRW_DL = 183;

    /// Type of a "HD-DVD drive"
    public const int W3_TYPE_HDDVD = 184;

    /// Type of a "HD-DVD-RAM drive"
    public const int W3_TYPE_HDDVDRAM = 185;

    /// Type of a "DVD-RAM drive"
    public const int W3_TYPE_DVDRAM = 186;

    /// Type of a "BD-ROM drive"
    public const int W3_TYPE_BDROM = 187;

    /// Type of a "BD-RE drive"
    public const int W3_TYPE_BDRE = 188;

    /// Type of a "Disk"
    public const int W3_TYPE_DISK = 189;

    /// Type of a "Network drive"
    public const int W3_TYPE_NETWORK = 190;

    /// Type of a "RAM disk"
    public const int W3_TYPE_RAM = 191;

    /// Type of a "Custom" drive
    public const int W3_TYPE_CUSTOM = 192;

    /// Type of a "Multiple volume" drive (Volume)
    public const int W3_TYPE_MULTI = 193;

    /// The first drive type
    public const int W3_TYPE_DRIVE_FIRST = 170;

    /// The last drive type
    public const int W3_TYPE_DRIVE_LAST = 192;

    /// Type of a "Disk folder"
    public const int W3_TYPE_FOLDER = 200;

    /// "Type" "W3_META_GENERAL_TITLE"
    public const string W3_META_GENERAL_TITLE = "general.title";

    /// "Type" "W3_META_GENERAL_COMMENTS"
    public const string W3_META_GENERAL_COMMENTS = "general.comments";

    /// "Type" "W3_META_GENERAL_PASSWORD_PROTECTED"
    public const string W3_META_GENERAL_PASSWORD_PROTECTED  = "general.pwd-protected";

    /// "Type" "W3_META_GENERAL_PASSWORD_HASH"
    public const string W3_META_GENERAL_PASSWORD_HASH = "general.pwd-hash";

    /// "Type" "W3_META_GENERAL_PASSWORD_HINT"
    public const string W3_META_GENERAL_PASSWORD_HINT = "general.pwd-hint";

    /// "Type" "W3_META_SCANNING_NEXT_DISK_NUMBER"
    public const string W3_META_SCANNING_NEXT_DISK_NUMBER = "scanning.next-disk-number";

    /// "Type" "W3_META_SEARCH_INDEX_COUNT"
    public const string W3_META_SEARCH_INDEX_COUNT = "search.index.fields.count";

    /// "Type" "W3_META_SEARCH_INDEX_FIELD_N"
    public const string W3_META_SEARCH_INDEX_FIELD_N = "search.index.field.%d";

    /// "Type" "W3_META_SEARCH_INDEX_LAST_ID"
    public const string W3_META_SEARCH_INDEX_LAST_ID = "search.index.last.id";

    /// "Type" "W3_META_SEARCH_FILTER_SIZE_VALUE"
    public const string W3_META_SEARCH_FILTER_SIZE_VALUE = "search.filter.size.value";

    /// "Type" "W3_META_SEARCH_FILTER_SIZE_CONDITION"
    public const string W3_META_SEARCH_FILTER_SIZE_CONDITION = "search.filter.size.condition";

    /// "Type" "W3_META_SEARCH_FILTER_DATECHANGED_VALUE"
    public const string W3_META_SEARCH_FILTER_DATECHANGED_VALUE = "search.filter.date.changed.value";

    /// "Type" "W3_META_SEARCH_FILTER_DATECHANGED_CONDITION"
    public const string W3_META_SEARCH_FILTER_DATECHANGED_CONDITION = "search.filter.date.changed.condition";

    /// "Type" "W3_META_SEARCH_FILTER_DATECREATED_VALUE"
    public const string W3_META_SEARCH_FILTER_DATECREATED_VALUE = "search.filter.date.created.value";

    /// "Type" "W3_META_SEARCH_FILTER_DATECREATED_CONDITION"
    public const string W3_META_SEARCH_FILTER_DATECREATED_CONDITION = "search.filter.date.created.condition";

    /// "Type" "W3_META_SEARCH_FILTER_DUPLICATES_FIELDS"
    public const string W3_META_SEARCH_FILTER_DUPLICATES_FIELDS = "search.filter.duplicates.fields";

    /// "Type" "W3_META_SEARCH_FILTER_LOOK_IN_BRANCH"
    public const string W3_META_SEARCH_FILTER_LOOK_IN_BRANCH = "search.filter.look.in.branch";
}
