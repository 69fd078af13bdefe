using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;
using Lanrovia.Common.Song;

namespace Lanrovia.Common
{
    public interface IDanceMaker
    {
        /// <summary>
        /// Analyses the motions on the model; run before MakeDance.
        /// </summary>
        void AnalyzeMotions(IDanceModel danceModel);
        IDanceMotion MakeDance(SongInformation songle, IDanceModel model);
    }
}
