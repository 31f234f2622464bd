using System.Windows.Forms;

using ProximityToolkit;
using ProximityToolkit.Presence;
using ProximityServer.Controls;

namespace ProximityServer.Tasks
{
    /// <summary>
    /// Calibrates the room: which way is front and up, and the point the view turns about. While it
    /// is open the 3D view follows the room's axes.
    /// </summary>
    public class SpaceCalibrationPanel : TaskPanel
    {
        private ProximitySpace space;
        private CaptureInput front, up, centre;

        public SpaceCalibrationPanel(ProximitySpace space)
            : base("Calibrate Room")
        {
            this.space = space;
            front = AddPoint("Front direction:", space.AbsFront);
            up = AddPoint("Up direction:", space.AbsUp);
            centre = AddPoint("Centre of the view:", space.Centre);
            foreach (CaptureInput input in new CaptureInput[] { front, up, centre })
                input.ValueUpdated += (s, e) => Apply();
            space.IsCalibrating = true;
        }

        /// <summary>
        /// Right follows from up and front, so the three axes stay at right angles to each other.
        /// </summary>
        private void Apply()
        {
            space.AbsFront = front.Value.Normalized;
            space.AbsUp = up.Value.Normalized;
            space.AbsRight = space.AbsUp.CrossProduct(space.AbsFront).Normalized;
            space.Centre = centre.Value;
        }

        protected override void OnOK()
        {
            Apply();
            space.IsCalibrating = false;
        }

        protected override void OnCancel()
        {
            space.IsCalibrating = false;
        }
    }
}
