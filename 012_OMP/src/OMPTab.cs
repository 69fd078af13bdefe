namespace OMP
{
    /// <summary>
    /// The player view.
    /// </summary>
    public partial class OMPTab
    {
        /// <summary>
        /// The player view's settings, shared with the application's settings.
        /// </summary>
        public static OMPPlayerSetting PlayerSetting;
    }
}
