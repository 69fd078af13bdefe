using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Charamin.UI
{
    /// <summary>
    /// Work to run off the UI thread behind a FormAsyncTask.
    /// </summary>
    public class CsAsyncTask
    {
        public delegate void DoTask(FormAsyncTask form);

        public readonly DoTask Task;

        public CsAsyncTask(DoTask task)
        {
            Task = task;
        }
    }

    /// <summary>
    /// A modal progress window that runs its task on another thread and closes when it ends.
    /// </summary>
    public class FormAsyncTask : Form
    {
        private readonly CsAsyncTask task;
        private readonly Label lbMessage = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        /// <summary>
        /// What the task raised, if it failed.
        /// </summary>
        public Exception Error { get; private set; }

        public FormAsyncTask(CsAsyncTask task, string title)
        {
            this.task = task;
            Text = title;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 70);
            Controls.Add(lbMessage);
        }

        /// <summary>
        /// May be set from the task's thread.
        /// </summary>
        public string ProgressMessage
        {
            set
            {
                if (InvokeRequired) BeginInvoke(new Action(() => lbMessage.Text = value));
                else lbMessage.Text = value;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            new Thread(() =>
            {
                try
                {
                    task.Task(this);
                }
                catch (Exception ex)
                {
                    Error = ex;
                    Lanrovia.Common.LanroviaErrorManager.WriteError(Text, ex);
                }
                BeginInvoke(new Action(Close));
            }) { IsBackground = true }.Start();
        }
    }
}
