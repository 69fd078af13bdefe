/*
 * Wraps a NumericUpDown so its decimal range, step, precision and value read and write as floats.
 * The inner control's ValueChanged is raised again as this control's own event, with this control
 * as the sender.
 */
using System;
using System.Windows.Forms;

namespace Torsavia.UI
{
    /// <summary>
    /// A spin box for a float between Minimum and Maximum, stepping by ValueChange.
    /// </summary>
    public class CmFloatController : UserControl
    {
        private readonly NumericUpDown number = new NumericUpDown { Dock = DockStyle.Fill };

        public event EventHandler ValueChanged;

        public CmFloatController()
        {
            Controls.Add(number);
            // The event is raised again with this as the sender, so handlers see the
            // CmFloatController and not the inner NumericUpDown.
            number.ValueChanged += (s, e) =>
            {
                EventHandler handler = ValueChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            };
        }

        public int DecimalPlaces
        {
            get { return number.DecimalPlaces; }
            set { number.DecimalPlaces = value; }
        }

        public float Minimum
        {
            get { return (float)number.Minimum; }
            // Converting float to decimal throws OverflowException for NaN, infinity or values
            // beyond the decimal range.
            set { number.Minimum = (decimal)value; }
        }

        public float Maximum
        {
            get { return (float)number.Maximum; }
            set { number.Maximum = (decimal)value; }
        }

        public float ValueChange
        {
            get { return (float)number.Increment; }
            set { number.Increment = (decimal)value; }
        }

        /// <summary>
        /// Held within Minimum and Maximum.
        /// </summary>
        public float Value
        {
            get { return (float)number.Value; }
            // NumericUpDown.Value throws outside its range, so the value is clamped first. For
            // example, with Minimum 0 and Maximum 10, setting 12.5 stores 10.
            set { number.Value = Math.Max(number.Minimum, Math.Min(number.Maximum, (decimal)value)); }
        }
    }
}
