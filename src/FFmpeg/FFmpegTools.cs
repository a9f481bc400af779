/*
 * Takes a single frame from a media file by running an ffmpeg executable that sits in an x64 or
 * x86 subfolder of the program's folder, with the subfolder chosen by OS bitness. The executable
 * path is built lazily and cached in a static field. A static existence check runs at most once
 * per process, so every instance shares both results. SaveScreenshot builds the command line from
 * the instance's Filename and starts ffmpeg with no window and redirected output. It waits up to
 * the configured timeout, kills the process if it is still running, and reports success only for a
 * zero exit code within the wait.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace jalriRen.FFmpeg
{
    class FFmpegTools
    {
        /// <summary>
        /// Cached outcome of the existence check; once true, later calls return it without touching
        /// the file system.
        /// </summary>
        static bool _isFFmpegModuleAvailable = false;
        /// <summary>
        /// This flag is set before the probe runs, so a missing executable is reported as
        /// unavailable for the rest of the process, even if the file appears later.
        /// </summary>
        static bool _isFFmpegModuleChecked = false;
        const string kFFmpegModule = "\\ffmpeg.exe";
        const string kX64 = "\\x64";
        const string kX86 = "\\x86";

        private static string _ffmpegModulePath = null;

        public static string FFmpegModulePath
        {
            get
            {
                if (string.IsNullOrEmpty(_ffmpegModulePath))
                {
                    // Computed once as the program's own folder plus \x64 or \x86 by OS bitness,
                    // plus \ffmpeg.exe.
                    _ffmpegModulePath = GetCurrentProcessFolder() + (Win64Checker.Is64BitOperatingSystem ? kX64 : kX86) + kFFmpegModule;
                }

                return _ffmpegModulePath;
            }
        }

        public string Filename { get; set; }

        /// <summary>
        /// Returns the cached availability. Only the first call probes FFmpegModulePath with
        /// File.Exists, and any exception during that probe counts as unavailable.
        /// </summary>
        static bool CheckExeModule()
        {
            if (_isFFmpegModuleAvailable)
            {
                return true;
            }

            if (_isFFmpegModuleChecked)
            {
                return false;
            }

            _isFFmpegModuleChecked = true;

            try
            {
                _isFFmpegModuleAvailable = File.Exists(FFmpegModulePath);
            }
            catch (Exception)
            {
                _isFFmpegModuleAvailable = false;
            }

            return _isFFmpegModuleAvailable;
        }

        public FFmpegTools(string pathToFile)
        {
            Filename = pathToFile;
        }

        public bool SaveScreenshot(string outPath, double positionMs)
        {
            try
            {
                if (!CheckExeModule())
                {
                    return false;
                }

                StringBuilder sbOut = new StringBuilder();
                StringBuilder sbErr = new StringBuilder();
                // The plugins' timeout for outside programs, in seconds as the other helpers take it.
                int mTimeout = Settings.ScanPluginTimeoutEnabled ? Settings.ScanPluginTimeout * 1000 : int.MaxValue;

                using (Process process = new Process())
                {
                    process.StartInfo.FileName = FFmpegModulePath;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;

                    // Seeks only for positions of one second or more. For example, 2500 ms becomes
                    // "-ss 2.500", formatted with the invariant culture so the decimal separator
                    // is a dot. A value of 999 ms gives no seek, so the first frame is taken.
                    var posString = positionMs < 1000 ? "" : string.Format("-ss {0}", (positionMs / 1000.0).ToString("0.000", CultureInfo.InvariantCulture));

                    // A backslash separator means Windows. On other systems -nostdin is added so
                    // ffmpeg does not read standard input. In both cases -y overwrites the output
                    // file and -frames:v 1 writes one video frame.
                    if (Path.DirectorySeparatorChar == '\\')
                    {
                        process.StartInfo.Arguments = string.Format("-y {0} -loglevel info -i \"{1}\" -frames:v 1 \"{2}\"", posString, EscapeArgument(Filename), EscapeArgument(outPath));
                    }
                    else
                    {
                        process.StartInfo.Arguments = string.Format("-nostdin -y {0} -loglevel info -i \"{1}\" -frames:v 1 \"{2}\"", posString, EscapeArgument(Filename), EscapeArgument(outPath));
                    }

                    // These handlers, together with BeginOutputReadLine and BeginErrorReadLine,
                    // keep both redirected pipes drained so ffmpeg cannot stall on a full buffer.
                    process.OutputDataReceived += (sender, args) => sbOut.Append(args.Data);
                    process.ErrorDataReceived += (sender, args) => sbErr.Append(args.Data);

                    if (!process.Start())
                    {
                        return false;
                    }

                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // WaitForExit takes milliseconds and returns false if the time runs out first.
                    // With the timeout disabled, int.MaxValue milliseconds is roughly 24 days.
                    bool result = process.WaitForExit(mTimeout);

                    // A process still running after the wait is killed so it does not outlive the
                    // call; in that case result is already false.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }

                    // The result says whether ffmpeg exited within the wait and without an error.
                    result = result && process.ExitCode == 0;
                    process.Close();
                    return result;
                }
            }
            catch (Exception exc)
            {
                // Any exception, including from Start or Kill, is logged here and the method falls
                // through to return false, so callers only ever see a boolean.
                Logger.WriteLine("An exception occured in FFmpegTools.SaveScreenshot():", Logger.Levels.CriticalError);
                Logger.WriteLine(exc.Message, Logger.Levels.CriticalError);
            }

            return false;
        }

        /// <summary>
        /// Backslash-escapes embedded double quotes so a path cannot end its quoted argument early.
        /// Null passes through unchanged, and string.Format renders it as empty.
        /// </summary>
        static string EscapeArgument(string value)
        {
            return value == null ? value : value.Replace("\"", "\\\"");
        }

        /// <summary>
        /// Delegates to the scan plugin base so ffmpeg is located relative to the same folder the
        /// plugins use.
        /// </summary>
        static string GetCurrentProcessFolder()
        {
            return ScanPluginBase.GetCurrentProcessFolder();
        }
    }
}
