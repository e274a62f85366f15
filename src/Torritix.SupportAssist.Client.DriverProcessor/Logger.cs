using System;

namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Writes log entries
    /// </summary>
    public interface ILogger
    {
        /// <summary>Logs a debug entry</summary>
        void Debug(string message);

        /// <summary>Logs an info entry</summary>
        void Info(string message);

        /// <summary>Logs an error entry</summary>
        void Error(string message);
    }

    /// <summary>
    /// Hands out loggers
    /// </summary>
    public static class LogManager
    {
        /// <summary>Gets the logger of a type</summary>
        public static ILogger GetLogger(Type type)
        {
            // Each call builds a new logger. Entries carry only the short type name, without
            // namespace, so same-named types from different namespaces look alike.
            return new ConsoleLogger(type.Name);
        }

        private class ConsoleLogger : ILogger
        {
            private readonly string _name;

            public ConsoleLogger(string name)
            {
                _name = name;
            }

            public void Debug(string message) => Write("DEBUG", message);

            public void Info(string message) => Write("INFO", message);

            public void Error(string message) => Write("ERROR", message);

            private void Write(string level, string message)
            {
                // Entries go to standard error, leaving standard output untouched. The timestamp
                // is local time with milliseconds.
                Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {_name}: {message}");
            }
        }
    }
}
