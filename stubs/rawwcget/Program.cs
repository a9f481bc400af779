// rawwcget: a stand-in for the RAW helper that ScanPluginRaw runs beside jalriRen.exe, which is
// not part of this program. It reads a TIFF-based RAW file (DNG, NEF, CR2, ARW, ORF, PEF, TIFF)
// with MetadataExtractor, saves its largest embedded JPEG preview to a temp file, writes the
// camera fields under the catalogue's field codes to a JSON file in the temp folder and prints
// {"7002":"<that file's name>"}. A file it cannot read gives a line starting with E.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Script.Serialization;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

internal static class Program
{
    // field codes of the catalogue (PropertyID)
    private const int kComment = 2;
    private const int kMake = 5000;
    private const int kModel = 5001;
    private const int kUserComment = 5002;
    private const int kWidth = 5004;
    private const int kHeight = 5005;
    private const int kOrientation = 5006;
    private const int kFlash = 5007;
    private const int kIsoSpeed = 5013;
    private const int kFocalLength = 5015;
    private const int kFNumber = 5017;
    private const int kDateTaken = 5028;
    // the temp file's name in the temp folder: the JSON file's in the printed line, the preview's in the file
    private const int kRawTempFileField = 7002;

    private static int Main(string[] args)
    {
        // Started as "<folder>\rawwcget.exe" under Mono (MONO_IOMAP), the runtime takes the folder
        // above as the application base, so the packages are looked for beside the exe itself.
        AppDomain.CurrentDomain.AssemblyResolve += LoadBesideExe;
        return Run(args);
    }

    private static Assembly LoadBesideExe(object sender, ResolveEventArgs e)
    {
        var file = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), new AssemblyName(e.Name).Name + ".dll");
        return File.Exists(file) ? Assembly.LoadFrom(file) : null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static int Run(string[] args)
    {
        try
        {
            if (args.Length != 1)
            {
                Console.WriteLine("E usage: rawwcget <raw file>");
                return 1;
            }
            var path = args[0];
            var directories = ImageMetadataReader.ReadMetadata(path);
            var exif = directories.OfType<ExifDirectoryBase>().ToList();
            if (exif.Count == 0)
            {
                Console.WriteLine("E no Exif data in " + path);
                return 1;
            }

            var fields = new Dictionary<string, string>();
            Put(fields, kMake, Text(exif, ExifDirectoryBase.TagMake));
            Put(fields, kModel, Text(exif, ExifDirectoryBase.TagModel));
            Put(fields, kUserComment, exif.Where(d => d.ContainsTag(ExifDirectoryBase.TagUserComment)).Select(d => d.GetDescription(ExifDirectoryBase.TagUserComment)).FirstOrDefault());
            Put(fields, kComment, Text(exif, ExifDirectoryBase.TagImageDescription));
            Put(fields, kFlash, Text(exif, ExifDirectoryBase.TagFlash));
            Put(fields, kFocalLength, Text(exif, ExifDirectoryBase.TagFocalLength));
            Put(fields, kIsoSpeed, Text(exif, ExifDirectoryBase.TagIsoEquivalent));
            Put(fields, kFNumber, Text(exif, ExifDirectoryBase.TagFNumber));
            Put(fields, kOrientation, Text(exif, ExifDirectoryBase.TagOrientation));
            // the raw image is the largest one the file describes; the previews are smaller
            Put(fields, kWidth, Largest(exif, ExifDirectoryBase.TagImageWidth, ExifDirectoryBase.TagExifImageWidth));
            Put(fields, kHeight, Largest(exif, ExifDirectoryBase.TagImageHeight, ExifDirectoryBase.TagExifImageHeight));
            foreach (var directory in exif)
            {
                if (directory.TryGetDateTime(ExifDirectoryBase.TagDateTimeOriginal, out var taken))
                {
                    // as the catalogue writes dates (StringConverter.ToDbString)
                    Put(fields, kDateTaken, taken.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    break;
                }
            }

            var preview = LargestPreview(path, exif);
            if (preview != null)
            {
                var previewFile = NewTempFile(".jpg");
                File.WriteAllBytes(previewFile, preview);
                Put(fields, kRawTempFileField, Path.GetFileName(previewFile));
            }

            var serializer = new JavaScriptSerializer();
            var jsonFile = NewTempFile(".json");
            File.WriteAllText(jsonFile, serializer.Serialize(fields), new UTF8Encoding(false));
            Console.WriteLine(serializer.Serialize(new Dictionary<string, string> { { kRawTempFileField.ToString(CultureInfo.InvariantCulture), Path.GetFileName(jsonFile) } }));
            return 0;
        }
        catch (Exception ex)
        {
            Console.WriteLine("E " + ex.Message.Replace('\r', ' ').Replace('\n', ' '));
            return 1;
        }
    }

    private static void Put(Dictionary<string, string> fields, int code, string value)
    {
        if (value != null)
        {
            fields[code.ToString(CultureInfo.InvariantCulture)] = value.Trim();
        }
    }

    /// <summary>
    /// The tag's value in the first directory holding it, a fraction as a decimal number.
    /// </summary>
    private static string Text(List<ExifDirectoryBase> exif, int tag)
    {
        var directory = exif.FirstOrDefault(d => d.ContainsTag(tag));
        if (directory == null)
        {
            return null;
        }
        var value = directory.GetObject(tag);
        return value is Rational rational ? rational.ToDouble().ToString(CultureInfo.InvariantCulture) : directory.GetString(tag);
    }

    private static string Largest(List<ExifDirectoryBase> exif, params int[] tags)
    {
        long largest = 0;
        foreach (var directory in exif)
        {
            foreach (var tag in tags)
            {
                if (directory.TryGetInt64(tag, out var value) && value > largest)
                {
                    largest = value;
                }
            }
        }
        return largest > 0 ? largest.ToString(CultureInfo.InvariantCulture) : null;
    }

    /// <summary>
    /// The largest JPEG the file's IFDs point at: a thumbnail or preview (JPEGInterchangeFormat and
    /// its length) or a JPEG-compressed image in one strip. TIFF offsets count from the file's
    /// start in TIFF-based RAW files.
    /// </summary>
    private static byte[] LargestPreview(string path, List<ExifDirectoryBase> exif)
    {
        const int jpegOffset = 0x0201, jpegLength = 0x0202, compression = 0x0103, stripOffsets = 0x0111, stripByteCounts = 0x0117;
        byte[] largest = null;
        using (var file = File.OpenRead(path))
        {
            foreach (var directory in exif)
            {
                long offset, length;
                if (!(directory.TryGetInt64(jpegOffset, out offset) && directory.TryGetInt64(jpegLength, out length))
                    && !(directory.TryGetInt32(compression, out var method) && (method == 6 || method == 7)
                         && directory.TryGetInt64(stripOffsets, out offset) && directory.TryGetInt64(stripByteCounts, out length)))
                {
                    continue;
                }
                if (offset <= 0 || length <= 2 || offset + length > file.Length || (largest != null && length <= largest.Length))
                {
                    continue;
                }
                var data = new byte[length];
                file.Position = offset;
                if (file.Read(data, 0, data.Length) == data.Length && data[0] == 0xFF && data[1] == 0xD8)
                {
                    largest = data;
                }
            }
        }
        return largest;
    }

    private static string NewTempFile(string extension)
    {
        return Path.Combine(Path.GetTempPath(), "rawwcget-" + Guid.NewGuid().ToString("N") + extension);
    }
}
