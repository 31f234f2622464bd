/*
 * Edits a Vector3 in three NumericUpDown boxes laid out in a one-row table. A change in any box
 * raises ValueUpdated unless SetValue is writing, which it marks with the setting flag. SetValue
 * then raises at most one event, and only when notify is true. Reading Value builds the vector
 * from the boxes; assigning it always notifies.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProximityToolkit.UI
{
    /// <summary>
    /// Three number boxes that edit a Vector3; a change made in the boxes, or a value set with
    /// notification, raises ValueUpdated.
    /// </summary>
    [Description("Edits a Vector3 in three number boxes.")]
    public class Vector3Input : UserControl
    {
        public event EventHandler ValueUpdated;

        private NumericUpDown[] boxes = new NumericUpDown[3];
        /// <summary>
        /// True while SetValue writes, so filling three boxes does not raise three events.
        /// </summary>
        private bool setting = false;

        public Vector3Input()
        {
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            for (int i = 0; i < 3; i++)
            {
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
                // The range is ±1,000,000; setting a box outside it makes NumericUpDown throw
                // ArgumentOutOfRangeException.
                boxes[i] = new NumericUpDown { Dock = DockStyle.Fill, Minimum = -1000000, Maximum = 1000000 };
                boxes[i].ValueChanged += (s, e) => { if (!setting && ValueUpdated != null) ValueUpdated(this, EventArgs.Empty); };
                table.Controls.Add(boxes[i], i, 0);
            }
            Controls.Add(table);
        }

        public int DecimalPlaces
        {
            // Reads the first box only; the setter keeps all three boxes the same.
            get { return boxes[0].DecimalPlaces; }
            set { foreach (NumericUpDown b in boxes) b.DecimalPlaces = value; }
        }

        public decimal Increment
        {
            get { return boxes[0].Increment; }
            set { foreach (NumericUpDown b in boxes) b.Increment = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Vector3 Value
        {
            get { return new Vector3((double)boxes[0].Value, (double)boxes[1].Value, (double)boxes[2].Value); }
            set { SetValue(value, true); }
        }

        /// <summary>Shows the value, telling the listeners only when asked to.</summary>
        public void SetValue(Vector3 value, bool notify)
        {
            setting = true;
            double[] v = { value.X, value.Y, value.Z };
            for (int i = 0; i < 3; i++)
                boxes[i].Value = (decimal)Math.Round(v[i], boxes[i].DecimalPlaces);
            setting = false;
            // A single event for the whole vector, raised after all three boxes hold their new
            // values.
            if (notify && ValueUpdated != null) ValueUpdated(this, EventArgs.Empty);
        }
    }
}
