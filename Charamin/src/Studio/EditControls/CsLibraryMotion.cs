using Lanrovia.Common.DanceMotion;

namespace CharaminStudio.EditControls
{
    /// <summary>
    /// A motion as an element of a library list.
    /// </summary>
    public class CsLibraryMotion
    {
        public IDanceMotionLeaf Leaf { get; private set; }

        public CsLibraryMotion(IDanceMotionLeaf leaf)
        {
            Leaf = leaf;
        }

        public override string ToString()
        {
            return Leaf.Name;
        }
    }
}
