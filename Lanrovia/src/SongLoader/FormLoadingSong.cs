/*
 * Dialog that, as it loads, analyses songFileName with a new SongLoaderOriginal on a thread-pool
 * thread, shows the loader's progress, and closes itself when Load returns, leaving the result in
 * songInfo. Progress reports arrive on the worker thread and are passed to the UI thread with
 * BeginInvoke before any control is touched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Lanrovia.Common.Song;

namespace Lanrovia.SongLoader
{
    /// <summary>
    /// テスト用
    /// </summary>
    public class FormLoadingSong : Form
    {
        private IContainer components = null;
        private Label label1;
        private ProgressBar pbProgress;
        public SongInformation songInfo;
        public SongLoaderOriginal songLoaderOriginal;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            pbProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(14, 24);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(322, 23);
            this.pbProgress.TabIndex = 1;
            // 
            // FormLoadingSong
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 65);
            this.ControlBox = false;
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLoadingSong";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormLoadingSong";
            this.Load += new System.EventHandler(this.FormLoadingSong_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public string songFileName = "";
        public string message = "";
        public FormLoadingSong(string sName)
            : base()
        {
            songFileName = sName;
            InitializeComponent();
        }

        public FormLoadingSong(string sName, string mess)
            : base()
        {
            songFileName = sName;
            message = mess;
            InitializeComponent();
        }

        private void FormLoadingSong_Load(object sender, EventArgs e)
        {
            this.Text = "音楽解析中 : " + System.IO.Path.GetFileName(songFileName) + " " + message;
            label1.Text = "読み込み開始";
            // The previous loader is released and a collection is forced before the new loader is
            // made.
            songLoaderOriginal = null; GC.Collect();
            songLoaderOriginal = new SongLoaderOriginal();
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                // The handler is attached before Load starts, so every report of this load reaches
                // the form.
                songLoaderOriginal.Loading += new SongLoadingCallback(loadCallBack);
                songInfo = songLoaderOriginal.Load(songFileName);

                // songInfo is null when Load fails; the dialog closes either way.
                this.BeginInvoke(new EventHandler(close), new object[] { null, EventArgs.Empty });
            });
        }

        private void loadCallBack(SongLoadingEventArgs e)
        {
            this.BeginInvoke(new EventHandler(refresh), new object[] { e, EventArgs.Empty });
        }

        public void refresh(object sender, EventArgs e)
        {
            SongLoadingEventArgs args = sender as SongLoadingEventArgs;
            if (args != null)
            {
                this.label1.Text = args.message + "  " + (args.Progress * 100).ToString("0.00") + "%";
                // Progress runs from 0 to 1, so 0.456 shows as 45.60% and, with the ProgressBar
                // default Maximum of 100, as a bar value of 45.
                this.pbProgress.Value = (int)(args.Progress * this.pbProgress.Maximum);
            }
        }

        public void close(object sender, EventArgs e)
        {
            Close();
        }
    }
}
