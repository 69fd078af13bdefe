// Stand-in for the engine's stage model (OMP.OmpStageModelFromMstg): not the real stage engine.
// It keeps a stage's name, thumbnail, backgrounds, background colour and drop-object flag, writes
// them in a plain form of its own (not the real .mstg format) and reads that form back. It loads
// and draws nothing.
using System.Drawing;
using System.IO;
using CTUtilCLR;
using Lanrovia.Common.Model;

namespace OMP
{
    public class OmpStageModelFromMstg : AbstractStageModel
    {
        private const string marker = "OMP stand-in stage 1";

        /// <summary>
        /// A stage file this stand-in did not write gives an empty stage named after the file.
        /// </summary>
        public OmpStageModelFromMstg(string stageFile, bool isLoadThumbnail)
        {
            ContentName = Path.GetFileNameWithoutExtension(stageFile);
            using (BinaryReader br = OmpDanceModel.OpenOwnFile(stageFile, marker))
            {
                if (br == null) return;
                ContentName = br.ReadString();
                BackGroundColor = Color.FromArgb(br.ReadInt32());
                IsUseDropObject = br.ReadBoolean();
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    StageBackGround bg = new StageBackGround();
                    bg.FileName = br.ReadString();
                    bg.FileFullPath = br.ReadString();
                    bg.HorizontalRange = br.ReadSingle();
                    bg.VerticalRange = br.ReadSingle();
                    bg.TranslateScale = br.ReadSingle();
                    StageBackGroundList.Add(bg);
                }
                Bitmap thumbnail = OmpDanceModel.ReadBitmap(br);
                if (isLoadThumbnail) ThumbnailBitmap = thumbnail;
            }
        }

        public override void LoadResource(CtGraphicsInterface gi)
        {
        }

        public override void SaveToFile(string fileName)
        {
            using (BinaryWriter bw = new BinaryWriter(File.Create(fileName)))
            {
                bw.Write(marker);
                bw.Write(ContentName ?? "");
                bw.Write(BackGroundColor.ToArgb());
                bw.Write(IsUseDropObject);
                bw.Write(StageBackGroundList.Count);
                foreach (StageBackGround bg in StageBackGroundList)
                {
                    bw.Write(bg.FileName ?? "");
                    bw.Write(bg.FileFullPath ?? "");
                    bw.Write(bg.HorizontalRange);
                    bw.Write(bg.VerticalRange);
                    bw.Write(bg.TranslateScale);
                }
                OmpDanceModel.WriteBitmap(bw, ThumbnailBitmap);
            }
        }
    }
}
