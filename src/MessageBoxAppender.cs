/*
 * Shows a modal message box for Error and Fault log lines, titled with the level name, and ignores
 * all other levels.
 */
using System;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class MessageBoxAppender : ILogAppender
    {
        public void LogLine(LogLevel logLevel, string message)
        {
            if (logLevel == LogLevel.Error || logLevel == LogLevel.Fault)
            {
                message = string.Format("{0} {1} {2}", DateTime.Now, logLevel, message);
                MessageBox.Show(message, logLevel.ToString());
            }
        }
    }
}
