/*
 * Catalogs RAW camera files by running an external helper executable from the application's folder
 * on the file and reading what it prints. Output that exited in time, is non-empty and does not
 * start with 'E' is parsed as JSON naming a side JSON file in the temp folder. The side file
 * supplies the picture fields and the preview image, either as another temp file or as a base64
 * blob. Otherwise the preview comes from the shell thumbnail. CheckRawModule caches whether the
 * helper exists, and the named temp files are deleted on the normal path or by the finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Handles RAW thumbnail
    /// </summary>
    internal class ScanPluginRaw: ScanPluginBase
    {
        /// <summary>
        /// Two flags give three states: both false means the helper has not been looked for yet,
        /// and exactly one is set after CheckRawModule has checked.
        /// </summary>
        private bool _isRawModuleAvailable;
        private bool _isRawModuleUnavailable;
        /// <summary>
        /// Appended directly to GetCurrentProcessFolder()'s result, so it carries its own leading
        /// separator.
        /// </summary>
        private const string kRawModule = @"\rawwcget.exe";
        /// <summary>
        /// JSON field holding a file name relative to the temp folder. It is read first from the
        /// helper's output to find the side file, then from the side file to find the preview
        /// picture.
        /// </summary>
        private const int kRawTempFileField = 7002;

        /// <summary>
        /// Gets default extensions handled by this plugin.
        /// </summary>
        public static string DefaultExtensions
        {
            get { return ".raw; .cr2; .crw; .nef; .tif; .nrw; .kdc; .raf; .pef; .mrw; .3fr; .dcr; .dng; .erf; .arw; .orf; .mef; .mos; .rw2; .sr2"; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScanPluginRaw()
        {
            ParseTheExtensionsList(Settings.ScanRawExtensions);
        }

        /// <summary>
        /// Returns false when the helper is missing or cannot start, when its JSON or side file is
        /// bad, or when an exception is thrown. Returns true once the helper's data has been
        /// handled, and also after the shell fallback, whether or not a preview was stored.
        /// </summary>
        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            string tempXmpFile = string.Empty;
            string tempJsonFile = string.Empty;
            string tempPicFile = string.Empty;
            try
            {
                if (!CheckRawModule())
                {
                    return false;
                }

                var sbOutput = new StringBuilder();
                var sbErr = new StringBuilder();

                bool hasExited = false;
                // ScanPluginTimeout is in seconds, so the default 10 becomes 10000 ms; with
                // timeouts off, int.MaxValue ms is about 24.8 days, in effect no limit.
                var timeoutMs = Settings.ScanPluginTimeoutEnabled ? ( Settings.ScanPluginTimeout * 1000 ) : int.MaxValue;
                using (var process = new Process())
                {
                    process.StartInfo.FileName = GetCurrentProcessFolder() + kRawModule;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;

                    // Quoting keeps a path with spaces as one argument.
                    process.StartInfo.Arguments = string.Format("\"{0}\"", path);
                    // Each line is appended with no separator, so multi-line output reaches the
                    // JSON parser as one joined string; the null Data raised at end of stream
                    // appends nothing.
                    process.OutputDataReceived += (sender, args) => sbOutput.Append(args.Data);
                    process.ErrorDataReceived += (sender, args) => sbErr.Append(args.Data);

                    if (!process.Start())
                    {
                        return false;
                    }

                    // Both streams are read asynchronously so the helper cannot block on a full
                    // pipe while this side waits for it to exit.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    Logger.WriteLine("RawModule: started to wait for miwcget", Logger.Levels.DebugMessage);
                    hasExited = process.WaitForExit(timeoutMs);
                    if (hasExited)
                    {
                        // The wait without a limit returns once the output has been read to its end.
                        process.WaitForExit();
                    }
                    Logger.WriteLine($"RawModule: completed - {hasExited}", Logger.Levels.DebugMessage);

                    // Normally true only when the timed wait ran out; the helper is then killed so
                    // it does not outlive the scan.
                    if (!process.HasExited)
                    {
                        Logger.WriteLine("RawModule: Killing the process (because of a timeout)", Logger.Levels.DebugMessage);
                        process.Kill();
                    }

                    process.Close();

                    Logger.WriteLine($"{kRawModule} returned:" + sbOutput, Logger.Levels.DebugMessage);
                    Logger.WriteLine($"{kRawModule} Error Output:" + sbErr, Logger.Levels.DebugMessage);
                }

                var scannerOutput = sbOutput.ToString();
                // Output is used only from a helper that exited in time. Empty output or a leading
                // 'E' falls through to the shell thumbnail below.
                if (hasExited && sbOutput.Length > 0 && scannerOutput[0] != 'E')
                {
                    var json = new SimpleJson();
                    if (!json.Parse(scannerOutput))
                    {
                        return false;
                    }
                    // GetTempPath ends with a separator, so the relative name from field 7002
                    // completes a full path.
                    tempJsonFile = Path.GetTempPath() + json.Get(kRawTempFileField);
                    if (string.IsNullOrEmpty(tempJsonFile) || !File.Exists(tempJsonFile))
                    {
                        Logger.WriteLine($"JSON file for RAW plugin does not exists: {tempJsonFile}", Logger.Levels.Error);
                        return false;
                    }
                    // The side file is loaded into the same SimpleJson object, and the Get calls
                    // below read from it; the file is deleted whether or not it parsed.
                    if (!json.ReadFromFileNoBom(tempJsonFile))
                    {
                        Logger.WriteLine($"JSON file for RAW plugin contains bad data: {tempJsonFile}", Logger.Levels.Error);
                        File.Delete(tempJsonFile);
                        return false;
                    }
                    File.Delete(tempJsonFile);
                    // Each temp name is cleared once its file is deleted, so the finally block
                    // only deletes what is still left after an early return or exception.
                    tempJsonFile = string.Empty;
                    GetField(PropertyID.PictMake, item, json);
                    GetField(PropertyID.PictModel, item, json);
                    GetField(PropertyID.PictUserComment, item, json);
                    // The comment is copied only when not syncing, when kept comments are off, or
                    // when the item has no comment yet, the same rule the picture plugin applies.
                    if (!scanParam.IsSync || Settings.KeepCommentsOnSync == false || string.IsNullOrEmpty(item.GetValue(PropertyID.sComment)))
                    {
                        GetField(PropertyID.sComment, item, json);
                    }
                    GetField(PropertyID.PictFlash, item, json);
                    GetField(PropertyID.PictFocalLength, item, json);
                    GetField(PropertyID.PictIsoSpeed, item, json);
                    GetField(PropertyID.PictFNumber, item, json);
                    GetField(PropertyID.PictOrientation, item, json);
                    GetField(PropertyID.PictWidth, item, json);
                    GetField(PropertyID.PictHeight, item, json);
                    GetField(PropertyID.dtPicture, item, json);

                    // The XMP name is used as given, not joined to the temp folder as the other
                    // two names are.
                    tempXmpFile = json.Get(PropertyID.RawXmpFile);
                    if (!string.IsNullOrEmpty(tempXmpFile) && File.Exists(tempXmpFile))
                    {
                        LoadAndProcessXmp(tempXmpFile, item);
                        File.Delete(tempXmpFile);
                        tempXmpFile = string.Empty;
                    }

                    // The picture's file name in the temp field is relative to the temp folder, as
                    // the JSON side file's is.
                    tempPicFile = json.Get(kRawTempFileField);
                    var picLoaded = false;
                    using (var pic = new PictureHelper())
                    {
                        if (!string.IsNullOrEmpty(tempPicFile))
                        {
                            tempPicFile = Path.GetTempPath() + tempPicFile;
                            picLoaded = pic.LoadFromFile(tempPicFile, true);
                            File.Delete(tempPicFile);
                            tempPicFile = string.Empty;
                        }
                        else
                        {
                            // With no file name, the picture comes base64-encoded in the JSON;
                            // malformed base64 throws and ends the call with false through the
                            // catch.
                            using (var stream = new MemoryStream(Convert.FromBase64String(json.Get(PropertyID.RawBlobPicture))))
                            {
                                picLoaded = pic.LoadFromStream(stream, true);
                            }
                        }
                        // Failing to load or save the preview still returns true, because the
                        // metadata fields have already been copied.
                        if(picLoaded && pic.SavePictureToDb(idItem, item, scanParam.Database))
                        {
                            item.CatalogType = (int)CatalogCategory.Raws;
                            scanParam.IncrementPictures();
                            scanParam.SetLastThumbnail(pic.GetImage(), path);
                        }
                    }

                    return true;
                }
                // Shell fallback, reached when the helper timed out, printed nothing, or its
                // output began with 'E'.
                using(var pic = new PictureHelper())
                {
                    if(pic.LoadFromShell(path))
                    {
                        if(pic.SavePictureToDb(idItem, item, scanParam.Database))
                        {
                            item.CatalogType = (int)CatalogCategory.Raws;
                            scanParam.IncrementPictures();
                            scanParam.SetLastThumbnail(pic.GetImage(), path);
                            return true;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
            }
            finally
            {
                // delete temp file, if any
                if (!string.IsNullOrEmpty(tempXmpFile))
                {
                    File.Delete(tempXmpFile);
                }
                if (!string.IsNullOrEmpty(tempPicFile))
                {
                    File.Delete(tempPicFile);
                }
                if (!string.IsNullOrEmpty(tempJsonFile))
                {
                    File.Delete(tempJsonFile);                    
                }
            }
            return false;
        }

        /// <summary>
        /// The JSON keys use the PropertyID numbers, so each field is copied under its own id.
        /// </summary>
        private void GetField(int field, PropertyList item, SimpleJson json)
        {
            item.SetValue(field, json.Get(field));
        }

        private bool LoadAndProcessXmp(string xmpFile, PropertyList item)
        {
            return false;
        }

        /// <summary>
        /// Looks for the helper only on the first call per instance. The answer, including a failed
        /// check, is kept, so a helper added later is seen only by a new plugin instance.
        /// </summary>
        private bool CheckRawModule()
        {
            if (_isRawModuleAvailable)
            {
                return true;
            }
            if (_isRawModuleUnavailable)
            {
                return false;
            }

            try
            {
                if (File.Exists(GetCurrentProcessFolder() + kRawModule))
                {
                    _isRawModuleAvailable = true;
                    _isRawModuleUnavailable = false;
                }
                else
                {
                    _isRawModuleAvailable = false;
                    _isRawModuleUnavailable = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex, Logger.Levels.CriticalError);
                _isRawModuleAvailable = false;
                _isRawModuleUnavailable = true;
            }

            return _isRawModuleAvailable;
        }
    }
}
