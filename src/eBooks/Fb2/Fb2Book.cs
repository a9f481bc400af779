using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace jalriRen.eBooks.Fb2
{
    /// <summary>
    /// Reads a FictionBook (FB2) XML document: title-info's authors, book-title, annotation, genres
    /// and lang, document-info's id, and the coverpage images kept base64-encoded in the binary
    /// elements. The whole document is read at once, so nothing stays open.
    /// </summary>
    internal class Fb2Book : EBookBase
    {
        /// <summary>
        /// Throws when the file is not XML or its root is not FictionBook, so the caller can try the
        /// next reader.
        /// </summary>
        public Fb2Book(string path)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(path);
            var root = doc.DocumentElement;
            if (root == null || root.LocalName != "FictionBook")
            {
                throw new InvalidDataException("Not a FictionBook document");
            }
            var description = FindChildNode(root, "description");
            var titleInfo = FindChildNode(description, "title-info");
            foreach (var author in FindChildNodes(titleInfo, "author"))
            {
                Creator.Add(AuthorName(author));
            }
            AddTexts(Title, titleInfo, "book-title");
            AddTexts(Subject, titleInfo, "genre");
            AddTexts(Language, titleInfo, "lang");
            foreach (var annotation in FindChildNodes(titleInfo, "annotation"))
            {
                // One line per paragraph (p, poem, cite...) of the annotation.
                var lines = new List<string>();
                foreach (XmlNode paragraph in annotation.ChildNodes)
                {
                    var line = paragraph.InnerText.Trim();
                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }
                }
                Description.Add(string.Join(Environment.NewLine, lines));
            }
            var documentInfo = FindChildNode(description, "document-info");
            if (documentInfo != null)
            {
                AddTexts(Id, documentInfo, kId);
            }
            var coverpage = FindChildNode(titleInfo, "coverpage");
            if (coverpage != null)
            {
                foreach (var image in FindChildNodes(coverpage, kImage))
                {
                    SaveCover(root, GetXmlAttributeValue(image, kHref).TrimStart('#'));
                }
            }
        }

        private void AddTexts(List<string> list, XmlNode parent, string name)
        {
            foreach (var node in FindChildNodes(parent, name))
            {
                list.Add(node.InnerText.Trim());
            }
        }

        /// <summary>
        /// "First Middle Last" from the parts present, or the nickname when there are none.
        /// </summary>
        private string AuthorName(XmlNode author)
        {
            var parts = new List<string>();
            foreach (var name in new[] { "first-name", "middle-name", "last-name" })
            {
                var part = FindChildNode(author, name);
                if (part != null && part.InnerText.Trim().Length > 0)
                {
                    parts.Add(part.InnerText.Trim());
                }
            }
            if (parts.Count == 0)
            {
                var nickname = FindChildNode(author, "nickname");
                return nickname != null ? nickname.InnerText.Trim() : string.Empty;
            }
            return string.Join(" ", parts);
        }

        /// <summary>
        /// Decodes the binary with the given id into a temp file, named with the extension of its
        /// content-type (image/png gives ".png"), and adds its path to Covers. A missing or broken
        /// binary adds nothing and the metadata stands.
        /// </summary>
        private void SaveCover(XmlNode root, string id)
        {
            foreach (var binary in FindChildNodes(root, kBinary))
            {
                if (GetXmlAttributeValue(binary, kId) != id)
                {
                    continue;
                }
                try
                {
                    var bytes = Convert.FromBase64String(binary.InnerText);
                    var contentType = GetXmlAttributeValue(binary, kContentType);
                    var fname = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    if (contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    {
                        fname = Path.ChangeExtension(fname, contentType.Substring("image/".Length));
                    }
                    File.WriteAllBytes(fname, bytes);
                    Covers.Add(fname);
                }
                catch (Exception x)
                {
                    Logger.WriteLine(x, Logger.Levels.Warning);
                }
                return;
            }
        }

        /// <summary>
        /// Nothing is held open after construction, so there is nothing to release.
        /// </summary>
        public override void Close()
        {
        }
    }
}
