using System;
using System.IO;

namespace jalriRen.eBooks.Mobi
{
    /// <summary>
    /// Reads a MOBI (Mobipocket, AZW) file: the Palm database header and its record list, record
    /// 0's MOBI header with its EXTH records, and the cover record. All numbers are big-endian.
    /// The file is closed again before the constructor returns.
    /// </summary>
    internal class MobiMetadata
    {
        /// <summary>
        /// The Palm database header; its last two bytes (offset 76) hold the number of records.
        /// </summary>
        private const int kPalmHeaderLength = 78;

        /// <summary>
        /// Throws when the file is too short or record 0 holds no MOBI header, so the caller can
        /// try the next reader.
        /// </summary>
        public MobiMetadata(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var palmHeader = ReadBytes(fs, kPalmHeaderLength);
                var recordCount = Converter.ToUInt16(Slice(palmHeader, 76, 2));
                // Each record list entry is a 4-byte offset, an attribute byte and a 3-byte id. A
                // record ends where the next begins, the last one at the end of the file.
                var offsets = new long[recordCount + 1];
                for (var i = 0; i < recordCount; i++)
                {
                    offsets[i] = Converter.ToUInt32(ReadBytes(fs, 4));
                    ReadBytes(fs, 4);
                }
                offsets[recordCount] = fs.Length;
                MobiHeader = new MobiHead(fs, offsets[0]);
                // The cover is the record at the first image index plus the EXTH cover offset; an
                // unset value (0xFFFFFFFF) points past the records.
                var exth = MobiHeader.EXTHHeader;
                if (exth != null && exth.CoverOffset.HasValue)
                {
                    var index = (long)MobiHeader.FirstImageIndex + exth.CoverOffset.Value;
                    if (index < recordCount)
                    {
                        fs.Position = offsets[index];
                        CoverBytes = ReadBytes(fs, (int)(offsets[index + 1] - offsets[index]));
                        HasImage = true;
                    }
                }
            }
        }

        public MobiHead MobiHeader { get; private set; }
        public bool HasImage { get; private set; }
        public byte[] CoverBytes { get; private set; }

        /// <summary>
        /// Reads exactly count bytes or throws EndOfStreamException.
        /// </summary>
        internal static byte[] ReadBytes(FileStream fs, int count)
        {
            var result = new byte[count];
            var done = 0;
            while (done < count)
            {
                var read = fs.Read(result, done, count - done);
                if (read <= 0)
                {
                    throw new EndOfStreamException("MOBI file is truncated");
                }
                done += read;
            }
            return result;
        }

        /// <summary>
        /// A copy of count bytes from offset, sized for the Converter.
        /// </summary>
        internal static byte[] Slice(byte[] bytes, int offset, int count)
        {
            var result = new byte[count];
            Array.Copy(bytes, offset, result, 0, count);
            return result;
        }
    }
}
