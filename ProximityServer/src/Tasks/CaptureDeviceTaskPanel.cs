using ProximityToolkit;
using ProximityToolkit.Presence;
using ProximityServer.Controls;

namespace ProximityServer.Tasks
{
    /// <summary>
    /// Sets where a capture device is and which point it faces, which give its pose.
    /// </summary>
    public class CaptureDeviceTaskPanel : TaskPanel
    {
        private CaptureDevice device;
        private CaptureInput position, facing;

        public CaptureDeviceTaskPanel(CaptureDevice device)
            : base("Calibrate Device")
        {
            this.device = device;
            position = AddPoint("Position:", device.Location);
            facing = AddPoint("Point it faces:", device.Location + device.LocalTransform.Apply(new Vector3(0, 0, 1), true));
        }

        /// <summary>
        /// The device looks along its Z axis, with its X axis level with the room.
        /// </summary>
        protected override void OnOK()
        {
            ProximitySpace space = (ProximitySpace)device.GetNodeRoot(typeof(ProximitySpace));
            Vector3 z = (facing.Value - position.Value).Normalized;
            Vector3 x = space.AbsUp.CrossProduct(z).Normalized;
            device.LocalTransform = Matrix.Basis(x, z.CrossProduct(x), z, position.Value);
        }
    }
}
