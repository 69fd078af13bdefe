/*
 * Options for material culling, camera type, stereo UI, antialiasing and touch state, plus the
 * window manager's reply to an event; members with explicit values have those integers fixed.
 */
namespace CTUtilCLR
{
    public enum CtMaterialCulling : int
    {
        None = 0,
        Back = 1,
        Front = 2
    }

    public enum CtCameraType : int
    {
        Perspective = 0,
        Ortho = 1,
    };
    public enum CtStereoUIMode : int
    {
        None = 0,
        SideBySide = 1,
    };
    public enum CtWMEventResponse : int
    {
        /// <summary>
        /// CtWmControl refreshes only on Dispatched; NotDispatched lets the base control handle the
        /// event.
        /// </summary>
        NotDispatched = -1,
        Dispatched = 1,
    }
    public enum CtGraphicsAntialiasMode : int
    {
        None = 0,
        MSAA_x2 = 2,
        MSAA_x4 = 4,
        MSAA_x8 = 8,
    };
    public enum CtTouchType : int
    {
        None,
        Down,
        Hold,
        Up,
    };
}
