using System;
using System.IO;

namespace jalriRen
{
    /// <summary>
    /// Debug log of a run. Nothing is written until StartLogging names the folder; each line is
    /// appended at once, so a crash is in the file before the process exits.
    /// </summary>
    internal static class Logger
    {
        public enum Levels
        {
            DebugMessage,
            Warning,
            Error,
            CriticalError
        }

        private static readonly object _locker = new object();
        private static string _logFile;
        private static Levels _level = Levels.Warning;

        public static void StartLogging(int specialFolder, Levels level)
        {
            _level = level;
            _logFile = Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)specialFolder),
                string.Format("jalriRen-{0:yyyyMMdd-HHmmss}.log", DateTime.Now));
        }

        public static void WriteLine(string message, Levels level = Levels.Error)
        {
            if (_logFile == null || level < _level)
            {
                return;
            }
            try
            {
                lock (_locker)
                {
                    File.AppendAllText(_logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }

        public static void WriteLine(Exception exception, Levels level = Levels.Error)
        {
            WriteLine(exception == null ? "null exception" : exception.ToString(), level);
        }

        /// <summary>
        /// Ends the log: after a run that ended well it is deleted when the settings ask for it.
        /// </summary>
        public static void SaveToFile(bool succeeded)
        {
            lock (_locker)
            {
                if (_logFile != null && succeeded && Settings.LogFileDeleteOnSuccess && File.Exists(_logFile))
                {
                    File.Delete(_logFile);
                }
                _logFile = null;
            }
        }
    }
}
