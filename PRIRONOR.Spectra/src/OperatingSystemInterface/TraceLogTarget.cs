/*
 * Sends log lines to System.Diagnostics.Trace, each prefixed with the target's name and a level
 * and formatted with the invariant culture; an exception is appended on the line after the
 * message.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    internal class TraceLogTarget : ILogTarget
    {
        readonly string _name;

        public TraceLogTarget(string name)
        {
            _name = name;
        }

        public void Info(string message)
        {
            WriteToTrace("INFO", message, null);
        }

        public void Error(string message)
        {
            WriteToTrace("ERROR", message, null);
        }

        public void Error(string message, Exception exception)
        {
            WriteToTrace("ERROR", message, exception);
        }
        
        void WriteToTrace(string level, string message, Exception exception)
        {
            // A null level or message drops the entry silently, and a null exception selects the
            // shorter format without the trailing line.
            if ((level != null) && (message != null))
            {
                if (exception != null)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0} {1} - {2}\r\n{3}", _name, level, message, exception));
                }
                else
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0} {1} - {2}", _name, level, message));
                }
            }
        }
    }
}
