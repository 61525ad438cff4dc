/*
 * Routes application messages through a static event, shows a dialog for messages flagged as
 * instant, and keeps every raised message in a shared list. Raise fires Received synchronously and
 * returns the Result that handlers wrote into the event args. AppMessage_Received runs before any
 * outside handler: it shows the dialog and records the message. ShowMessages later sums up the
 * recorded list in one box, and Clean empties that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// 메시지 처리 담당 클래스
    /// </summary>
    public class AppMessage
    {
        /// <summary>
        /// The empty lambda keeps Received non-null, so Raise can invoke it without a check.
        /// AppMessage_Received is subscribed before any outside handler, so it runs first and later
        /// handlers already see the Result of any dialog.
        /// </summary>
        static AppMessage()
        {
            Received += (a, b) => { };
            s_messages = new List<AppTextMessage>();

            Received += AppMessage_Received;
        }


        public static event EventHandler<AppMessageEventArgs> Received;

        public static AppMessageResult Raise(AppMessageEventArgs args)
        {
            // Handlers run on the caller's thread. The Result read afterwards is whatever the
            // handlers last set, or None if no dialog answer was mapped.
            Received(null, args);

            return args.Result;
        }

        public static AppMessageResult Raise(AppMessageType type, string text)
        {
            var args = new AppMessageEventArgs(type, text);
            Received(null, args);

            return args.Result;
        }

        public static void Clean()
        {
            s_messages.Clear();
        }

        /// <summary>
        /// Groups the recorded messages as errors, then warnings, then infos. Headers appear only
        /// when more than one kind is present, an empty line separates groups, and the icon comes
        /// from the first non-empty group. Example: two errors and one info give "Error:", both
        /// texts, a blank line, "Info:" and the info text, with the error icon. Infos alone give
        /// only their texts, with the information icon.
        /// </summary>
        public static void ShowMessages()
        {
            var list = new List<string>();

            var errors = s_messages.Where(m => m.Type == AppMessageType.Error);
            var warns = s_messages.Where(m => m.Type == AppMessageType.Warn);
            var infos = s_messages.Where(m => m.Type == AppMessageType.Info);
            var countTypes = (errors.Any() ? 1 : 0) + (warns.Any() ? 1 : 0) + (infos.Any() ? 1 : 0);
            var boxIcon = MessageBoxIcon.None;

            if (errors.Any())
            {
                boxIcon = MessageBoxIcon.Error;

                if (countTypes > 1)
                    list.Add("Error:");

                foreach (var message in errors)
                    list.Add(message.Text);
            }

            if (warns.Any())
            {
                if (list.Count > 0)
                    list.Add(string.Empty);
                else
                    boxIcon = MessageBoxIcon.Warning;

                if (countTypes > 1)
                    list.Add("Warning:");

                foreach (var message in warns)
                    list.Add(message.Text);
            }

            if (infos.Any())
            {
                if (list.Count > 0)
                    list.Add(string.Empty);
                else
                    boxIcon = MessageBoxIcon.Information;

                if (countTypes > 1)
                    list.Add("Info:");

                foreach (var message in infos)
                    list.Add(message.Text);
            }

            // Nothing is shown when no message was recorded.
            if (list.Count > 0)
                ClassStatic.MessageBox(string.Join("\r\n", list.ToArray()), MessageBoxButtons.OK, boxIcon);
        }

        static void AppMessage_Received(object sender, AppMessageEventArgs e)
        {
            // The icon and buttons follow the first matching flag in this order: Error, Warn,
            // Info, then the yes/no, yes/no/cancel and retry/cancel variants. If none matches, the
            // box has OK and no icon.
            if (ClassStatic.HasFlag(e.Type, AppMessageType.Instant))
            {
                var boxButtons = MessageBoxButtons.OK;
                var boxIcon = MessageBoxIcon.None;

                if (ClassStatic.HasFlag(e.Type, AppMessageType.Error))
                    boxIcon = MessageBoxIcon.Error;
                else if (ClassStatic.HasFlag(e.Type, AppMessageType.Warn))
                    boxIcon = MessageBoxIcon.Warning;
                else if (ClassStatic.HasFlag(e.Type, AppMessageType.Info))
                    boxIcon = MessageBoxIcon.Information;
                else if (ClassStatic.HasFlag(e.Type, AppMessageType.InstantYesNo))
                {
                    boxIcon = MessageBoxIcon.Question;
                    boxButtons = MessageBoxButtons.YesNo;
                }
                else if (ClassStatic.HasFlag(e.Type, AppMessageType.InstantYesNoCancel))
                {
                    boxIcon = MessageBoxIcon.Question;
                    boxButtons = MessageBoxButtons.YesNoCancel;
                }
                else if (ClassStatic.HasFlag(e.Type, AppMessageType.InstantRetryCancel))
                {
                    boxIcon = MessageBoxIcon.Information;
                    boxButtons = MessageBoxButtons.RetryCancel;
                }

                var result = ClassStatic.MessageBox(e.Message, boxButtons, boxIcon);

                // An OK answer is not mapped, so Result stays None.
                if (result == DialogResult.Yes)
                    e.Result = AppMessageResult.Yes;

                if (result == DialogResult.No)
                    e.Result = AppMessageResult.No;

                if (result == DialogResult.Cancel)
                    e.Result = AppMessageResult.Cancel;

                if (result == DialogResult.Retry)
                    e.Result = AppMessageResult.Retry;
            }

            // Every raised message is recorded here, whether or not a dialog was shown.
            s_messages.Add(new AppTextMessage(e.Type, e.Message));
        }

        static List<AppTextMessage> s_messages;

        /// <summary>
        /// Returns a copy of the list, so callers cannot add or remove recorded messages through
        /// it.
        /// </summary>
        public static AppTextMessage[] Messages
        {
            get
            {
                return s_messages.ToArray();
            }
        }
    }

    public class AppMessageEventArgs : EventArgs
    {
        public AppMessageEventArgs(AppMessageType type, string message)
        {
            this.Type = type;
            this.Message = message;

            // Result starts as None until a handler stores a dialog answer.
            this.Result = AppMessageResult.None;
        }

        public string Message { get; private set; }
        public AppMessageType Type { get; private set; }
        public AppMessageResult Result { get; set; }
    }



    public class AppTextMessage
    {
        public AppTextMessage(AppMessageType type, string text)
        {
            this.Type = type;
            this.Text = text;
        }

        public AppMessageType Type { get; set; }
        public string Text { get; set; }
    }
}
