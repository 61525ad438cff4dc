/*
 * Writes timestamped log lines to a file. The constructor creates any missing directory and opens
 * the writer, LogLine appends and flushes one line per call, and Dispose closes the writer.
 */
using System;
using System.IO;

namespace Super_Sequencer_Designer
{
    public class FileLogAppender : ILogAppender, IDisposable {
        StreamWriter logFs;

        #region IDisposable Support
        private bool disposed = false; // To detect redundant calls

        public FileLogAppender(String path) {
            var fileDir = Path.GetDirectoryName(path);
            if (!String.IsNullOrEmpty(fileDir) && !Directory.Exists(fileDir)) {
                Directory.CreateDirectory(fileDir);
            }

            // A StreamWriter opened on a path overwrites any existing file, so each appender
            // starts a fresh log.
            logFs = new StreamWriter(path); 
        }

         ~FileLogAppender() {
           Dispose(false);
         }

        // This code added to correctly implement the disposable pattern.
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    logFs.Dispose();
                }

                disposed = true;
            }
        }
        #endregion

        #region ILogAppender Members

        public void LogLine(LogLevel logLevel, String message) {
            var now = DateTime.Now;
            // Milliseconds are padded to three digits, so 7 ms turns the seconds part into
            // ":05:007".
            var logTimestamp = now.ToString("yyyy/MM/dd HH:mm:ss:") + now.Millisecond.ToString("000");

            logFs.WriteLine(logTimestamp + " " + logLevel.ToString() + " : " + message);
            // Each line is flushed at once, so it reaches the file even if Dispose never runs.
            logFs.Flush();
        }
        #endregion
    }
}
