/*
 * Builds one room transform from a typed offset and a turn in degrees, and on OK applies it by the
 * target's concrete type. A volume transforms itself, and a capture device has it multiplied in
 * front of its local transform. A display plane has its three defining corners transformed and set
 * again; any other IFixed is left unchanged.
 */
using System.Windows.Forms;

using ProximityToolkit;
using ProximityToolkit.Presence;
using ProximityServer.Controls;

namespace ProximityServer.Tasks
{
    /// <summary>
    /// Moves a display, volume or device, and turns it about the room's up axis through its
    /// location.
    /// </summary>
    public class RepositionTask : TaskPanel
    {
        private IFixed target;
        private CaptureInput move;
        private NumericUpDown turn = new NumericUpDown { Minimum = -360, Maximum = 360 };

        public RepositionTask(IFixed target)
            : base("Move or Rotate")
        {
            this.target = target;
            move = AddPoint("Move by:", new Vector3());
            AddLabel("Turn by (degrees):");
            body.Controls.Add(turn);
        }

        /// <summary>The change as one transform of the room.</summary>
        public Matrix Transform
        {
            get
            {
                ProximitySpace space = (ProximitySpace)((PresenceBase)target).GetNodeRoot(typeof(ProximitySpace));
                Vector3 at = target.Location;
                // Read right to left: shift the location to the origin, turn about the room's up
                // vector, then shift to the location plus the offset. For example, location
                // (1,0,0), offset (0,0,2) and turn 0 send the location to (1,0,2).
                return Matrix.Translation(at + move.Value) * Matrix.AxisRotation(new Angle((double)turn.Value, AngleUnit.Degrees), space.AbsUp)
                    * Matrix.Translation(at * -1);
            }
        }

        protected override void OnOK()
        {
            Matrix m = Transform;
            if (target is Volume) ((Volume)target).ApplyTransform(m);
            else if (target is CaptureDevice) ((CaptureDevice)target).LocalTransform = m * ((CaptureDevice)target).LocalTransform;
            else if (target is DisplayPlane)
            {
                DisplayPlane d = (DisplayPlane)target;
                d.SetCorners(m.Apply(d.Plane.Point), m.Apply(d.Plane.Point + d.Plane.XAxis), m.Apply(d.Plane.Point + d.Plane.YAxis));
            }
        }
    }
}
