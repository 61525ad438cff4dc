/*
 * Sends each log line to the debugger's output, prefixed with the current time and the level.
 */
using System;

namespace Super_Sequencer_Designer
{
    public class DebugLogAppender : ILogAppender
    {
        public void LogLine(LogLevel logLevel, string message)
        {
            message = string.Format("{0} {1} {2}", DateTime.Now, logLevel, message);
            System.Diagnostics.Debug.WriteLine(message);
        }
    }
}
