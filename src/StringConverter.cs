using System;
using System.Globalization;

namespace jalriRen
{
    internal static class StringConverter
    {
        /// <summary>
        /// The catalogue's date text, which DateTime.Parse reads back under any culture.
        /// </summary>
        public static string ToDbString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
