using System;
using System.Drawing;

namespace jalriRen
{
    // SKELETON: compiles only; its issue fills it.
    internal static class ShellThumbnailGenerator
    {
        public enum ThumbnailOptions
        {
            ThumbnailOnly
        }

        public static Image GetThumbnail(string path, int width, int height, ThumbnailOptions options)
        {
            throw new NotSupportedException();
        }
    }
}
