/*
 * Holds the metadata that a subclass fills into the public lists, and SaveInfoToFile writes those
 * lists to a file in the temp folder as a flat binary record stream. Each record is a numeric
 * field code, a character count and the text after HTML tags are stripped. The protected XML
 * helpers match attributes and elements by local name, ignoring case and namespace prefixes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace jalriRen.eBooks
{
    abstract class EBookBase
    {
        protected const string kImage = "image";
        protected const string kHref = "href";
        protected const string kBinary = "binary";
        protected const string kContentType = "content-type";
        protected const string kId = "id";

        /// <summary>
        /// Each list may hold several values, and every value becomes its own record when saved.
        /// </summary>
        public List<string> Id { get; private set; }
        public List<string> Title { get; private set; }
        public List<string> Creator { get; private set; }
        public List<string> Description { get; private set; }
        public List<string> Subject { get; private set; }
        public List<string> Language { get; private set; }
        public List<string> Covers { get; private set; }

        /// <summary>
        /// The pattern is non-greedy, so "&lt;b&gt;x&lt;/b&gt;" loses only the two tags and keeps
        /// x. A '&lt;' with no later '&gt;' is left in place.
        /// </summary>
        Regex _htmlRegex = new Regex("<.*?>", RegexOptions.Compiled);

        public abstract void Close();

        public EBookBase()
        {
            Id = new List<string>();
            Title = new List<string>();
            Creator = new List<string>();
            Description = new List<string>();
            Subject = new List<string>();
            Language = new List<string>();
            Covers = new List<string>();
        }

        string StripHtmlTags(string value)
        {
            return _htmlRegex.Replace(value, String.Empty);
        }

        /// <summary>
        /// fileName is combined with the temp path, and FileMode.Create truncates any existing
        /// file. Lists are written in this fixed order, so all Id records come before any Creator
        /// records; an empty list writes nothing.
        /// </summary>
        public void SaveInfoToFile(string fileName)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Open(Path.Combine(Path.GetTempPath(), fileName), FileMode.Create, FileAccess.Write)))
            {
                WriteListToFile(writer, 0x00000001, Id);
                WriteListToFile(writer, 0x00000064, Creator);
                WriteListToFile(writer, 0x00000069, Title);
                WriteListToFile(writer, 0x00000067, Description);
                WriteListToFile(writer, 0x0000006E, Subject);
                WriteListToFile(writer, 0x0000020C, Language);
                WriteListToFile(writer, 0x000000CA, Covers);
                writer.Close();
            }
        }

        void WriteListToFile(BinaryWriter writer, int fieldCode, List<string> list)
        {
            foreach (var value in list)
            {
                // Record layout is a uint field code, a uint length in characters, then two bytes
                // per character. For "Ann" that is the code, then 3, then 6 bytes of text.
                writer.Write((uint)fieldCode);

                var stripped = StripHtmlTags(value);

                writer.Write((uint)stripped.Length);

                var result = new byte[stripped.Length * 2];
                // BlockCopy copies the char array's memory directly as UTF-16 code units in the
                // machine's byte order, which is little-endian on x86 and x64.
                Buffer.BlockCopy(stripped.ToCharArray(), 0, result, 0, result.Length);
                writer.Write(result);
            }
        }

        /// <summary>
        /// Returns an empty string, never null, when the node, its attributes or the named
        /// attribute is missing.
        /// </summary>
        protected string GetXmlAttributeValue(XmlNode node, string attribute)
        {
            var attr = FindXmlAttribute(node, attribute);

            if (attr != null)
            {
                return attr.Value;
            }
            else
            {
                return string.Empty;
            }
        }

        protected XmlAttribute FindXmlAttribute(XmlNode node, string attribute)
        {
            if (node == null || node.Attributes == null)
            {
                return null;
            }

            foreach (XmlAttribute attr in node.Attributes)
            {
                if (attr != null && attr.LocalName.Equals(attribute, StringComparison.CurrentCultureIgnoreCase))
                {
                    return attr;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first direct child whose local name matches, ignoring case. Only one level
        /// is searched, and parent must not be null.
        /// </summary>
        protected XmlNode FindChildNode(XmlNode parent, string name)
        {
            foreach (XmlNode cur in parent.ChildNodes)
            {
                if (cur.LocalName.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return cur;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same matching as FindChildNode but collects every matching direct child in
        /// document order. An empty list means no match.
        /// </summary>
        protected IEnumerable<XmlNode> FindChildNodes(XmlNode parent, string name)
        {
            List<XmlNode> result = new List<XmlNode>();

            foreach (XmlNode cur in parent.ChildNodes)
            {
                if (cur.LocalName.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    result.Add(cur);
                }
            }

            return result;
        }
    }
}
