using System;
using System.IO;
using VALRADOR.IO;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// Static file logger; a message is written only if its level is at or below DebugLevel.
    /// </summary>
    public class EventLogger
    {
        private static ILogger logger = null;

        private static int debugLevel = 0;
        public static int DebugLevel
        {
            get { return debugLevel; }
        }

        private static string logFile = "";
        public static string LogFile
        {
            get { return logFile; }
        }

        /// <summary>
        /// Throws IOException if the folder under LocalApplicationData cannot be created or the log
        /// file cannot be opened.
        /// </summary>
        public static void StartLogger(int level, string manufacturer, string product, 
            string logFile)
        {
            debugLevel = level;
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string companyFolder = Path.Combine(localAppData, manufacturer, product);

            try
            {
                // create the folder if it doesn't exist
                if (!Directory.Exists(companyFolder))
                {
                    Directory.CreateDirectory(companyFolder);
                }
            }
            catch (Exception)
            {

                // Any creation error is replaced by a message that names the folder the user needs
                // to fix.
                throw new IOException(product + " requires access to the following folder:" +
                    Environment.NewLine +
                    "\"" + companyFolder + "\"" + Environment.NewLine +
                    "Please ensure this folder can be accessed, then run the program again.");
            }
            int index;
            string fileName = logFile;
            {
                // Create the logger to use for logging. When the file cannot be opened (for example
                // another instance holds it), the next try numbers the name: log.txt, log1.txt, ...
                for (index = 0; index < 1024; index++)
				{
                    try
                    {
                        fileName = index == 0 ? logFile : Path.GetFileNameWithoutExtension(logFile) + index + Path.GetExtension(logFile);
                        logger = new TextLogger(Path.Combine(companyFolder, fileName));
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    break;
                    
                }
            }
            if (index == 1024)
            {
                throw new IOException("Failed to create log file. " +
                    "Please ensure this program has read/write access to the folder:" + Environment.NewLine +
                    "\"" + companyFolder + "\".");
            }
            // LogFile is set only after a logger has been created, to the file it writes.
            EventLogger.logFile = Path.Combine(companyFolder, fileName);
        }

        public static void StopLogger()
        {
            // Does nothing if StartLogger has not succeeded or the logger is already stopped.
            if (logger != null)
            {
                logger.Dispose();
                logger = null;
            }
        }

        public static void LogMessage(string msg, int level)
        {
            // Calls before start or after stop are dropped silently.
            if (logger != null && debugLevel >= level)
            {
                logger.LogMessage(msg);
            }
        }
    }
}
