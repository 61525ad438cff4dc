/*
 * Writes log lines to the console with a timestamp, after first setting the text colour for the
 * log level.
 */
using System;

namespace Super_Sequencer_Designer
{
    public class ConsoleLogAppender : ILogAppender
    {
        public void LogLine(LogLevel logLevel, string message)
        {
            SetConsole(logLevel);

            // The hh pattern is a 12-hour clock with no AM/PM marker.
            Console.WriteLine(DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss") + " " + message);
        }

        static void SetConsole(LogLevel logLevel)
        {
            // The colour is never reset, so a level not listed here prints in whatever colour was
            // set last.
            if (logLevel == LogLevel.Fault)
                Console.ForegroundColor = ConsoleColor.Gray;
            else if (logLevel == LogLevel.Error)
                Console.ForegroundColor = ConsoleColor.Red;
            else if (logLevel == LogLevel.Trace)
                Console.ForegroundColor = ConsoleColor.White;
            else if (logLevel == LogLevel.Warn)
                Console.ForegroundColor = ConsoleColor.Magenta;
        }
    }
}
