/*
 * Defines a sink for log strings and the severity level passed with each string.
 */
using System.Diagnostics;
using Priteza.WP.Utils.Logging;

namespace Priteza.WP.Utils.Logging
{
    public interface IViLoggerOutput
    {
        void EmitLogString(LogLevel level, string o);
    }

    
    public enum LogLevel
    {
        Trace,
        Info,
        Debug,
        Warn,
        Error,
        Fatal
    }    
}
