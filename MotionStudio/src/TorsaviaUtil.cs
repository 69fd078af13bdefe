/*
 * Turns saved resource references into text and back, and adapts this application's settings to
 * the shared utility base. DataResourcePath holds a resource type and a path. It parses them from
 * a "Type<tab>path" or "Type*path" string and writes them back in the tab form through ToString.
 * TorsaviaUtil keeps no state of its own and answers the base class's folder, skin, account and
 * PCID queries from LanroviaApplicationUtil and OmpDrm.
 */
using System;
using Lanrovia.Common;
using OMP;
using System.IO;

namespace MotionStudio {
    public class DataResourcePath {
        private string _path;
        private DataResourceType _type;

        /// <summary>
        /// Objectであるリソースか、ダンス譜面であるリソースか
        /// </summary>
        public DataResourceType DataType {
            get { return _type; }
            set { _type = value; }
        }
        public string DataPath {
            get { return _path; }
            set { _path = value; }
        }
        /// <summary>
        /// No constructor sets this, so it stays 0 until assigned.
        /// </summary>
        private int _index;
        public int Index {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Default is a PlayableObject with an empty path.
        /// </summary>
        public DataResourcePath() {
            DataType = DataResourceType.PlayableObject;
            DataPath = "";
        }
        public DataResourcePath( DataResourceType type, string path ) {
            this.DataType = type;
            this.DataPath = path;
        }
        /// <summary>
        /// Tries a tab split first, then '*'; the string must yield exactly two parts under one of
        /// them, or an Exception carrying the whole string is thrown. Example: "Stage\tstage01"
        /// gives Stage and "stage01", while a path that itself contains a tab yields three parts
        /// and falls through to the '*' split.
        /// </summary>
        public DataResourcePath( string pathString ) {
            string[] splits = pathString.Split( '\t' );

            if ( splits.Length != 2 ) {
                splits = pathString.Split( '*' );
                if ( splits.Length != 2 )
                    throw new Exception( pathString );
            }

            // Type names must match the enum names exactly, including case; only these six are
            // accepted and anything else throws.
            if ( DataResourceType.PlayableObject.ToString().Equals( splits[ 0 ] ) ) {
                DataType = DataResourceType.PlayableObject;
            } else if ( DataResourceType.DanceModel.ToString().Equals( splits[ 0 ] ) ) {
                DataType = DataResourceType.DanceModel;
            } else if ( DataResourceType.DanceMotion.ToString().Equals( splits[ 0 ] ) ) {
                DataType = DataResourceType.DanceMotion;
            } else if ( DataResourceType.SongInformation.ToString().Equals( splits[ 0 ] ) ) {
                DataType = DataResourceType.SongInformation;
            } else if ( DataResourceType.Stage.ToString().Equals( splits[ 0 ] ) ) {
                DataType = DataResourceType.Stage;
            } else if ( DataResourceType.PlayList.ToString().Equals( splits[ 0 ] ) ) {
                DataType = DataResourceType.PlayList;
            }
            else {
                throw new Exception( "Unknown data type:" + splits[ 0 ] );
            }
            DataPath = splits[ 1 ];
        }

        /// <summary>
        /// Always writes the tab separator, so a value parsed from the '*' form comes back with a
        /// tab; the string constructor reads either form.
        /// </summary>
        public override string ToString() {
            return DataType.ToString() + "\t" + DataPath;
        } 
    }

    /// <summary>
    /// Supplies the base class's folders and account values from LanroviaApplicationUtil. The setters
    /// write straight into ApplicationSetting, so changes are stored on its next SaveSetting.
    /// </summary>
    public class TorsaviaUtil:TorsaviaApplicationUtilBase {
        public override string CharacterContentsDataFolder_m {
            get { return LanroviaApplicationUtil.CharacterContentsDataFolder; }
        }

        /// <summary>
        /// Both tune folders sit under TuneSettingFolder: "character" here and "stage" in
        /// StageTuneFolder_m.
        /// </summary>
        public override string CharacterTuneFolder_m {
            get { return Path.Combine(LanroviaApplicationUtil.TuneSettingFolder, "character"); }
        }

        public override string ClientID
        {
            get
            {
                return LanroviaApplicationUtil.ApplicationSetting.ClientID;
            }
            set
            {
                LanroviaApplicationUtil.ApplicationSetting.ClientID = value;
            }
        }

        public override string CurrentShopTabSkinName {
            get { return LanroviaApplicationUtil.ApplicationSetting.CurrentShopTabSkinName; }
        }

        /// <summary>
        /// Only starts the request in OmpDrm and returns nothing.
        /// </summary>
        public override void GetDrmKeyAsync( string mail, string pass ) {
            OmpDrm.GetDrmKeyAsync( mail, pass );
        }

        /// <summary>
        /// This is the same PCID that LanroviaApplicationSetting uses as the key for encoding the
        /// password.
        /// </summary>
        public override string PCID {
            get { return OmpDrm.PCID; }
        }

        public override string ShopAccountMailAddress
        {
            get
            {
                return LanroviaApplicationUtil.ApplicationSetting.ShopAccountMailAddress;
            }
            set
            {
                LanroviaApplicationUtil.ApplicationSetting.ShopAccountMailAddress = value;
            }
        }

        /// <summary>
        /// Between LoadSetting and SaveSetting the stored value is the decoded password, so callers
        /// read and write that form.
        /// </summary>
        public override string ShopAccountPassword
        {
            get
            {
                return LanroviaApplicationUtil.ApplicationSetting.ShopAccountPassword;
            }
            set
            {
                LanroviaApplicationUtil.ApplicationSetting.ShopAccountPassword = value;
            }
        }

        public override string SkinDirectory_m {
            get { return LanroviaApplicationUtil.SkinDirectory; }
        }

        public override string StageContentsDataFolder_m {
            get { return LanroviaApplicationUtil.StageContentsDataFolder; }
        }

        public override string StageTuneFolder_m {
            get { return Path.Combine(LanroviaApplicationUtil.TuneSettingFolder, "stage"); }
        }
    }
}
