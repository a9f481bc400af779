/*
 * Reads big-endian integers from byte arrays, the layout the MOBI reader's fields are in. Each
 * method reverses a copy of the input on little-endian machines before passing it to BitConverter,
 * so the caller's array is left untouched.
 */
using System;

namespace jalriRen.eBooks.Mobi
{
    static class Converter
    {
        public static Int16 ToInt16(byte[] bytes)
        {
            return BitConverter.ToInt16(CheckBytes(bytes), 0);
        }

        public static Int32 ToInt32(byte[] bytes)
        {
            return BitConverter.ToInt32(CheckBytes(bytes), 0);
        }

        public static Int64 ToInt64(byte[] bytes)
        {
            return BitConverter.ToInt64(CheckBytes(bytes), 0);
        }

        public static UInt16 ToUInt16(byte[] bytes)
        {
            return BitConverter.ToUInt16(CheckBytes(bytes), 0);
        }

        public static UInt32 ToUInt32(byte[] bytes)
        {
            return BitConverter.ToUInt32(CheckBytes(bytes), 0);
        }

        public static UInt64 ToUInt64(byte[] bytes)
        {
            return BitConverter.ToUInt64(CheckBytes(bytes), 0);
        }

        /// <summary>
        /// On a little-endian machine, {0,0,1,0} is reversed to {0,1,0,0}, so ToUInt32 returns 256.
        /// The array should be exactly the integer's width, because reversal moves its last byte to
        /// the front.
        /// </summary>
        private static byte[] CheckBytes(byte[] bytesToCheck)
        {
            byte[] result = (byte[])bytesToCheck.Clone();

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(result);
            }

            return result;
        }
    }
}
