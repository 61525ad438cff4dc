/*
 * Measures elapsed time for a scope. The stopwatch starts in the constructor and stops on the
 * first Dispose, and Elapsed can be read before or after that.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Super_Sequencer_Designer
{
    #region IDisposable Support
    public class PerformanceTrace : IDisposable
    {
        private bool disposed = false; // To detect redundant calls

        private String name = String.Empty;
        private Stopwatch stopWatch = new Stopwatch();

        public PerformanceTrace(String name = null) {
            if (this.name == null) {
                StackFrame sf = new StackTrace(1, true).GetFrame(0);
                this.name = String.Format("{0}@{1}:{2}", Path.GetFileName(sf.GetFileName()), sf.GetFileLineNumber(), sf.GetMethod().Name);
            }
            this.name = name;
            stopWatch.Start();
        }

         ~PerformanceTrace() {
           Dispose(false);
         }

        // This code added to correctly implement the disposable pattern.
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                // Only an explicit Dispose stops the stopwatch. The finalizer path just sets the
                // flag.
                if (disposing) {
                    stopWatch.Stop();
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Read before Dispose, this value keeps growing. After Dispose it stays at the time when
        /// the stopwatch stopped.
        /// </summary>
        public TimeSpan Elapsed
        {
            get { return stopWatch.Elapsed; }
        }
    }
    #endregion

}
