/*
 * Adapts a character or stage editor to the main window's tab bar by placing the editor's controls
 * in one panel. On activation it moves the window's single 3D view into that panel. Activation,
 * resize and deactivation are forwarded to the editor with the client size turned into an integer
 * rectangle at the origin.
 */
using System.Drawing;
using System.Windows.Forms;
using CharaminStudio;
using Lanrovia.Common.UI;

namespace MotionStudio
{
    /// <summary>
    /// An editor tab in the player window's tab bar: its controls beside the shared 3D view.
    /// </summary>
    class EditorTabContainer : ILanroviaTabContainer
    {
        private readonly Panel panel = new Panel();
        private readonly FormMain owner;

        /// <summary>
        /// FormMain.ActiveEditor reaches the editor through this field, so the menus and 3D-view
        /// mouse events go to it.
        /// </summary>
        public readonly ICharaminTab Tab;

        public EditorTabContainer(FormMain owner, ICharaminTab tab)
        {
            this.owner = owner;
            Tab = tab;
            TabTitle = tab.TabTitle;
            // The editor's controls are moved into the panel once, at construction.
            foreach (Control c in tab.TabUserControls) panel.Controls.Add(c);
        }

        public string TabTitle { get; set; }
        public RectangleF TabRegion { get; set; }
        public TabState CurrentTabState { get; set; }
        public bool IsTabHovered { get; set; }

        public Control TabUserControl
        {
            get { return panel; }
        }

        /// <summary>
        /// For a size of 100.4 by 50.6 this gives the rectangle (0, 0, 100, 51).
        /// </summary>
        private static Rectangle area(SizeF size)
        {
            return new Rectangle(Point.Empty, Size.Round(size));
        }

        public void OnTabContainerResized(SizeF clientSize)
        {
            panel.Size = Size.Round(clientSize);
            Tab.OnTabContainerResized(area(clientSize));
        }

        public void TabActivate(SizeF clientSize)
        {
            // This undoes the Fill docking the player tab sets, so the editor places the view
            // itself.
            owner.WmControl.Dock = DockStyle.None;
            // Reparenting takes the shared view out of whichever panel held it before.
            owner.WmControl.Parent = panel;
            panel.Size = Size.Round(clientSize);
            Tab.TabActivate(area(clientSize));
        }

        /// <summary>
        /// The 3D view is left in this panel; the next tab's activation moves it away.
        /// </summary>
        public void TabDisactivate(SizeF clientSize)
        {
            Tab.TabDisactivate(area(clientSize));
        }
    }
}
