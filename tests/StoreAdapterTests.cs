/*
 * Checks that the two store adapters read the mail address, download folders and PCID from the
 * application setting and DRM, that writes through either land in the shared setting, and that a
 * DRM key request with these credentials is refused.
 */
using System.IO;
using System.Threading;
using Charamin.Store;
using Lanrovia.Common;
using MotionStudio;
using OMP;
using Xunit;

/// <summary>
/// xUnit runs tests in one collection one after another, so this test never overlaps another
/// "decoders" test.
/// </summary>
[Collection("decoders")]
public class StoreAdapterTests
{
    [Fact]
    public void AdaptersFollowTheSettingsWriteIntoThemAndTheLicenceRefuses()
    {
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        LanroviaApplicationSetting setting = LanroviaApplicationUtil.ApplicationSetting;
        setting.PlayerSetting.ModelFolder = Path.Combine(Songs.Folder, "models-a");
        OMPTab.PlayerSetting.ModelFolder = setting.PlayerSetting.ModelFolder;
        setting.ShopAccountMailAddress = "fan@example.org";
        IStoreUtilInfo shop = new OmpStoreUtilInfo();
        TorsaviaApplicationUtilBase content = new TorsaviaUtil();

        Assert.Equal("fan@example.org", shop.ShopAccountMailAddress);
        Assert.Equal(Path.Combine(setting.PlayerSetting.ModelFolder, "download", "motion"), shop.MotionPackContentsDataFolder);
        Assert.Equal(Path.Combine(setting.PlayerSetting.ModelFolder, "download", "character"), content.CharacterContentsDataFolder_m);
        Assert.Equal(Path.Combine(setting.PlayerSetting.CharaminDataFolder, "Tune", "stage"), content.StageTuneFolder_m);
        Assert.Equal(OmpDrm.PCID, shop.PCID);
        Assert.Equal(shop.PCID, content.PCID);

        // Writes through either adapter reach the shared setting, so the other adapter sees them
        // too.
        shop.ClientID = "c-42";
        content.ShopAccountPassword = "pw";
        shop.DefaultPaymentType = 3;
        Assert.Equal("c-42", setting.ClientID);
        Assert.Equal("pw", setting.ShopAccountPassword);
        Assert.Equal(3, setting.DefaultPaymentType);
        Assert.Equal("c-42", content.ClientID);

        var answered = new ManualResetEventSlim();
        OmpDrm.DrmKeyReceived += (s, e) => answered.Set();
        // Clearing the key first lets the final check show the refused request left it empty.
        OmpDrm.DrmKey = "";
        content.GetDrmKeyAsync("fan@example.org", "pw");
        // The request is asynchronous, so the test waits up to 5 seconds for the DrmKeyReceived
        // event.
        Assert.True(answered.Wait(5000));
        Assert.Equal("", OmpDrm.DrmKey);
        Assert.NotEqual("", OmpDrm.LastError);
    }
}
