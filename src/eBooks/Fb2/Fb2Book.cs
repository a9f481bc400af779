using System;

namespace jalriRen.eBooks.Fb2
{
    // SKELETON: compiles only; its issue fills it.
    internal class Fb2Book : EBookBase
    {
        public Fb2Book(string path)
        {
            throw new NotSupportedException();
        }

        public override void Close()
        {
        }
    }
}
