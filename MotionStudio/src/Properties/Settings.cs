namespace MotionStudio.Properties
{
    /// <summary>
    /// The player's application settings (app.config).
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The feedback service; the stand-in server of stubs/ on this machine.
        /// </summary>
        [System.Configuration.ApplicationScopedSetting()]
        [System.Configuration.DefaultSettingValue("http://127.0.0.1:8931/FeedBack/Service.asmx")]
        public string OMP_FeedBack_Service
        {
            get { return (string)this["OMP_FeedBack_Service"]; }
        }
    }
}
