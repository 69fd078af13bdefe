/*
 * Holds the application's persisted settings: public fields plus an embedded OMP player setting.
 * The constructor fills them with defaults, and a text settings file then overwrites them line by
 * line. LoadSetting offers each line to this object and to the player setting, then decodes the
 * shop password and pushes the DRM key and user name into OmpDrm. SaveSetting works the other way:
 * it pulls those values from OmpDrm and keeps the password encoded only while it is written.
 * OMPTab.PlayerSetting is reassigned after construction and after each load, so the tab sees the
 * current values.
 */
using System;
using System.Windows.Forms;
using Lanrovia.Common;
using CTUtilCLR;
using System.Drawing;
using System.IO;
using Lanrovia.Common.Movie;

namespace MotionStudio
{
    public class LanroviaApplicationSetting
    {
        public OMP.OMPPlayerSetting PlayerSetting;

        public bool IsFirstBoot = true;

        public Point WindowLocation = new Point(100, 100);
        public Size WindowSize = new Size(800, 600);
        public bool IsFullLoopMode;
        public FormWindowState WindowState;

        /// <summary>
        /// ガイド表示のウインドロケーション(マシンが変わってもそのまま)
        /// </summary>
        public Point GuideWindowLocation = new Point(700, 150);

        public string AnalyzedMusicSaveFolder = "";
        public string ModelCacheFolder = "";
        public bool IsFixedResolution;

        public bool IsShownTrialEndMessage;
        public bool IsShowStartGuide = true;
        public int DefaultPaymentType;
        public Size FixedResolutionSize = new Size(640, 480);

        public string CurrentPlayListName = "";
        public string CurrentPlayingObject = "";


        public string ShopAccountMailAddress = "";
        /// <summary>
        /// After LoadSetting this holds the decoded password; only during SaveSetting does it hold
        /// the form encoded with OmpDrm.PCID.
        /// </summary>
        public string ShopAccountPassword = "";

        /// <summary>
        /// Stays at this value until a file is loaded; SaveSetting overwrites it with
        /// Application.ProductVersion, so the saved file records the running build.
        /// </summary>
        public string LastBootVersion = "0.9.0.0";
        /// <summary>
        /// SaveSetting copies this from OmpDrm.DrmKey, and LoadSetting copies it back into
        /// OmpDrm.DrmKey, so between those calls the OmpDrm value is the one that gets saved.
        /// </summary>
        public string DRMKey = "";
        public string UserName = "";
        public DebugModeSetting debugMode = new DebugModeSetting();
        public string ClientID = "";
        public string CurrentShopTabSkinName = @"torsavia_default.cos";
        public string CurrentOmpTabSkinName = @"omp_black.cos";
        public string CurrentTabOwnerSkinName = @"tab_black.cos";

        public bool IsFeedBackSysytemInfo = false;
        public bool IsFeedBackError = false;
        public bool IsFeedBackHistory = false;
        public bool IsFeedBackMusic = false;

        public bool IsCheckedFeedBack = false;

        public string InitialMovieFolder = "";
        public int MovieSplitCount = 2;

        public MoviePublishMode MoviePublishMode;

        /// <summary>
        /// 現在の設定言語
        /// </summary>
        public string CurrentLanguage = "Japanese";

        public bool IsShowMotionRemoveExp = true;

