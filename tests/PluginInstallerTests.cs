using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using OmpPluginInstaller;
using Xunit;

[Collection("decoders")]
public class PluginInstallerTests
{
    static string tempDir(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N"), name);
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void PackageInstallsTheFolderWithItsSubfolders()
    {
        string source = tempDir("MyPlugin");
        File.WriteAllText(Path.Combine(source, "a.dll"), "assembly");
        Directory.CreateDirectory(Path.Combine(source, "data", "deep"));
        File.WriteAllBytes(Path.Combine(source, "data", "deep", "b.bin"), new byte[] { 0, 1, 2, 255 });
        // A download is saved under its URL-encoded address, with no extension.
        string package = Path.Combine(Path.GetDirectoryName(source), "http%3a%2f%2f127.0.0.1%2fMyPlugin");
        using (var bw = new BinaryWriter(File.Create(package))) PluginManager.CreatePluginPackage(source, bw);

        string plugins = tempDir("plugins");
        File.WriteAllText(Path.Combine(plugins, "a.dll"), "old");
        Assert.True(PluginManager.InstallPlugin(package, plugins));
        Assert.Equal("assembly", File.ReadAllText(Path.Combine(plugins, "a.dll")));
        Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(plugins, "data", "deep", "b.bin")));

        File.WriteAllBytes(package, new byte[] { 5, 0, 0, 0, 3 });
        Assert.False(PluginManager.InstallPlugin(package, tempDir("other")));
        Assert.False(PluginManager.InstallPlugin(package + ".missing", plugins));
    }

    /// <summary>
    /// The installer's list address, its setting PluginInfoURL.
    /// </summary>
    static Uri pluginListUrl()
    {
        Type settings = typeof(PluginInformation).Assembly.GetType("OmpPluginInstaller.Properties.Settings");
        return new Uri((string)settings.GetProperty("PluginInfoURL").GetValue(settings.GetProperty("Default").GetValue(null)));
    }

    [Fact]
    public void PluginListIsReadFromTheConfiguredServerInPlace()
    {
        // The installer's list address (its setting) points at this machine.
        var listener = new HttpListener();
        Uri url = pluginListUrl();
        Assert.True(url.IsLoopback);
        listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
        listener.Start();
        new Thread(() =>
        {
            var ctx = listener.GetContext();
            byte[] body = Encoding.UTF8.GetBytes("# list\r\nDecoder\tOMP\tAudio decoding\thttp://127.0.0.1:8932/d.plgpkg\ttrue\r\n\r\nExtra\tSomeone\tNot needed\thttp://127.0.0.1:8932/e.plgpkg\tfalse\r\nbroken line\r\n");
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }).Start();
        try
        {
            var plugins = new List<PluginInformation> { new PluginInformation { Name = "stale" } };
            List<PluginInformation> same = plugins;
            List<PluginInformation> finished = null;
            PluginInformation.LoadPluginInfo(ref plugins, list => finished = list);
            Assert.Same(same, plugins);
            Assert.Same(plugins, finished);
            Assert.Equal(2, plugins.Count);
            Assert.Equal("Decoder", plugins[0].Name);
            Assert.Equal("OMP", plugins[0].Publisher);
            Assert.Equal("Audio decoding", plugins[0].Description);
            Assert.Equal("http://127.0.0.1:8932/d.plgpkg", plugins[0].URL);
            Assert.True(plugins[0].AutoInstall);
            Assert.False(plugins[1].AutoInstall);
        }
        finally
        {
            listener.Close();
        }
    }

    /// <summary>
    /// Serves the given paths on the plugin server's address, counting the requests; an unknown path
    /// gets 404, and a request for slowPath is answered once release is set.
    /// </summary>
    static HttpListener serve(Dictionary<string, byte[]> files, Dictionary<string, int> hits, string slowPath = null, ManualResetEvent release = null)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:8932/");
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var ctx = listener.GetContext();
                    string path = ctx.Request.Url.AbsolutePath;
                    lock (hits) hits[path] = (hits.ContainsKey(path) ? hits[path] : 0) + 1;
                    if (path == slowPath) release.WaitOne();
                    if (files.ContainsKey(path)) ctx.Response.OutputStream.Write(files[path], 0, files[path].Length);
                    else ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return listener;
    }

    /// <summary>
    /// Packages of the named plugins and the list of them all; a name listed with an address of its
    /// own ("name address") has no package.
    /// </summary>
    static Dictionary<string, byte[]> packages(params string[] names)
    {
        var files = new Dictionary<string, byte[]>();
        var list = new StringBuilder();
        foreach (string entry in names)
        {
            string name = entry.Split(' ')[0];
            string url = entry.Contains(" ") ? entry.Split(' ')[1] : "http://127.0.0.1:8932/" + name + ".plgpkg";
            if (!entry.Contains(" "))
            {
                string source = tempDir(name);
                File.WriteAllText(Path.Combine(source, name + ".txt"), name + " plugin " + Guid.NewGuid());
                var package = new MemoryStream();
                using (var bw = new BinaryWriter(package)) PluginManager.CreatePluginPackage(source, bw);
                files["/" + name + ".plgpkg"] = package.ToArray();
            }
            list.AppendFormat("{0}\tOMP\tTest\t{1}\ttrue\n", name, url);
        }
        files[pluginListUrl().AbsolutePath] = Encoding.UTF8.GetBytes(list.ToString());
        return files;
    }

    /// <summary>
    /// The install window over the served list, shown with its downloads reporting on the pool.
    /// </summary>
    static FormInstallPlugin showInstaller()
    {
        MotionStudio.LanroviaApplicationUtil.LoadApplicationSetting();
        var plugins = new List<PluginInformation>();
        PluginInformation.LoadPluginInfo(ref plugins, null);
        FormInstallPlugin.IsCheckReboot = false;
        var form = new FormInstallPlugin(plugins);
        // Mono posts the WinForms context's callbacks to the thread that first made one, which
        // here may be another test's: none is installed (a message box would), the downloads
        // report on the pool and the form invokes.
        System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        form.Show();
        return form;
    }

    [Fact]
    public void InstallingFromTheListDownloadsEachOnceInstallsThemAndReportsEachFailure()
    {
        var files = packages("Bad not-an-address", "First", "Missing http://127.0.0.1:8932/Missing.plgpkg", "Second");
        var hits = new Dictionary<string, int>();
        HttpListener listener = serve(files, hits);
        int failures = 0;
        Action<string, string, System.Windows.Forms.MessageBoxIcon, Exception> count = (m, st, i, ex) => failures++;
        Lanrovia.Common.LanroviaErrorManager.ErrorShown += count;
        FormInstallPlugin form = null;
        try
        {
            using (Songs.CloseModals())
            {
                form = showInstaller();
                Songs.PumpUntil(() => form.IsDisposed, 400);
            }
            // The bad address and the missing package are each reported; the others install.
            Assert.Equal(2, failures);
            lock (hits)
            {
                Assert.Equal(1, hits["/First.plgpkg"]);
                Assert.Equal(1, hits["/Second.plgpkg"]);
            }
            foreach (string name in new[] { "First", "Second" })
            {
                Assert.StartsWith(name + " plugin ", File.ReadAllText(Path.Combine(MotionStudio.LanroviaApplicationUtil.PluginFolder, name + ".txt")));
            }
        }
        finally
        {
            Lanrovia.Common.LanroviaErrorManager.ErrorShown -= count;
            listener.Close();
            if (form != null) form.Dispose();
            // Under the test host the plugins folder is the SDK's: take the test's files out again.
            foreach (string name in new[] { "First", "Second" }) File.Delete(Path.Combine(MotionStudio.LanroviaApplicationUtil.PluginFolder, name + ".txt"));
        }
    }

    [Fact]
    public void ClosingTheInstallWindowStopsTheDownloadsThatRemain()
    {
        var files = packages("Slow", "Later");
        var hits = new Dictionary<string, int>();
        var release = new ManualResetEvent(false);
        HttpListener listener = serve(files, hits, "/Slow.plgpkg", release);
        FormInstallPlugin form = null;
        try
        {
            form = showInstaller();
            Songs.PumpUntil(() => { lock (hits) return hits.ContainsKey("/Slow.plgpkg"); }, 400);
            form.Close();
            release.Set();
            // The cancelled download ends: its file goes, and no other starts.
            string cache = MotionStudio.LanroviaApplicationUtil.PluginCacheSaveFolder;
            Songs.PumpUntil(() => Directory.GetFiles(cache, "*Slow*").Length == 0, 200);
            lock (hits) Assert.False(hits.ContainsKey("/Later.plgpkg"));
            Assert.False(File.Exists(Path.Combine(MotionStudio.LanroviaApplicationUtil.PluginFolder, "Slow.txt")));
        }
        finally
        {
            release.Set();
            listener.Close();
            if (form != null) form.Dispose();
        }
    }

    [Fact]
    public void InstallerWindowTellsWhenThePluginListCannotBeRead()
    {
        // No server answers at the list's address.
        int failures = 0;
        Action<string, string, System.Windows.Forms.MessageBoxIcon, Exception> count = (m, st, i, ex) => failures++;
        Lanrovia.Common.LanroviaErrorManager.ErrorShown += count;
        var form = new FormPluginInstaller();
        try
        {
            using (Songs.CloseModals())
            {
                form.Show();
                Songs.PumpUntil(() => failures == 1, 400);
            }
            Assert.False(form.Controls.Find("pbDownloadList", true)[0].Visible);
        }
        finally
        {
            Lanrovia.Common.LanroviaErrorManager.ErrorShown -= count;
            form.Dispose();
        }
    }
}
