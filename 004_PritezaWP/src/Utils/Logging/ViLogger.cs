namespace Priteza.WP.Utils.Logging
{
    /// <summary>
    /// The application log. Messages go to the output set by InitializeLogger; before that they
    /// are dropped.
    /// </summary>
    public static class ViLogger
    {
        private static IViLoggerOutput _output;

        public static void InitializeLogger(IViLoggerOutput output)
        {
            _output = output;
        }

        public static void Trace(string message)
        {
            Emit(LogLevel.Trace, message);
        }

        public static void Debug(string message)
        {
            Emit(LogLevel.Debug, message);
        }

        public static void Warn(string message)
        {
            Emit(LogLevel.Warn, message);
        }

        public static void Error(string message)
        {
            Emit(LogLevel.Error, message);
        }

        private static void Emit(LogLevel level, string message)
        {
            var output = _output;
            if (output != null)
            {
                output.EmitLogString(level, message);
            }
        }
    }
}