        public LanroviaApplicationSetting() {
            // The Torsavia data folder sits under the user's Personal (Documents) folder.
            string torsaviaDataDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Torsavia");
            PlayerSetting.TorsaviaDataFolder = torsaviaDataDir;
            // Every data path is built on these two, so a first run needs them.
            PlayerSetting.CharaminDataFolder = Path.Combine(LanroviaApplicationUtil.ApplicationDataDirectory, "data");
            PlayerSetting.ModelFolder = Path.Combine(LanroviaApplicationUtil.ApplicationDataDirectory, "models");

            InitialMovieFolder = Environment.GetFolderPath(
                Environment.SpecialFolder.Personal);
            PlayerSetting.IsStopDipslayOff = true;
            PlayerSetting.IsShowDeviceInfo = false;

            PlayerSetting.PlayingMode = OMP.OmpPlayingMode.InteractiveMotion;

            PlayerSetting.IsMute = false;
            PlayerSetting.Volume = 60;

            PlayerSetting.ObjectListPanelState = OMP.OmpWindowsState.Small;
            PlayerSetting.ObjectListPanelSize = new SizeF(125, 400);
            PlayerSetting.ObjectListPanelRate = 0.4f;

            PlayerSetting.PlayListPanelState = OMP.OmpWindowsState.Hide;
            PlayerSetting.PlayListPanelSize = new SizeF( 125, 125 );

            PlayerSetting.IsEnableRandomCharacter = false;
            PlayerSetting.IsEnableRandomStage = false;
            PlayerSetting.IsShowFPS = false;
            PlayerSetting.IsAutoPlayerPanelHide = false;

            PlayerSetting.CurrentModelFileName = LanroviaApplicationUtil.DefaultLoadModel;
            PlayerSetting.CurrentStageName = "";

            PlayerSetting.MMDModelReadAgree = 0.0f;
            PlayerSetting.IsShownGraphicWarning = false;
            PlayerSetting.IsSoundShutter = true;

            PlayerSetting.AntialiasTypeNum = 2;
            PlayerSetting.BorderSize = 1.0f;

            PlayerSetting.IsEnablePhysics = true;
            PlayerSetting.PhysicsGravity = 25.0f;
            PlayerSetting.PhysicsTimeScale = 1.5f;
            PlayerSetting.IsEnableShadowMap = true;

            PlayerSetting.Filter_LightBloom_Threshold = 0.85f;
            PlayerSetting.Filter_LightBloom_Scale = 3.5f;
            PlayerSetting.Filter_LightBloom_ScaleChar = 1.0f;
            PlayerSetting.Filter_LightBloom_ScaleStage = 1.0f;

            PlayerSetting.ColorFilterYIQ_YIQScale = new CtVector3D( 1, 1, 1 );
            PlayerSetting.ColorFilterYIQ_RGBScale = new CtVector3D( 1, 1, 1 );
            PlayerSetting.IsEnableScreenTone = false;
            PlayerSetting.ScreenToneDotSize = 6;
            PlayerSetting.ScreenToneColor = new CtVector3D( 0.2f, 0.2f, 0.2f );

            PlayerSetting.IsEnableStereoMode = false;
            PlayerSetting.IsEnableDof = false;


            PlayerSetting.IsEnablePhysics = true;
            PlayerSetting.PhysicsGravity = 9.8f;
            PlayerSetting.PhysicsTimeScale = 1;

            PlayerSetting.IsEnableCorrectDenting = false;

            PlayerSetting.IsEnableAutoCameraWork = true;
            PlayerSetting.IsEnableAutoCameraTrace = true;
            PlayerSetting.IsEnableAutoCameraEyeSight = true;
            // A non-empty Resource.BetaSign turns on automatic emotion effects, eye closing and
            // lip movement; otherwise all three start off.
            if ( !String.IsNullOrEmpty( Resource.BetaSign ) )
            {
                PlayerSetting.IsEnableAutoEmotionEffect = true;
                PlayerSetting.IsEnableAutoEyeClose = true;
                PlayerSetting.IsEnableAutoLipCount = true;
            }
            else
            {
                PlayerSetting.IsEnableAutoEmotionEffect = false;
                PlayerSetting.IsEnableAutoEyeClose = false;
                PlayerSetting.IsEnableAutoLipCount = false;
            }
            PlayerSetting.IsShowMiniCharacter = true;
            PlayerSetting.MiniCharaWindowSize = new Size(240, 320);
            PlayerSetting.IsTopMostMiniCharacter = true;
            PlayerSetting.MiniCharaCameraPosition = new CtVector3D( 0, 0, 0 );
            PlayerSetting.MiniCharaCameraTarget = new CtVector3D( 0, 0, 0 );
            PlayerSetting.IsMiniCharaCursorTrack = false;
            // ウインドウは右下原点を想定しているがここではWindows的な左上を原点とした座標系を使う
            int bottom = Screen.PrimaryScreen.Bounds.Bottom;
            int right = Screen.PrimaryScreen.Bounds.Right;
            // Example: a 1920×1080 primary screen at the origin gives Right 1920 and Bottom 1080,
            // so the 240×320 window starts at (1680, 760), with its bottom-right corner on the
            // screen's corner.
            PlayerSetting.MiniCharaWindowPosition =
                new Point(
                    right - PlayerSetting.MiniCharaWindowSize.Width,
                    bottom - PlayerSetting.MiniCharaWindowSize.Height);
            PlayerSetting.WriteMovieWidth = 960;
            PlayerSetting.WriteMovieHeight = 540;
            PlayerSetting.WriteMovieBgMode = 0;
            PlayerSetting.WriteMovieBgColor = System.Drawing.Color.Blue;
            PlayerSetting.IsShowRedanceWarning = true;
            PlayerSetting.IsWriteMovieAlphaMask = false;
            // Hands the defaults to the tab now; LoadSetting repeats this with the loaded values.
            OMP.OMPTab.PlayerSetting = PlayerSetting;
            debugMode.CharacterStageLoadTest = false;
        }

