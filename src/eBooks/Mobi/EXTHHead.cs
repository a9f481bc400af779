using System.Collections.Generic;
using System.IO;
using System.Text;

namespace jalriRen.eBooks.Mobi
{
    /// <summary>
    /// The EXTH header: after "EXTH" come its length and the number of records, then the records.
    /// Only the record types below are kept; a type may repeat, hence the lists.
    /// </summary>
    internal class EXTHHead
    {
        private const uint kAuthor = 100;
        private const uint kDescription = 103;
        private const uint kAsin = 113;
        private const uint kCoverOffset = 201;
        private const uint kUpdatedTitle = 503;

        /// <summary>
        /// Reads from fs positioned just after the "EXTH" mark; strings are decoded with the
        /// book's text encoding.
        /// </summary>
        public EXTHHead(FileStream fs, Encoding encoding)
        {
            var header = MobiMetadata.ReadBytes(fs, 8);
            var count = Converter.ToUInt32(MobiMetadata.Slice(header, 4, 4));
            for (var i = 0; i < count; i++)
            {
                var record = new EXTHRecord(fs);
                switch (record.RecordType)
                {
                    case kAuthor:
                        Author.Add(encoding.GetString(record.RecordData));
                        break;
                    case kDescription:
                        Description.Add(encoding.GetString(record.RecordData));
                        break;
                    case kAsin:
                        ASIN.Add(encoding.GetString(record.RecordData));
                        break;
                    case kUpdatedTitle:
                        UpdatedTitle.Add(encoding.GetString(record.RecordData));
                        break;
                    case kCoverOffset:
                        if (record.DataLength == 4)
                        {
                            CoverOffset = Converter.ToUInt32(record.RecordData);
                        }
                        break;
                }
            }
        }

        public List<string> ASIN { get; } = new List<string>();
        public List<string> Author { get; } = new List<string>();
        public List<string> UpdatedTitle { get; } = new List<string>();
        public List<string> Description { get; } = new List<string>();

        /// <summary>
        /// The cover's index counted from the first image record, or null without one.
        /// </summary>
        internal uint? CoverOffset { get; private set; }
    }
}
