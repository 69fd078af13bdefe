using System.Drawing;
using System.Windows.Forms;
using CTUtilCLR;

namespace CharaminStudio
{
    /// <summary>
    /// The window that hosts editor tabs, with its shared 3D view.
    /// </summary>
    public interface ICharaminTabOwner
    {
        Control Control { get; }
        CtGraphicsInterface GraphicsInterface { get; }
        CtWmControl WmControl { get; }
        OMP.OMPRenderer Renderer { get; }
    }

    /// <summary>
    /// An editor tab: its controls beside the shared 3D view, what it can save, and its edit commands.
    /// </summary>
    public interface ICharaminTab
    {
        string TabTitle { get; set; }
        Control[] TabUserControls { get; }
        ICharaminTabOwner Owner { get; }
        ToolStripItem[] ExportMenuItems { get; }
        string InitialOpenFolder { get; set; }
        bool IsChanged { get; }
        bool IsSaveEnable { get; }
        string SaveFileFilter { get; }
        /// <summary>
        /// Where Save writes without asking, or null or "" to ask.
        /// </summary>
        string SaveFileName { get; }
        string SuggestedSaveFileFolder { get; }
        string SuggestedSaveFileName { get; }
        bool IsUndoEnable { get; }
        bool IsRedoEnable { get; }
        bool IsCopyable { get; }
        bool IsPastable { get; }
        bool IsDeletable { get; }
        bool IsSelectable { get; }

        void SaveFile(string fileName);
        void Undo();
        void Redo();
        void CopyObject();
        void CutObject();
        void PasteObject();
        void DeleteObject();
        void AllSelectObject();

        void TabActivate(Rectangle clientSize);
        void TabDisactivate(Rectangle clientSize);
        void OnTabContainerResized(Rectangle clientSize);
        /// <summary>
        /// True keeps the tab open.
        /// </summary>
        bool TabClosing();
        void TabClosed();

        void WmRender(CtGraphicsInterface gi, OMP.OMPRenderer renderer);
        void OnWmMouseDown(MouseEventArgs e);
        void OnWmMouseMove(MouseEventArgs e);
        void OnWmMouseUp(MouseEventArgs e);
        void OnWmMouseWheel(MouseEventArgs e);
    }
}
