/*
 * Holds the player view's options as a mutable struct of public fields: data folders and the
 * current model and stage, playback and display switches, and panel layout. It also covers
 * rendering, physics and filter values, automatic camera and expression switches, the
 * mini-character window, and movie output size and background. The type carries no logic; the
 * values are kept in OMPTab.PlayerSetting. Being a value type, a copy taken from that static field
 * is independent, so changes must be written back to the field itself to take effect.
 */
using System.Drawing;
using CTUtilCLR;

namespace OMP
{
    /// <summary>
    /// The only playing mode defined.
    /// </summary>
    public enum OmpPlayingMode
    {
        InteractiveMotion,
    }

    public enum OmpWindowsState
    {
        /// <summary>
        /// Hide and Small are the only panel states defined.
        /// </summary>
        Hide,
        Small,
    }

    /// <summary>
    /// The player view's settings, saved with the application's settings.
    /// </summary>
    public struct OMPPlayerSetting
    {
        public string CharaminDataFolder;
        public string ModelFolder;
        public string TorsaviaDataFolder;
        /// <summary>
        /// OMPTab.Play treats a null or empty name as an empty model file name.
        /// </summary>
        public string CurrentModelFileName;
        public string CurrentStageName;

        public OmpPlayingMode PlayingMode;
        public bool IsMute;
        /// <summary>
        /// Stored as an int; no range is enforced here.
        /// </summary>
        public int Volume;
        public bool IsStopDipslayOff;
        public bool IsShowDeviceInfo;
        public bool IsShowFPS;
        public bool IsAutoPlayerPanelHide;
        public bool IsEnableRandomCharacter;
        public bool IsEnableRandomStage;
        public bool IsShownGraphicWarning;
        public bool IsSoundShutter;
        public bool IsShowRedanceWarning;
        public float MMDModelReadAgree;

        public OmpWindowsState ObjectListPanelState;
        public SizeF ObjectListPanelSize;
        public float ObjectListPanelRate;
        public OmpWindowsState PlayListPanelState;
        public SizeF PlayListPanelSize;

        public int AntialiasTypeNum;
        public float BorderSize;
        public bool IsEnablePhysics;
        public float PhysicsGravity;
        public float PhysicsTimeScale;
        public bool IsEnableShadowMap;
        public bool IsEnableCorrectDenting;
        public bool IsEnableStereoMode;
        public bool IsEnableDof;
        public float Filter_LightBloom_Threshold;
        public float Filter_LightBloom_Scale;
        public float Filter_LightBloom_ScaleChar;
        public float Filter_LightBloom_ScaleStage;
        /// <summary>
        /// The two YIQ filter vectors are separate per-axis scales, one applied to YIQ and one to
        /// RGB, as their names state.
        /// </summary>
        public CtVector3D ColorFilterYIQ_YIQScale;
        public CtVector3D ColorFilterYIQ_RGBScale;
        public bool IsEnableScreenTone;
        public int ScreenToneDotSize;
        public CtVector3D ScreenToneColor;

        public bool IsEnableAutoCameraWork;
        public bool IsEnableAutoCameraTrace;
        public bool IsEnableAutoCameraEyeSight;
        public bool IsEnableAutoEmotionEffect;
        public bool IsEnableAutoEyeClose;
        public bool IsEnableAutoLipCount;

        public bool IsShowMiniCharacter;
        public Size MiniCharaWindowSize;
        public Point MiniCharaWindowPosition;
        public bool IsTopMostMiniCharacter;
        public CtVector3D MiniCharaCameraPosition;
        public CtVector3D MiniCharaCameraTarget;
        public bool IsMiniCharaCursorTrack;

        /// <summary>
        /// The movie output size is stored as two ints rather than a Size.
        /// </summary>
        public int WriteMovieWidth;
        public int WriteMovieHeight;
        public int WriteMovieBgMode;
        public Color WriteMovieBgColor;
        public bool IsWriteMovieAlphaMask;
    }
}
