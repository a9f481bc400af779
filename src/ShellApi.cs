/*
 * Holds MAX_PATH, the Windows path length limit of 260 characters.
 */
namespace jalriRen
{
    internal static class ShellApi
    {
        public const uint MAX_PATH = 260;
    }
}
