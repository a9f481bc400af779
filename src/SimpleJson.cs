/*
 * Keeps one flat JSON object as a dictionary from key to deserialized value. Parse and the two
 * file readers replace the whole dictionary, Set stores text, and Get turns whatever is stored
 * back into text. Write and WriteToFile serialize the dictionary with JavaScriptSerializer. Parse,
 * both readers and WriteToFile log a failure and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace jalriRen
{
    /// <summary>
    /// A flat JSON object of text values: settings, scan locks, translations and the helpers'
    /// answers. Numbers and booleans read back as text, and a missing key gives null.
    /// </summary>
    internal class SimpleJson
    {
        /// <summary>
        /// Replaced as a whole by each successful Parse, so keys set before it are lost.
        /// </summary>
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public string Get(string key)
        {
            object value;
            // A key stored with a JSON null reads the same as a missing key.
            if (!_values.TryGetValue(key, out value) || value == null)
            {
                return null;
            }
            if (value is string)
            {
                return (string)value;
            }
            if (value is bool)
            {
                // Gives lowercase text, unlike bool.ToString's "True".
                return (bool)value ? "true" : "false";
            }
            // Numbers go through the invariant culture, so 1.5 reads "1.5" under any locale.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public string Get(int key)
        {
            // Integer keys become their invariant decimal text, so Get(7) and Get("7") read the
            // same entry.
            return Get(key.ToString(CultureInfo.InvariantCulture));
        }

        public void Set(string key, string value)
        {
            _values[key] = value;
        }

        public void Set(int key, string value)
        {
            Set(key.ToString(CultureInfo.InvariantCulture), value);
        }

        public bool Parse(string text)
        {
            try
            {
                // MaxJsonLength is raised to int.MaxValue so that the serializer's length limit
                // does not reject a large file.
                var values = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<Dictionary<string, object>>(text);
                // The text "null" deserializes to null; like a thrown error, this leaves the
                // previous values in place and reports false.
                if (values == null)
                {
                    return false;
                }
                _values = values;
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.Warning);
                return false;
            }
        }

        public string Write()
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(_values);
        }

        public bool ReadFromFile(string path)
        {
            try
            {
                return Parse(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.Warning);
                return false;
            }
        }

        /// <summary>
        /// Reads a file written without a byte order mark as UTF-8.
        /// </summary>
        public bool ReadFromFileNoBom(string path)
        {
            try
            {
                // The text is decoded as UTF-8 and a leading U+FEFF is then stripped, so the file
                // parses whether or not it starts with a byte order mark.
                return Parse(new UTF8Encoding(false).GetString(File.ReadAllBytes(path)).TrimStart('\uFEFF'));
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.Warning);
                return false;
            }
        }

        public bool WriteToFile(string path)
        {
            try
            {
                // Written without a byte order mark, so the file starts directly with the JSON
                // text.
                File.WriteAllText(path, Write(), new UTF8Encoding(false));
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.Error);
                return false;
            }
        }
    }
}
