using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// Logging facade of the plug-ins. Lines are appended to a local log file (Telvonex.log in the
    /// user's temp folder); nothing is sent anywhere.
    /// </summary>
    [Localizable(false)]
    internal static class Log
    {
        private static readonly object fileLock = new object();

        public static string FilePath { get; } = Path.Combine(Path.GetTempPath(), "Telvonex.log");

        public static void Debug(string message) => Write("DEBUG", message);

        public static void Info(string message) => Write("INFO", message);

        public static void Warn(string message) => Write("WARN", message);

        public static void Error(string message) => Write("ERROR", message);

        public static void Error(string message, Exception exception) => Write("ERROR", message + Environment.NewLine + exception);

        public static void Error(string format, params object[] args) => Write("ERROR", string.Format(CultureInfo.InvariantCulture, format, args));

        private static void Write(string level, string message)
        {
            try
            {
                lock (fileLock)
                {
                    File.AppendAllText(FilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
                }
            }
            catch (IOException)
            {
                // Logging never breaks the caller.
            }
        }
    }
}
