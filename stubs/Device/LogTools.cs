// Stand-in for the maker's logging assembly (Com.HP.App.HPTools.LogTools): only the members that
// the library calls. HPLogger writes each entry as one line to standard error.
using System;

namespace Com.HP.App.HPTools.LogTools
{
    /// <summary>
    /// The kind of a log entry.
    /// </summary>
    public enum LogMessageType
    {
        Info,
        Error
    }

    /// <summary>
    /// Receives the library's log entries.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs an informational entry.
        /// </summary>
        void LogInfo(string message, LogMessageType messageType = LogMessageType.Info);

        /// <summary>
        /// Logs an error entry.
        /// </summary>
        void LogError(string message, LogMessageType messageType = LogMessageType.Error);
    }

    /// <summary>
    /// Writes each entry as one line to standard error while enabled.
    /// </summary>
    public class HPLogger : ILogger
    {
        private readonly bool _enabled;

        /// <summary>
        /// Creates a logger that writes only when enabled is true.
        /// </summary>
        public HPLogger(bool enabled)
        {
            _enabled = enabled;
        }

        /// <inheritdoc />
        public void LogInfo(string message, LogMessageType messageType = LogMessageType.Info)
        {
            Write("INFO", message, messageType);
        }

        /// <inheritdoc />
        public void LogError(string message, LogMessageType messageType = LogMessageType.Error)
        {
            Write("ERROR", message, messageType);
        }

        private void Write(string level, string message, LogMessageType messageType)
        {
            if (_enabled)
            {
                Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} ({messageType}) {message}");
            }
        }
    }
}
