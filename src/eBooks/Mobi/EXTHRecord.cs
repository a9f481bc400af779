/*
 * Reads one EXTH record from the stream's current position: a 4-byte big-endian type, then a
 * 4-byte big-endian length that includes those 8 header bytes, then the data. The constructor
 * advances the stream past the record, leaving it at the next one.
 */
using System;
using System.IO;

namespace jalriRen.eBooks.Mobi
{
    class EXTHRecord
    {
        byte[] recordData;
        byte[] recordType = new byte[4];
        byte[] recordLength = new byte[4];

        public EXTHRecord(FileStream fs)
        {
            fs.Read(recordType, 0, recordType.Length);
            fs.Read(recordLength, 0, recordLength.Length);
            // Rejects lengths under 8 and data longer than what remains in the file. For example,
            // a length of 20 leaves 12 data bytes to read.
            if (RecordLength < 8 || RecordLength - 8 > fs.Length - fs.Position)
                throw new IOException("Invalid EXTH record length");
            recordData = new byte[RecordLength - 8];
            fs.Read(recordData, 0, recordData.Length);
        }

        public int DataLength
        {
            get { return recordData.Length; }
        }

        public int Size
        {
            // Size equals the declared RecordLength, because DataLength was allocated as
            // RecordLength minus 8.
            get { return DataLength + 8; }
        }

        public UInt32 RecordLength
        {
            get { return Converter.ToUInt32(recordLength); }
        }

        public UInt32 RecordType
        {
            get { return Converter.ToUInt32(recordType); }
        }

        public byte[] RecordData
        {
            get
            {
                return recordData;
            }
        }

    }

}
