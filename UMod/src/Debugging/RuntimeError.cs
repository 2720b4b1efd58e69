/*
 * Records a framework error with a severity and passes it to RuntimeErrorFeed. The static Warning,
 * Error and Exception helpers build an instance and hand it to PushError, which stores it and then
 * calls LogConsole. The constructor fills the stack trace at creation, so HasStackTrace is true
 * for every instance.
 */
using System;
using System.Collections.Generic;

using UMod.Shared;

namespace UMod.Debugging
{
    [Serializable]
    public sealed class RuntimeError : Error
    {
        /// <summary>
        /// Constructs a runtime error with the specified severity
        /// </summary>
        internal RuntimeError(object sender, string message, ErrorSeverity severity) : base(sender, message)
        {
            Severity = severity;
            GenerateStackTrace();
        }

        /// <summary>
        /// True only for errors built by the Exception helper, since that is the one path that sets
        /// both the Exception severity and the stored exception.
        /// </summary>
        public bool IsException
        {
            get
            {
                return Severity == ErrorSeverity.Exception && thrownException != null;
            }
        }

        public ErrorSeverity Severity
        {
            get;
        }

        public bool HasStackTrace
        {
            get
            {
                return stackTrace != null;
            }
        }

        public static void Warning(object sender, string message)
        {
            RuntimeErrorFeed.PushError(new RuntimeError(sender, message, ErrorSeverity.Warning));
        }

        public static void Error(object sender, string message)
        {
            RuntimeErrorFeed.PushError(new RuntimeError(sender, message, ErrorSeverity.Error));
        }

        public static void Exception(object sender, Exception exception)
        {
            // The exception is stored through an object initializer, which runs after the
            // constructor, so it is in place before PushError sees the error.
            RuntimeErrorFeed.PushError(new RuntimeError(sender, exception.Message, ErrorSeverity.Exception)
            {
                thrownException = exception
            });
        }

        internal void LogConsole()
        {
            // Only Warning and Error severities reach the console here; any other severity writes
            // nothing.
            switch (Severity)
            {
                case ErrorSeverity.Warning:
                    Log.Warning(sender, message);
                    break;
                case ErrorSeverity.Error:
                    Log.Error(sender, message);
                    break;
            }
        }

        internal void GenerateStackTrace()
        {
            stackTrace = new string[] { "Stack trace is unavailable in non-debug builds" };
        }

        private Exception thrownException;
        private const int maxStackTraceDepth = 10;
        private string[] stackTrace;
    }
}
