/*
 * The player tab: a stop button and song label over a panel that holds the shared 3D view while
 * the tab is active. Play builds a dance for the song from every loaded motion pack on the chosen
 * model and starts audio and a timer. Each tick reads the audio position, turns it into a beat
 * with BeatAt, poses the model and repaints the view. The owner's paint handler calls WmRender to
 * draw. Stop records the play in the history and clears the playing song; it also runs when the
 * audio ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Lanrovia.Common.UI;
using Lanrovia.Maker;
using Lanrovia.SongLoader;

namespace OMP
{
    /// <summary>
    /// The player view: plays a song with the current model dancing to it in the shared 3D view.
    /// </summary>
    public partial class OMPTab : UserControl, ILanroviaTabContainer
    {
        /// <summary>
        /// The player view's settings, shared with the application's settings.
        /// </summary>
        public static OMPPlayerSetting PlayerSetting;

        /// <summary>
        /// Owned by the main window and shared with the editor tabs; TabActivate moves it into
        /// pnView.
        /// </summary>
        private readonly CtWmControl wmControl;
        private readonly OmpAudioPlayer audio = new OmpAudioPlayer();
        /// <summary>
        /// A 33 ms interval gives about 30 frame updates a second.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 33 };
        private readonly Label lbSong = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Button bStop = new Button { Text = "■", Dock = DockStyle.Left, Width = 40 };
        private readonly Panel pnControl = new Panel { Dock = DockStyle.Top, Height = 32 };
        private readonly Panel pnView = new Panel { Dock = DockStyle.Fill };
        private CtCameraController camera;

        public LanroviaPlayableObject PlayingObject { get; private set; }
        public IDanceMotion Dance { get; private set; }
        public OmpDanceModel DanceModel { get; private set; }

        public OMPTab(CtWmControl wmControl)
        {
            this.wmControl = wmControl;
            pnControl.Controls.Add(lbSong);
            pnControl.Controls.Add(bStop);
            Controls.Add(pnView);
            Controls.Add(pnControl);
            bStop.Click += (s, e) => Stop();
            timer.Tick += (s, e) => updateFrame();
            TabTitle = "Player";
            camera = new CtCameraController(new CtVector3D(0, 11, -40), new CtVector3D(0, 9, 0), new CtVector3D(0, 1, 0), CtMath.DegToRad(27), 1, 1, 500);
        }

        public bool IsPlaying
        {
            get { return audio.IsPlaying; }
        }

        /// <summary>
        /// Makes a dance for the song from the loaded motions on the current model, and plays it.
        /// </summary>
        public void Play(LanroviaPlayableObject mpo)
        {
            // Stopping first records the previous song's play before the new one starts.
            Stop();
            SongInformation si = mpo.SongInformation;
            // A restored song holds no measures until its analysis is read in full.
            if (si.Battutas.Count == 0)
            {
                SongLoaderFromFile.LoadResources(si);
            }
            string modelFile = string.IsNullOrEmpty(PlayerSetting.CurrentModelFileName) ? "" : PlayerSetting.CurrentModelFileName;
            DanceModel = new OmpDanceModel(modelFile, wmControl.GraphicsInterface);
            // Motions from every loaded pack are offered to the dance maker.
            List<IDanceMotion> motions = LanroviaDataManager.GetManager().MotionPacks.SelectMany(p => p.Motions).Cast<IDanceMotion>().ToList();
            DanceMaker maker = new DanceMaker(motions);
            // The motions are analyzed against this model before the dance is made from them.
            maker.AnalyzeMotions(DanceModel);
            Dance = maker.MakeDance(si, DanceModel);

            IAudioDecoder decoder = SongLoaderOriginal.GetAudioDecoder(si.MusicFileName);
            // Plays the decoder's playable file when a decoder exists, otherwise the song's file
            // as it is.
            audio.Open(decoder != null ? decoder.GetPlayableAudioFileName(si.MusicFileName) : si.MusicFileName, si.Duration);
            PlayingObject = mpo;
            audio.Play();
            timer.Start();
            // Called once at once, so the first pose and label appear without waiting a timer
            // tick.
            updateFrame();
        }

        /// <summary>
        /// Ends the play, recording it in the play history.
        /// </summary>
        public void Stop()
        {
            // Does nothing when nothing is playing, so repeated calls record the history once.
            if (PlayingObject == null) return;
            timer.Stop();
            // The position in seconds becomes whole milliseconds: 12.3456 s is stored as 12345.
            LanroviaDataManager.GetManager().AddPlayHistory(new PlayHistory(PlayingObject.SongInformation.SongName, PlayHistoryCategory.Music, (int)(audio.Position * 1000)));
            audio.Stop();
            PlayingObject = null;
            lbSong.Text = "";
        }

        /// <summary>
        /// The dance's beat at a time of the song: four beats a measure, moving evenly between the
        /// measure's beats; before the first measure it is 0.
        /// </summary>
        public static double BeatAt(SongInformation si, double time)
        {
            for (int m = 0; m < si.Battutas.Count; m++)
            {
                Battuta b = si.Battutas[m];
                // Measures that end at or before the time are skipped, except the last, which
                // handles any time past the song's end.
                if (time >= b.EndTime && m < si.Battutas.Count - 1) continue;
                // Falls in the gap before measure m, so the beat holds at the measure's start
                // value, 4m.
                if (time < b.StartTime) return 4.0 * m;
                List<float> beats = b.Beats.Select(x => x.Time).ToList();
                // The measure's end is added as a closing boundary, so n beats give n intervals
                // spread over four dance beats. For measure 2 with beats at 10, 10.5, 11 and 11.5
                // and end 12, the time 10.75 lies in interval k = 1 at halfway, giving 8 + 1.5 × 4
                // / 4 = 9.5.
                beats.Add((float)(b.StartTime + b.Span));
                for (int k = 0; k + 1 < beats.Count; k++)
                {
                    if (time < beats[k + 1])
                        return 4.0 * m + (k + (time - beats[k]) / (beats[k + 1] - beats[k])) * 4.0 / (beats.Count - 1);
                }
                // Reached when the time is past the measure's last boundary; the beat holds at the
                // next measure's start.
                return 4.0 * (m + 1);
            }
            // A song without measures keeps every pose at beat 0.
            return 0;
        }

        private void updateFrame()
        {
            if (PlayingObject == null) return;
            double t = audio.Position;
            // The pose follows the audio clock, not the timer count, so slow ticks skip beats
            // rather than lag.
            DanceModel.SetPose(Dance.GetPose(BeatAt(PlayingObject.SongInformation, t)));
            lbSong.Text = string.Format("{0}  {1:0.0} / {2:0.0} s", PlayingObject.SongInformation.SongName, t, PlayingObject.SongInformation.Duration);
            wmControl.Invalidate();
            // Stop runs when the audio ends, which records the history and clears the label.
            if (!audio.IsPlaying) Stop();
        }

        /// <summary>
        /// Draws the dancing model; the owner calls it when its 3D view paints.
        /// </summary>
        public void WmRender(CtGraphicsInterface gi, OMPRenderer renderer)
        {
            if (DanceModel == null) return;
            renderer.ClientSize = wmControl.ClientSize;
            // A zero-height view would divide by zero, so the aspect falls back to 1.
            camera.Aspect = wmControl.Height == 0 ? 1 : (float)wmControl.Width / wmControl.Height;
            // The scene is drawn between BeginDraw and EndDraw and then presented; Present comes
            // last so the finished frame is shown.
            gi.BeginDraw();
            renderer.Render3DScene(gi, DanceModel, null, camera);
            gi.EndDraw();
            gi.Present();
        }

        #region ILanroviaTabContainer

        public string TabTitle { get; set; }
        public RectangleF TabRegion { get; set; }
        public TabState CurrentTabState { get; set; }
        public bool IsTabHovered { get; set; }

        public Control TabUserControl
        {
            get { return this; }
        }

        public void OnTabContainerResized(SizeF clientSize)
        {
            Size = Size.Round(clientSize);
        }

        public void TabActivate(SizeF clientSize)
        {
            // The shared 3D view shows this tab's dance.
            wmControl.Parent = pnView;
            // Fill docking is set after reparenting so the view fills pnView; the editor tab
            // container resets it to None.
            wmControl.Dock = DockStyle.Fill;
            wmControl.Visible = true;
            OnTabContainerResized(clientSize);
        }

        /// <summary>
        /// Nothing is stopped, so the timer and audio keep running while another tab is shown.
        /// </summary>
        public void TabDisactivate(SizeF clientSize)
        {
        }

        #endregion
    }
}