        /// <summary>
        /// Reads until Peek reports end of input (-1) and passes each line first to this object,
        /// then to the player setting. Both calls share one try, so a line that throws on the first
        /// call never reaches the second. A failing line only shows a dialog with the line and the
        /// error text, and loading goes on with the next line.
        /// </summary>
        public void LoadSetting( TextReader tr ) {
            // LoadSettingParams takes an object, so the player setting is passed as this single
            // object, and the casts below read the parsed values back from it; the field is
            // updated only after every line is read.
            object playerParam = this.PlayerSetting;

            while ( tr.Peek() > -1 ) {
                string s = tr.ReadLine();
                try
                {
                    Lanrovia.Common.Api.LoadSettingParams(this, s);
                    Lanrovia.Common.Api.LoadSettingParams(playerParam, s);
                }
                catch ( Exception ex )
                {
                    LanroviaErrorManager.ShowErrorDialog(s + "\r\n" + ex.Message);
                }
            }
           
            // The file holds the password encoded (SaveSetting); applying the encoding again gives it back.
            this.ShopAccountPassword = Api.Encrypt16String(this.ShopAccountPassword, OMP.OmpDrm.PCID);

            // Runs after the loop, so OmpDrm gets the values from the file, or this object's
            // earlier values if the file had no such lines.
            OMP.OmpDrm.DrmKey = DRMKey;
            OMP.OmpDrm.DrmUserName = UserName;
            this.PlayerSetting = (OMP.OMPPlayerSetting)playerParam;
            OMP.OMPTab.PlayerSetting = (OMP.OMPPlayerSetting)playerParam;
        }
        
        /// <summary>
        /// Uses the same line loop as LoadSetting, but sends every line only to debugMode, so a
        /// test-mode file can set only DebugModeSetting members; the result replaces debugMode
        /// after the last line.
        /// </summary>
        public void LoadTestMode( TextReader tr ) {
            object debugModeParam = this.debugMode;

            while ( tr.Peek() > -1 ) {
                string s = tr.ReadLine();
                try
                {
                    Lanrovia.Common.Api.LoadSettingParams(debugModeParam, s);
                }
                catch ( Exception ex )
                {
                    LanroviaErrorManager.ShowErrorDialog(s + "\r\n" + ex.Message);
                }
            }

            this.debugMode = (DebugModeSetting)debugModeParam;
        }

        /// <summary>
        /// Order matters here. The DRM values are copied from OmpDrm first, so the file records the
        /// current ones. The password is encoded before the fields are written, so the file holds
        /// the encoded form.
        /// </summary>
        public void SaveSetting( TextWriter tw ) {
            //ユーザーIDが変わればパスワードを再暗号化するためここに用意。
            this.ShopAccountPassword = Api.Encrypt16String( this.ShopAccountPassword, OMP.OmpDrm.PCID );

            this.LastBootVersion = Application.ProductVersion;
            this.DRMKey = OMP.OmpDrm.DrmKey;
            this.UserName = OMP.OmpDrm.DrmUserName;

            Lanrovia.Common.Api.SaveSettingParams(this, tw);
            Lanrovia.Common.Api.SaveSettingParams(this.PlayerSetting, tw);

            // Applying the encoding a second time restores the decoded password; without it the
            // field would stay encoded in memory, and the next save would write the decoded form.
            this.ShopAccountPassword = Api.Encrypt16String(this.ShopAccountPassword, OMP.OmpDrm.PCID );
        }
    }
}
