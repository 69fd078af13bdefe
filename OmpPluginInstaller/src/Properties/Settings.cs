namespace OmpPluginInstaller.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// The plugin list; the stand-in download server of stubs/PluginServer on this machine.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("http://127.0.0.1:8932/plugins.txt")]
        public string PluginInfoURL
        {
            get { return (string)this["PluginInfoURL"]; }
        }
    }
}
