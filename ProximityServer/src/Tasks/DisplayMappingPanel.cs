/*
 * Edits how a display plane maps to pixels. Picking a screen is written to the display at once and
 * reloads the spinners from the bounds the display then reports. The typed width and height are
 * written back only when OK runs, and the bounds keep their X and Y.
 */
using System.Drawing;
using System.Windows.Forms;

using ProximityToolkit.Presence;

namespace ProximityServer.Tasks
{
    /// <summary>
    /// Binds a display to one of this machine's screens, or to a pixel size of its own.
    /// </summary>
    public class DisplayMappingPanel : TaskPanel
    {
        private DisplayPlane display;
        private ComboBox screens = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        /// <summary>
        /// Maximum is raised because NumericUpDown defaults to 100, far below screen sizes.
        /// </summary>
        private NumericUpDown width = new NumericUpDown { Maximum = 100000 };
        private NumericUpDown height = new NumericUpDown { Maximum = 100000 };

        public DisplayMappingPanel(DisplayPlane display)
            : base("Map Display")
        {
            this.display = display;
            AddLabel("Screen:");
            // The placeholder at index 0 is not a Screen, so choosing it sets DisplayScreen to
            // null through the as cast.
            screens.Items.Add("(none)");
            screens.Items.AddRange(Screen.AllScreens);
            screens.SelectedItem = display.DisplayScreen;
            // A current screen that is not listed falls back to the placeholder.
            if (screens.SelectedIndex < 0) screens.SelectedIndex = 0;
            // The handler is attached after the first selection, so building the panel leaves the
            // display unchanged.
            screens.SelectedIndexChanged += (s, e) => MapScreen();
            body.Controls.Add(screens);
            AddLabel("Width and height in pixels:");
            width.Value = display.DisplayBounds.Width;
            height.Value = display.DisplayBounds.Height;
            body.Controls.Add(width);
            body.Controls.Add(height);
        }

        private void MapScreen()
        {
            display.DisplayScreen = screens.SelectedItem as Screen;
            width.Value = display.DisplayBounds.Width;
            height.Value = display.DisplayBounds.Height;
        }

        protected override void OnOK()
        {
            Rectangle b = display.DisplayBounds;
            display.DisplayBounds = new Rectangle(b.X, b.Y, (int)width.Value, (int)height.Value);
        }
    }
}
