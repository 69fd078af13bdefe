/*
 * Implements a splitter bar. A left-button press starts a drag, each mouse move during the drag
 * maps the pointer to a fraction of OwnerRectangle, and a release ends the drag. BorderValue
 * clamps to 0 through 1 and raises BoederValueChanged only when the stored value actually changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CharaminStudio
{
    public enum BorderOrient
    {
        Vertical,
        Horizontal,
    }

    /// <summary>
    /// A splitter bar: dragging it sets BorderValue, its place as a fraction (0 to 1) of the owner
    /// rectangle's width (vertical) or height (horizontal).
    /// </summary>
    public class BorderControl : Control
    {
        private float borderValue = 0.5f;
        private bool isDragging;

        public Rectangle OwnerRectangle { get; set; }
        public BorderOrient Orient { get; set; }
        public event EventHandler BoederValueChanged;

        public BorderControl()
        {
            // The cursor is VSplit whatever Orient is.
            Cursor = Cursors.VSplit;
        }

        public float BorderValue
        {
            get { return borderValue; }
            set
            {
                // Example: 1.3 clamps to 1 and -0.2 clamps to 0. An equal value returns early
                // without raising the event.
                float v = Math.Max(0.0f, Math.Min(1.0f, value));
                if (v == borderValue) return;
                borderValue = v;
                EventHandler handler = BoederValueChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Pressing any other button stops the drag.
            isDragging = e.Button == MouseButtons.Left;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The size check prevents division by zero when the owner rectangle is empty.
            if (isDragging && OwnerRectangle.Width > 0 && OwnerRectangle.Height > 0)
            {
                // The point is moved into the parent's coordinates, the same space as
                // OwnerRectangle.
                Point p = Parent == null ? e.Location : Parent.PointToClient(PointToScreen(e.Location));
                // Example: Left 100, Width 400 and p.X 300 give 0.5.
                BorderValue = Orient == BorderOrient.Vertical
                    ? (float)(p.X - OwnerRectangle.Left) / OwnerRectangle.Width
                    : (float)(p.Y - OwnerRectangle.Top) / OwnerRectangle.Height;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            isDragging = false;
            base.OnMouseUp(e);
        }
    }
}
