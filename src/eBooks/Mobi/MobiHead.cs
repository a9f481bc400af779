using System.Globalization;
using System.IO;
using System.Text;

namespace jalriRen.eBooks.Mobi
{
    /// <summary>
    /// The MOBI header of record 0. It follows the 16-byte PalmDOC header and starts with "MOBI"
    /// and its own length; the offsets below are from its start. The EXTH header, when present,
    /// comes right after it.
    /// </summary>
    internal class MobiHead
    {
        private const int kPalmDocHeaderLength = 16;
        private const int kTextEncoding = 0x0C;
        private const int kUniqueId = 0x10;
        private const int kFullNameOffset = 0x44;
        private const int kFullNameLength = 0x48;
        private const int kFirstImageIndex = 0x5C;
        private const int kExthFlags = 0x70;
        private const uint kHasExth = 0x40;
        private const int kUtf8 = 65001;

        /// <summary>
        /// Reads the header of the record that starts at recordOffset. Throws when there is no
        /// "MOBI" there (a plain PalmDOC or any other file).
        /// </summary>
        public MobiHead(FileStream fs, long recordOffset)
        {
            fs.Position = recordOffset + kPalmDocHeaderLength;
            var start = MobiMetadata.ReadBytes(fs, 8);
            if (Encoding.ASCII.GetString(start, 0, 4) != "MOBI")
            {
                throw new InvalidDataException("No MOBI header");
            }
            fs.Position -= start.Length;
            var header = MobiMetadata.ReadBytes(fs, (int)Converter.ToUInt32(MobiMetadata.Slice(start, 4, 4)));
            // Text is CP1252 unless the header says UTF-8.
            var encoding = ReadUInt32(header, kTextEncoding) == kUtf8 ? Encoding.UTF8 : Encoding.GetEncoding(1252);
            IdentifierAsString = ReadUInt32(header, kUniqueId).ToString(CultureInfo.InvariantCulture);
            FirstImageIndex = ReadUInt32(header, kFirstImageIndex);
            if ((ReadUInt32(header, kExthFlags) & kHasExth) != 0 &&
                Encoding.ASCII.GetString(MobiMetadata.ReadBytes(fs, 4)) == "EXTH")
            {
                EXTHHeader = new EXTHHead(fs, encoding);
            }
            // The full name's offset counts from the start of record 0.
            fs.Position = recordOffset + ReadUInt32(header, kFullNameOffset);
            FullName = encoding.GetString(MobiMetadata.ReadBytes(fs, (int)ReadUInt32(header, kFullNameLength)));
        }

        /// <summary>
        /// Null when the book has no EXTH header.
        /// </summary>
        public EXTHHead EXTHHeader { get; private set; }
        public string FullName { get; private set; }

        /// <summary>
        /// The book's unique id from the header, in decimal.
        /// </summary>
        public string IdentifierAsString { get; private set; }

        /// <summary>
        /// Index of the first image record; 0xFFFFFFFF when the book has no images.
        /// </summary>
        internal uint FirstImageIndex { get; private set; }

        private static uint ReadUInt32(byte[] header, int offset)
        {
            return Converter.ToUInt32(MobiMetadata.Slice(header, offset, 4));
        }
    }
}
