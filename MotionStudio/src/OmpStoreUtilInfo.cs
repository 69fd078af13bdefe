/*
 * Adapts the application's settings and helper values to the Charamin store interface, so store
 * code can read folders, versions, client identity and shop account data through one object.
 * ApplicationName returns a fixed string, and every other member forwards to
 * LanroviaApplicationUtil, its ApplicationSetting object, or OMP.OmpDrm. The class keeps no state
 * of its own, and setters write straight into ApplicationSetting.
 */
using System.Windows.Forms;

namespace MotionStudio
{
	class OmpStoreUtilInfo : Charamin.Store.IStoreUtilInfo
	{
		#region IStoreUtilInfo メンバ

		public string ApplicationName
		{
			get { return "CharaminOmp"; }
		}

		/// <summary>
		/// Comes from LanroviaApplicationUtil.VersionString, whereas GetApplicationVersion builds
		/// its text separately, so the two values need not match.
		/// </summary>
		public string ApplicationVersion
		{
			get { return LanroviaApplicationUtil.VersionString; }
		}

		public string CharacterContentsDataFolder
		{
			get { return LanroviaApplicationUtil.CharacterContentsDataFolder; }
		}

		public string ClientID
		{
			get { return LanroviaApplicationUtil.ApplicationSetting.ClientID; }
			set { LanroviaApplicationUtil.ApplicationSetting.ClientID = value; }
		}

		public string CurrentShopTabSkinName
		{
			get { return LanroviaApplicationUtil.ApplicationSetting.CurrentShopTabSkinName; }
		}

		public int DefaultPaymentType
		{
			get { return LanroviaApplicationUtil.ApplicationSetting.DefaultPaymentType; }
			set { LanroviaApplicationUtil.ApplicationSetting.DefaultPaymentType = value; }
		}

		public string DownloadContentsDataFolder
		{
			get { return LanroviaApplicationUtil.DownloadContentsDataFolder; }
		}

		public string MotionPackContentsDataFolder
		{
			get { return LanroviaApplicationUtil.MotionPackContentsDataFolder; }
		}

		public string PCID
		{
			get { return OMP.OmpDrm.PCID; }
		}

		public string ShopAccountMailAddress
		{
			get { return LanroviaApplicationUtil.ApplicationSetting.ShopAccountMailAddress; }
			set { LanroviaApplicationUtil.ApplicationSetting.ShopAccountMailAddress = value; }
		}

		public string ShopAccountPassword
		{
			get { return LanroviaApplicationUtil.ApplicationSetting.ShopAccountPassword; }
			set { LanroviaApplicationUtil.ApplicationSetting.ShopAccountPassword = value; }
		}

		public string SkinDirectory
		{
			get { return LanroviaApplicationUtil.SkinDirectory; }
		}

		public string StageContentsDataFolder
		{
			get { return LanroviaApplicationUtil.StageContentsDataFolder; }
		}

		public string GetApplicationVersion()
		{
			// Appends Resource.BetaSign directly to the assembly's product version, with no
			// separator added here.
			return Application.ProductVersion + Resource.BetaSign;
		}

		public string GetCertificateFilePath(string appName)
		{
			return LanroviaApplicationUtil.GetCertificateFilePath(appName);
		}

		/// <summary>
		/// Passes the account values through unchanged; the method returns nothing, so the key must
		/// be taken from OmpDrm by other means.
		/// </summary>
		public void GetDrmKeyAsync(string adress, string pass)
		{
			OMP.OmpDrm.GetDrmKeyAsync(adress, pass);
		}

		#endregion
	}
}
