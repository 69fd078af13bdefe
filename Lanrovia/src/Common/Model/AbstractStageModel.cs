using System.Collections.Generic;
using System.Drawing;
using CTUtilCLR;

namespace Lanrovia.Common.Model
{
    /// <summary>
    /// A picture behind the stage: how far it spreads and how much it moves with the camera.
    /// </summary>
    public class StageBackGround
    {
        public string FileName = "";
        public string FileFullPath = "";
        public float HorizontalRange;
        public float VerticalRange;
        public float TranslateScale;

        public override string ToString()
        {
            return FileName;
        }
    }

    /// <summary>
    /// A stage the characters dance on.
    /// </summary>
    public abstract class AbstractStageModel
    {
        public string ContentName = "";
        public Bitmap ThumbnailBitmap;
        public List<StageBackGround> StageBackGroundList = new List<StageBackGround>();
        public Color BackGroundColor = Color.Black;
        public bool IsUseDropObject;

        public abstract void LoadResource(CtGraphicsInterface gi);

        /// <summary>
        /// Writes the stage with its current backgrounds to a stage file.
        /// </summary>
        public abstract void SaveToFile(string fileName);
    }
}
