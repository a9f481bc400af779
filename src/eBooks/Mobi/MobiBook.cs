/*
 * Fills the e-book metadata lists from a MOBI file through MobiMetadata. EXTH values are
 * preferred; the full name and identifier from the MOBI header are used only when the EXTH header
 * is absent. If the book has an image, the cover bytes are written to a randomly named temp file,
 * and its path is added to Covers.
 */
using System;
using System.IO;

namespace jalriRen.eBooks.Mobi
{
    class MobiBook : EBookBase
    {
        public MobiBook(string path)
        {
            var parser = new MobiMetadata(path);
            if (parser == null || parser.MobiHeader == null)
            {
                throw new Exception("Could not read mobi book");
            }

            // ParseExtHeader returns false only for a null EXTH header, so an EXTH header with
            // empty lists still skips the fallback.
            if (!ParseExtHeader(parser.MobiHeader.EXTHHeader))
            {
                ParseStdHeader(parser.MobiHeader);
            }

            if (parser.HasImage)
            {
                // A failure while saving the cover is swallowed, so the book still loads with its
                // other metadata and no cover path.
                try
                {
                    var bytes = parser.CoverBytes;
                    var fname = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                    using (BinaryWriter writer = new BinaryWriter(File.Open(fname, FileMode.Create, FileAccess.Write))) {

                        writer.Write(bytes);
                        writer.Close();

                        // The path is added only after the bytes are written, so Covers lists only
                        // files that were written in full.
                        Covers.Add(fname);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        private void ParseStdHeader(MobiHead hdr)
        {
            Title.Add(hdr.FullName);
            Id.Add(hdr.IdentifierAsString);
        }

        private bool ParseExtHeader(EXTHHead hdr)
        {
            if (hdr == null)
            {
                return false;
            }

            Id.AddRange(hdr.ASIN);
            Creator.AddRange(hdr.Author);
            Title.AddRange(hdr.UpdatedTitle);
            Description.AddRange(hdr.Description);

            return true;
        }

        public override void Close()
        {

        }
    }
}
