/*
 * Routes the library's log records to whoever subscribes to Logger.Logging. Every Fatal, Error,
 * Warning, Info, Debug, Trace and Log overload ends in OnLog, which raises the event only when a
 * handler is attached. The format overloads first run String.Format on their arguments, while the
 * plain-message overloads pass the text unchanged. ePayConsoleLogger is a sink that prints each
 * record to the console.
 */
using System;

namespace Dratetia.ePay
{
    public class ePayConsoleLogger : IePayLogger
    {
        public void OnLog (LogLevel l, string name, string message, Exception e)
        {
            // Output looks like "[Warn] ePayInterface - text". When an exception is present, it
            // follows on its own line through its ToString.
            Console.WriteLine("[{0}] {1} - {2}", l, name, message);
            if (e != null)
                Console.WriteLine(e);
        }
    }

    /// <summary>
    /// With no access modifier the class is internal, so only code in this assembly can log through
    /// it or attach to Logging.
    /// </summary>
    static class Logger
    {
        public delegate void LogEventHandler(LogLevel l, string name, string message, Exception e);

        public static event LogEventHandler Logging;

        private static void OnLog(LogLevel lvl, string className, string message, Exception e)
        {
            // With no subscribers the record is dropped silently, though any formatting done by
            // the calling overload has already run.
            if (Logging != null)
            {
                Logging(lvl, className, message, e);
            }
        }

        public static void Log(LogLevel lvl, string className, string messageFormat, params object[] args)
        {
            // Passing null for the Exception selects the overload that takes both an exception and
            // format arguments, so args are still formatted.
            Log(lvl, className, messageFormat, null, args);
        }

        public static void Log(LogLevel lvl, string className, string message)
        {
            // The cast to Exception selects the non-format overload, so braces in message are
            // printed literally and are never read by String.Format.
            Log(lvl, className, message, (Exception)null);
        }

        public static void Log(LogLevel lvl, string className, string message, Exception e)
        {
            OnLog(lvl, className, message, e);
        }

        public static void Log(LogLevel lvl, string className, string messageFormat, Exception e, params object[] args)
        {
            // String.Format throws FormatException when messageFormat has unmatched braces or an
            // index beyond args. For example, "Type: {0}." with one argument gives "Type: X.", but
            // "{1}" with one argument throws.
            OnLog(lvl, className, String.Format(messageFormat, args), e);
        }

        public static void Fatal(string className, string messageFormat, params object[] args)
        {
            Fatal(className, messageFormat, null, args);
        }

        public static void Fatal(string className, string message)
        {
            // This follows the same overload-selection pattern as Log: the cast avoids formatting,
            // and the params overloads format. Each level method below repeats it with its own
            // LogLevel.
            Fatal(className, message, (Exception)null);
        }

        public static void Fatal(string className, string message, Exception e)
        {
            OnLog(LogLevel.Fatal, className, message, e);
        }

        public static void Fatal(string className, string messageFormat, Exception e, params object[] args)
        {
            OnLog(LogLevel.Fatal, className, String.Format(messageFormat, args), e);
        }

        public static void Error(string className, string messageFormat, params object[] args)
        {
            Error(className, messageFormat, null, args);
        }

        public static void Error(string className, string message)
        {
            Error(className, message, (Exception)null);
        }

        public static void Error(string className, string message, Exception e)
        {
            OnLog(LogLevel.Error, className, message, e);
        }
        public static void Error(string className, string messageFormat, Exception e, params object[] args)
        {
            OnLog(LogLevel.Error, className, String.Format(messageFormat, args), e);
        }


        /// <summary>
        /// A call with only a message and no args binds to the two-string overload, not this one,
        /// because C# prefers the non-expanded form. The text is then not formatted.
        /// </summary>
        public static void Warning(string className, string messageFormat, params object[] args)
        {
            Warning(className, messageFormat, null, args);
        }

        public static void Warning(string className, string message)
        {
            Warning(className, message, (Exception)null);
        }

        public static void Warning(string className, string message, Exception e)
        {
            OnLog(LogLevel.Warn, className, message, e);
        }
        public static void Warning(string className, string messageFormat, Exception e, params object[] args)
        {
            OnLog(LogLevel.Warn, className, String.Format(messageFormat, args), e);
        }
        

        public static void Info(string className, string messageFormat, params object[] args)
        {
            Info(className, messageFormat, null, args);
        }

        public static void Info(string className, string message)
        {
            Info(className, message, (Exception)null);
        }

        public static void Info(string className, string message, Exception e)
        {
            OnLog(LogLevel.Info, className, message, e);
        }
        public static void Info(string className, string messageFormat, Exception e, params object[] args)
        {
            OnLog(LogLevel.Info, className, String.Format(messageFormat, args), e);
        }

        public static void Debug(string className, string messageFormat, params object[] args)
        {
            Debug(className, messageFormat, null, args);
        }

        public static void Debug(string className, string message)
        {
            Debug(className, message, (Exception)null);
        }

        public static void Debug(string className, string message, Exception e)
        {
            OnLog(LogLevel.Debug, className, message, e);
        }

        public static void Debug(string className, string messageFormat, Exception e, params object[] args)
        {
            OnLog(LogLevel.Debug, className, String.Format(messageFormat, args), e);
        }

        public static void Trace(string className, string messageFormat, params object[] args)
        {
            Trace(className, messageFormat, null, args);
        }

        public static void Trace(string className, string message)
        {
            Trace(className, message, (Exception)null);
        }

        public static void Trace(string className, string message, Exception e)
        {
            OnLog(LogLevel.Trace, className, message, e);
        }
        public static void Trace(string className, string messageFormat, Exception e, params object[] args)
        {
            // No level filtering happens here; OnLog forwards every record, and subscribers decide
            // what to keep.
            OnLog(LogLevel.Trace, className, String.Format(messageFormat, args), e);
        }
    }
}
