/*
 * Static logging helpers that all pass into one private writer, which builds and prints a single
 * line. The line holds the level, an optional bracketed category name, the message, and the
 * exception's type and message, and goes to standard error. The overloads differ only in which of
 * category and exception they pass; the others are passed as null.
 */
using System;

namespace TrackIt.Utility.Common.Logging
{
    /// <summary>
    /// Writes one line a message to standard error: the level, the category where one is given,
    /// the message and the exception where one is given.
    /// </summary>
    public static class Log
    {
        public static void Info(string format, params object[] args)
        {
            Write("INFO", null, null, format, args);
        }

        public static void Warn(string format, params object[] args)
        {
            Write("WARN", null, null, format, args);
        }

        public static void Warn(Exception exception, string format, params object[] args)
        {
            Write("WARN", null, exception, format, args);
        }

        public static void Warn(LoggingCategory category, Exception exception, string format, params object[] args)
        {
            Write("WARN", category, exception, format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", null, null, format, args);
        }

        public static void Error(Exception exception, string format, params object[] args)
        {
            Write("ERROR", null, exception, format, args);
        }

        public static void Error(LoggingCategory category, string format, params object[] args)
        {
            Write("ERROR", category, null, format, args);
        }

        private static void Write(string level, LoggingCategory category, Exception exception, string format, object[] args)
        {
            // Arguments are applied only when some are given, so a message with literal braces
            // logged without arguments is printed as is; with arguments, the text must be a valid
            // String.Format pattern or formatting throws.
            string message = args != null && args.Length > 0 ? String.Format(format, args) : format;
            string line = level + (category != null ? " [" + category.Name + "]" : String.Empty) + " " + message;
            if (exception != null)
                line += " " + exception.GetType().FullName + ": " + exception.Message;

            Console.Error.WriteLine(line);
        }
    }
}
