using System;
using System.Windows.Forms;

using ProximityToolkit.Presence;
using ProximityServer.Calibration;

namespace ProximityServer.Tasks
{
    /// <summary>
    /// Finds where a display is in the room: a calibration wizard, run with a pointer of the
    /// space, reports the display's corners, which are applied to the display as they come.
    /// </summary>
    public class DisplayCalibrationPanel : TaskPanel
    {
        private DisplayPlane display;
        private ComboBox pointers = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private ComboBox wizards = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private IDisplayCalibrationWizard wizard = null;

        public DisplayCalibrationPanel(DisplayPlane display)
            : base("Calibrate Display")
        {
            this.display = display;
            AddLabel("Pointer:");
            ProximitySpace space = (ProximitySpace)display.GetNodeRoot(typeof(ProximitySpace));
            foreach (TrackedPresence p in space.Presences)
                foreach (object pointer in p.GetRelationInterfaces("IPointer"))
                    pointers.Items.Add(pointer);
            body.Controls.Add(pointers);
            AddLabel("Calibration:");
            wizards.Items.AddRange(new object[] { "Point the pointer at marked points", "Touch a touch screen with the pointer" });
            wizards.SelectedIndex = 0;
            body.Controls.Add(wizards);
            Button start = new Button { Text = "Start", AutoSize = true };
            start.Click += (s, e) => Start();
            body.Controls.Add(start);
        }

        private void Start()
        {
            IPointer pointer = pointers.SelectedItem as IPointer;
            if (pointer == null || wizard != null) return;
            if (wizards.SelectedIndex == 0) wizard = new DisplayPointCalibrationForm(pointer);
            else wizard = new SmartboardPointCalibrationForm(pointer);
            wizard.Display = display;
            wizard.CalibrationUpdated += Apply;
            wizard.Finished += (s, e) => { wizard.Dispose(); wizard = null; };
            wizard.Show();
        }

        /// <summary>Cancel closes a wizard still open.</summary>
        protected override void OnCancel()
        {
            if (wizard != null) wizard.Dispose();
            wizard = null;
        }

        /// <summary>
        /// The wizards report the top left corner, the ends of the top and left edges, and the
        /// far corner.
        /// </summary>
        private void Apply(ProximityToolkit.Vector3[] corners)
        {
            display.SetCorners(corners[0], corners[1], corners[2]);
        }
    }
}
