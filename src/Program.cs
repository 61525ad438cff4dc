/*
 * Starts the designer as a single instance per product name: a second launch only shows a warning
 * box and exits. The first instance writes a banner to the log and makes sure a WPF application
 * object exists. It then sends WPF dispatcher, WinForms thread and top-level exceptions to
 * ClassStatic.ShowException, and runs FormMain. While the form runs, Idle events drain
 * ClassStatic.IdleActionQueue one action at a time, and closing a project empties that queue.
 */
using System;
using System.Data.Common;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace Super_Sequencer_Designer
{
    static class Program
    {
        /// <summary>
        /// Kept in a static field so the owned mutex stays referenced for the whole run of Main
        /// instead of becoming collectable.
        /// </summary>
        static Mutex mutex;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool createNew;
            // createNew is true only when this call created the named mutex, meaning no other
            // running process already holds that name.
            mutex = new Mutex(true, Application.ProductName, out createNew);
            if (createNew)
            {
                Log.Trace("--------------------------------------------------------------------------------");
                Log.Trace(" " + Application.ProductName + " v" + Application.ProductVersion);
                Log.Trace(" Example Electronics Corp");
                Log.Trace("--------------------------------------------------------------------------------");

                // work around WPF binding not reporting 'DataContext not found' errors
                PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical;

                // create WPF application object if it does not exist
                if (System.Windows.Application.Current == null)
                {
                    // Constructing it registers the object as Current, so the handler attached
                    // below has an instance to hook.
                    new System.Windows.Application();
                }

                // catch WPF exceptions and show them in a box
                System.Windows.Application.Current.DispatcherUnhandledException += (s, e) =>
                {
                    ClassStatic.ShowException(e.Exception);
                    // Marking the exception handled keeps the dispatcher from rethrowing it and
                    // ending the process.
                    e.Handled = true;
                };

                // catch winforms exceptions and show them in a box
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

                // setup idle handler
                Application.Idle += (s, e) =>
                {
                    // Each Idle event runs at most one queued action, and the rest wait for later
                    // Idle events.
                    if (ClassStatic.IdleActionQueue.Count > 0)
                    {
                        // dequeue and perform idle action
                        var idleAction = ClassStatic.IdleActionQueue.Dequeue();
                        // Exceptions from an action are shown rather than rethrown, so the Idle
                        // handler keeps working for later actions.
                        try
                        {
                            idleAction();
                        }
                        catch (Exception ex)
                        {
                            // trap and display any exceptions raised
                            ClassStatic.ShowException(ex);
                        }
                    }
                };

                // catch winforms unhanded thread exceptions
                Application.ThreadException += (s, e) =>
                {
                    ClassStatic.ShowException(e.Exception);
                };

                // setup project closing event
                ClassStatic.DbWrapper.projectClosing += () =>
                {
                    // Pending actions are dropped so none run against a project that is closing.
                    ClassStatic.IdleActionQueue.Clear();
                };

                // launch application
                try
                {
                    // Blocks until the main form closes.
                    Application.Run(new FormMain());
                }
                catch (Exception ex)
                {
                    ClassStatic.ShowException(ex);
                }
            }
            else
            {
                MessageBox.Show(Properties.Resources.ErrMsgApplicationAlreadyRunning, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
