using System;
using System.Collections.Generic;

namespace jalriRen.eBooks.Mobi
{
    // SKELETON: compiles only; its issue fills it.
    internal class MobiMetadata
    {
        public MobiMetadata(string path)
        {
            throw new NotSupportedException();
        }

        public MobiHead MobiHeader { get; private set; }
        public bool HasImage { get; private set; }
        public byte[] CoverBytes { get; private set; }
    }

    internal class MobiHead
    {
        public EXTHHead EXTHHeader { get; private set; }
        public string FullName { get; private set; }
        public string IdentifierAsString { get; private set; }
    }

    internal class EXTHHead
    {
        public List<string> ASIN { get; } = new List<string>();
        public List<string> Author { get; } = new List<string>();
        public List<string> UpdatedTitle { get; } = new List<string>();
        public List<string> Description { get; } = new List<string>();
    }
}
