// Stand-in for arcwcget.exe, the archive lister that ScanPluginArchive runs beside the program
// (a 32-bit grabber library and its helper exe, not available here). It reads the archive with
// SharpCompress (7z, rar, tar, zip) and writes the result file that ScanPluginArchive.ProcessOutput
// reads: a 4-byte header, then records of (int field code, int character count, UTF-16LE
// characters), each record ending with code 0. The first record (field 9000 = 1) holds the
// archive's comment, every other record is one entry. On success it prints one JSON line whose
// key 7002 is the result file's name in the temp folder; on failure a line starting with E.

using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using SharpCompress.Archives;
using SharpCompress.Archives.Zip;

internal static class Program
{
    // Field codes, as ShItemProps and w3Consts number them.
    private const int kFieldCatalogId = 9000;
    private const int kFieldComment = 2;
    private const int kFieldDateModified = 3000;
    private const int kFieldDateCreated = 3001;
    private const int kFieldSize = 3002;
    private const int kFieldCrc32 = 3010;
    private const int kFieldPath = 3011;
    private const int kFieldIsFolder = 9011;

    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("E usage: arcwcget <archive>");
            return 1;
        }
        // The plugin starts us as "<folder>\arcwcget.exe"; under Mono that '\' is no separator, so
        // the libraries beside the exe are not found by themselves: they are loaded from there.
        var folder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', Path.DirectorySeparatorChar));
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            var library = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
            return File.Exists(library) ? Assembly.LoadFrom(library) : null;
        };
        return List(args[0]);
    }

    /// <summary>
    /// Kept apart from Main, so that SharpCompress is loaded only after the resolver is in place.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static int List(string path)
    {
        var name = "arcwcget-" + Guid.NewGuid().ToString("N") + ".dat";
        var resultPath = Path.Combine(Path.GetTempPath(), name);
        try
        {
            using (var archive = ArchiveFactory.Open(path))
            using (var file = new BinaryWriter(File.Create(resultPath)))
            {
                // The header is skipped unread by the plugin.
                file.Write(0);
                var first = true;
                foreach (var entry in archive.Entries)
                {
                    // The comment record goes first, and only with entries: a file holding no
                    // entry tells the plugin that nothing was listed.
                    if (first)
                    {
                        WriteField(file, kFieldCatalogId, "1");
                        WriteField(file, kFieldComment, archive is ZipArchive ? ReadZipComment(path) : string.Empty);
                        file.Write(0);
                        first = false;
                    }
                    WriteField(file, kFieldPath, entry.Key);
                    WriteField(file, kFieldSize, entry.Size.ToString(CultureInfo.InvariantCulture));
                    WriteField(file, kFieldDateModified, ToDbString(entry.LastModifiedTime));
                    WriteField(file, kFieldDateCreated, ToDbString(entry.CreatedTime));
                    WriteField(file, kFieldCrc32, entry.Crc != 0 ? $"{(uint) entry.Crc:x8}" : string.Empty);
                    WriteField(file, kFieldIsFolder, entry.IsDirectory ? "1" : "0");
                    WriteField(file, kFieldComment, (entry as ZipArchiveEntry)?.Comment);
                    file.Write(0);
                }
            }
        }
        catch (Exception x)
        {
            File.Delete(resultPath);
            Console.WriteLine("E " + x.Message);
            return 1;
        }
        Console.WriteLine("{\"7002\":\"" + name + "\"}");
        return 0;
    }

    /// <summary>
    /// An empty value is left out: the plugin reads a missing field as empty.
    /// </summary>
    private static void WriteField(BinaryWriter file, int code, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        file.Write(code);
        file.Write(value.Length);
        file.Write(Encoding.Unicode.GetBytes(value));
    }

    /// <summary>
    /// The catalogue's date text (as StringConverter.ToDbString), in local time like the dates
    /// DotNetZip gives the plugin. A missing date stays empty, and the plugin then takes the
    /// archive file's dates.
    /// </summary>
    private static string ToDbString(DateTime? date)
    {
        if (date == null)
        {
            return string.Empty;
        }
        var local = date.Value.Kind == DateTimeKind.Utc ? date.Value.ToLocalTime() : date.Value;
        return local.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// SharpCompress does not give a zip's own comment: it is read from the end of central
    /// directory record, the last one in the file, whose 22 fixed bytes end with the comment's
    /// length, the comment following.
    /// </summary>
    private static string ReadZipComment(string path)
    {
        byte[] bytes;
        using (var stream = File.OpenRead(path))
        {
            bytes = new byte[Math.Min(stream.Length, 22 + 0xFFFF)];
            stream.Seek(-bytes.Length, SeekOrigin.End);
            stream.Read(bytes, 0, bytes.Length);
        }
        for (var i = bytes.Length - 22; i >= 0; i--)
        {
            if (BitConverter.ToUInt32(bytes, i) != 0x06054b50)
            {
                continue;
            }
            var length = BitConverter.ToUInt16(bytes, i + 20);
            if (i + 22 + length == bytes.Length)
            {
                return Encoding.UTF8.GetString(bytes, i + 22, length);
            }
        }
        return string.Empty;
    }
}
