using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace jalriRen
{
    /// <summary>
    /// Asks the Windows shell for a file's thumbnail, the picture Explorer shows. Windows only:
    /// elsewhere the shell32 call throws and the caller carries on without a thumbnail.
    /// </summary>
    internal static class ShellThumbnailGenerator
    {
        /// <summary>
        /// The shell's SIIGBF flags that are asked for.
        /// </summary>
        [Flags]
        public enum ThumbnailOptions
        {
            ThumbnailOnly = 0x08
        }

        /// <summary>
        /// The shell's picture of the file at the asked size; throws when the shell has none.
        /// </summary>
        public static Image GetThumbnail(string path, int width, int height, ThumbnailOptions options)
        {
            SHCreateItemFromParsingName(Path.GetFullPath(path), IntPtr.Zero, typeof(IShellItemImageFactory).GUID, out var factory);
            try
            {
                Marshal.ThrowExceptionForHR(factory.GetImage(new NativeSize { Width = width, Height = height }, options, out var hBitmap));
                try
                {
                    return Image.FromHbitmap(hBitmap);
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            finally
            {
                Marshal.ReleaseComObject(factory);
            }
        }

        [ComImport, Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            [PreserveSig]
            int GetImage(NativeSize size, ThumbnailOptions flags, out IntPtr phbm);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeSize
        {
            public int Width;
            public int Height;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr bindContext,
            [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
