// Stand-ins for two outside libraries the player hands its settings adapters to: the shop (a
// billing and sign-in service, Charamin.Store) and the content library (Torsavia). Only the
// interface and base class the player implements are declared, with the members it implements,
// and the one place each library finds the player's adapter. Neither library is rebuilt here.
namespace Charamin.Store
{
    public interface IStoreUtilInfo
    {
        string ApplicationName { get; }
        string ApplicationVersion { get; }
        string CharacterContentsDataFolder { get; }
        string ClientID { get; set; }
        string CurrentShopTabSkinName { get; }
        int DefaultPaymentType { get; set; }
        string DownloadContentsDataFolder { get; }
        string MotionPackContentsDataFolder { get; }
        string PCID { get; }
        string ShopAccountMailAddress { get; set; }
        string ShopAccountPassword { get; set; }
        string SkinDirectory { get; }
        string StageContentsDataFolder { get; }
        string GetApplicationVersion();
        string GetCertificateFilePath(string appName);
        void GetDrmKeyAsync(string adress, string pass);
    }

    /// <summary>
    /// Where the shop finds the player's adapter.
    /// </summary>
    public static class StoreUtil
    {
        public static IStoreUtilInfo UtilInfo { get; set; }
    }
}

namespace Lanrovia.Common
{
    /// <summary>
    /// The content library's view of the player's folders and shop account.
    /// </summary>
    public abstract class TorsaviaApplicationUtilBase
    {
        /// <summary>
        /// Where the content library finds the player's adapter.
        /// </summary>
        public static TorsaviaApplicationUtilBase Current { get; set; }

        public abstract string CharacterContentsDataFolder_m { get; }
        public abstract string CharacterTuneFolder_m { get; }
        public abstract string ClientID { get; set; }
        public abstract string CurrentShopTabSkinName { get; }
        public abstract string PCID { get; }
        public abstract string ShopAccountMailAddress { get; set; }
        public abstract string ShopAccountPassword { get; set; }
        public abstract string SkinDirectory_m { get; }
        public abstract string StageContentsDataFolder_m { get; }
        public abstract string StageTuneFolder_m { get; }
        public abstract void GetDrmKeyAsync(string mail, string pass);
    }
}
