/*
 * Starts the scanner application: it installs crash handlers, starts file logging if the settings
 * ask for it, runs the main window's message loop, and saves the log on exit together with the
 * Succeeded flag.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
namespace jalriRen
{
    static class Program
    {
        /// <summary>
        /// Starts false and is passed to Logger.SaveToFile when Main ends.
        /// </summary>
        public static bool Succeeded = false;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // обработчик неперехваченных exceptions 
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ApplicationThreadException);
            // The handlers are attached before any other work, so failures during logging setup or
            // while the window runs are still logged.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainOnUnhandledException);
            if(Settings.LogFileEnabled)
            {
                // A LogFileLocation of 1 puts the log on the desktop; any other value uses the
                // application data folder.
                var logFolder = Settings.LogFileLocation == 1 
                    ? Environment.SpecialFolder.Desktop 
                    : Environment.SpecialFolder.ApplicationData;
                Logger.Levels logLevel = Logger.Levels.Warning;
                // If reading the level setting throws, the level stays at Warning.
                try
                {
                    logLevel = (Logger.Levels)Settings.LogLevel;
                }
                catch (Exception)
                {
                }
                Logger.StartLogging((int)logFolder, logLevel);
                Logger.WriteLine(string.Format("DiskScanner started. Version={0} / {1}", Assembly.GetExecutingAssembly().GetName().Version, Application.ProductVersion), Logger.Levels.DebugMessage);
                Logger.WriteLine(string.Format("Evnironment Version={0}", Environment.Version), Logger.Levels.DebugMessage);
                Logger.WriteLine(string.Format("Windows {0} {1}", Environment.OSVersion.Version, Win64Checker.Is64BitOperatingSystem ? "x64" : "x86"), Logger.Levels.DebugMessage);
            }
            try
            {
                // начинам основную работу
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainWnd());
            }
            catch (Exception err)
            {
                // An exception escaping Application.Run is logged and shown, and Main then goes on
                // to the normal exit steps below, so the log is still saved.
                Logger.WriteLine("General exception", Logger.Levels.CriticalError);
                Logger.WriteLine(err, Logger.Levels.CriticalError);
                MessageBox.Show(err.Message);
            }
            Logger.WriteLine("Exiting the app in a normal way", Logger.Levels.DebugMessage);
            Logger.SaveToFile(Succeeded);
        }

        // попытка обработать Crash
        static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            ReportCrash((Exception)unhandledExceptionEventArgs.ExceptionObject);
            // Exit code 0 ends the process right after logging, so Main's final SaveToFile is not
            // reached on this path.
            Environment.Exit(0);
        }
        private static void ApplicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // Exceptions on the UI thread are only logged, and returning lets the message loop
            // keep running.
            ReportCrash(e.Exception);
        }

        private static void ReportCrash(Exception exception)
        {
            Logger.WriteLine(exception, Logger.Levels.CriticalError);
        }
    }
}
