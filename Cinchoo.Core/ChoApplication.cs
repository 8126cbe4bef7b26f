using System;
using System.Diagnostics;
using System.IO;

namespace Cinchoo.Core
{
    /// <summary>
    /// Holds the application's configuration file, log file and event log source, and writes
    /// traces and event log entries for it.
    /// </summary>
    public static class ChoApplication
    {
        #region Shared Data Members

        private static string _configFilePath = null;
        private static string _logFilePath = null;
        private static string _eventSource = null;

        #endregion

        #region Shared Properties

        /// <summary>
        /// The application's own configuration file, applicationPath + ".config", which every
        /// settings class reads, also inside a host process such as installutil.
        /// </summary>
        public static string ConfigFilePath
        {
            get { return _configFilePath; }
        }

        #endregion

        #region Shared Members

        public static void Initialize(string applicationPath, string logName)
        {
            Initialize(applicationPath, logName, Path.GetFileNameWithoutExtension(applicationPath));
        }

        public static void Initialize(string applicationPath, string logName, string eventSource)
        {
            _configFilePath = String.Format("{0}.config", applicationPath);
            _logFilePath = Path.Combine(Path.GetDirectoryName(applicationPath), String.Format("{0}.log", logName));
            _eventSource = eventSource;
        }

        /// <summary>
        /// Writes the message as a line to the console and, once initialized, to the log file.
        /// </summary>
        public static void Trace(string message)
        {
            Console.WriteLine(message);
            if (_logFilePath != null)
                File.AppendAllText(_logFilePath, String.Format("{0}{1}", message, Environment.NewLine));
        }

        public static void WriteEntry(string message)
        {
            WriteEntry(message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Writes the message to the Application event log; before Initialize, under the running
        /// program's name.
        /// </summary>
        public static void WriteEntry(string message, EventLogEntryType type)
        {
            EventLog.WriteEntry(_eventSource ?? Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName), message, type);
        }

        #endregion
    }
}
