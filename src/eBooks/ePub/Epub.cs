using System;
using System.IO;
using System.Xml;
using Ionic.Zip;

namespace jalriRen.eBooks.ePub
{
    /// <summary>
    /// Reads an EPUB: the zip container, META-INF/container.xml that names the package document,
    /// the package's Dublin Core metadata and the cover image that its manifest names. The zip
    /// stays open until Close.
    /// </summary>
    internal class Epub : EBookBase
    {
        private const string kContainer = "META-INF/container.xml";

        private ZipFile _zip;

        /// <summary>
        /// Throws when the file is not a zip or holds no container.xml or package document, so the
        /// caller can try the next reader. The zip is released before such a throw.
        /// </summary>
        public Epub(string path)
        {
            _zip = ZipFile.Read(path);
            try
            {
                var container = LoadXml(kContainer);
                var rootFile = FindChildNode(FindChildNode(container.DocumentElement, "rootfiles"), "rootfile");
                var packagePath = GetXmlAttributeValue(rootFile, "full-path");
                var package = LoadXml(packagePath).DocumentElement;
                var coverId = ReadMetadata(FindChildNode(package, "metadata"));
                var manifest = FindChildNode(package, "manifest");
                if (manifest != null)
                {
                    // The cover's href is relative to the package document's folder, e.g.
                    // "images/c.png" in "OEBPS/content.opf" is the entry "OEBPS/images/c.png".
                    ExtractCover(manifest, coverId, packagePath.Substring(0, packagePath.LastIndexOf('/') + 1));
                }
            }
            catch (Exception)
            {
                Close();
                throw;
            }
        }

        /// <summary>
        /// Fills the lists from the Dublin Core elements and returns the manifest id named by the
        /// EPUB 2 cover meta (&lt;meta name="cover" content="id"/&gt;), or null.
        /// </summary>
        private string ReadMetadata(XmlNode metadata)
        {
            string coverId = null;
            foreach (XmlNode node in metadata.ChildNodes)
            {
                var value = node.InnerText.Trim();
                switch (node.LocalName)
                {
                    case "identifier":
                        Id.Add(value);
                        break;
                    case "title":
                        Title.Add(value);
                        break;
                    case "creator":
                        Creator.Add(value);
                        break;
                    case "description":
                        Description.Add(value);
                        break;
                    case "subject":
                        Subject.Add(value);
                        break;
                    case "language":
                        Language.Add(value);
                        break;
                    case "meta":
                        if (GetXmlAttributeValue(node, "name") == "cover")
                        {
                            coverId = GetXmlAttributeValue(node, "content");
                        }
                        break;
                }
            }
            return coverId;
        }

        /// <summary>
        /// The cover is the manifest item with the cover meta's id or, in EPUB 3, the item whose
        /// properties hold "cover-image". It is written to a temp file whose path goes to Covers. A
        /// missing or unreadable cover leaves Covers empty and the metadata stands.
        /// </summary>
        private void ExtractCover(XmlNode manifest, string coverId, string folder)
        {
            foreach (var item in FindChildNodes(manifest, "item"))
            {
                var properties = " " + GetXmlAttributeValue(item, "properties") + " ";
                if ((string.IsNullOrEmpty(coverId) || GetXmlAttributeValue(item, kId) != coverId) &&
                    !properties.Contains(" cover-image "))
                {
                    continue;
                }
                try
                {
                    var entry = _zip[folder + Uri.UnescapeDataString(GetXmlAttributeValue(item, kHref))];
                    if (entry == null)
                    {
                        return;
                    }
                    var fname = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    using (var file = File.Create(fname))
                    {
                        entry.Extract(file);
                    }
                    Covers.Add(fname);
                }
                catch (Exception x)
                {
                    Logger.WriteLine(x, Logger.Levels.Warning);
                }
                return;
            }
        }

        private XmlDocument LoadXml(string entryName)
        {
            var entry = _zip[entryName];
            if (entry == null)
            {
                throw new FileNotFoundException("Not an EPUB: no " + entryName);
            }
            // No resolver: a DOCTYPE must not make the reader fetch anything.
            var doc = new XmlDocument { XmlResolver = null };
            using (var stream = entry.OpenReader())
            {
                doc.Load(stream);
            }
            return doc;
        }

        /// <summary>
        /// Releases the zip. Safe to call more than once.
        /// </summary>
        public override void Close()
        {
            _zip?.Dispose();
            _zip = null;
        }
    }
}
