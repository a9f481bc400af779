using System.IO;

namespace jalriRen
{
    internal static class VolumeHelper
    {
        /// <summary>
        /// The path with the system's separator at its end, added once.
        /// </summary>
        public static string PathAddBackslash(string path)
        {
            if (string.IsNullOrEmpty(path) || path[path.Length - 1] == Path.DirectorySeparatorChar)
            {
                return path;
            }
            return path + Path.DirectorySeparatorChar;
        }
    }
}
