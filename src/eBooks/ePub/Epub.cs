using System;

namespace jalriRen.eBooks.ePub
{
    // SKELETON: compiles only; its issue fills it.
    internal class Epub : EBookBase
    {
        public Epub(string path)
        {
            throw new NotSupportedException();
        }

        public override void Close()
        {
        }
    }
}
