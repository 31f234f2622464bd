/*
 * Drives the server's calibration and placement task panels without showing them. Values go into
 * the panels' private CaptureInput, ComboBox and NumericUpDown fields through Net.Field, and Press
 * clicks a panel's OK or Cancel button. Each test then checks the geometry the panel wrote to the
 * space, display, volume or device, comparing vectors to within 0.001 through Near.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ProximityServer.Controls;
using ProximityServer.Tasks;
using ProximityToolkit.Module;
using ProximityToolkit.Presence;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class TaskTests
    {
        private static Vector3 V(double x, double y, double z) { return new Vector3(x, y, z); }

        private static void Near(Vector3 expected, Vector3 actual) { GeometryTests.Near(expected, actual, 1e-3); }

        /// <summary>Presses OK or Cancel, and tells which one the panel reported.</summary>
        private static DialogResult Press(TaskPanel panel, string button)
        {
            DialogResult result = DialogResult.None;
            // Subscribed before the click so the click's Completed result is caught. None is
            // returned if no button matched or Completed did not fire.
            panel.Completed += (p, r) => result = r;
            foreach (Control c in panel.Buttons.Controls)
                if (c.Text == button) ((Button)c).PerformClick();
            return result;
        }

        [Fact]
        public void RoomCalibrationSetsTheAxesAndTheViewWhileOpen()
        {
            ProximitySpace space = new ProximitySpace();
            // Opening the panel puts the space into calibration until OK.
            SpaceCalibrationPanel panel = new SpaceCalibrationPanel(space);
            Assert.True(space.IsCalibrating);
            Net.Field<CaptureInput>(panel, "front").SetValue(V(0, 0, -2), true);
            Net.Field<CaptureInput>(panel, "centre").SetValue(V(1, 2, 3), true);
            // The axes change while the panel is still open, before OK. The front point (0,0,-2)
            // comes out as the unit axis (0,0,-1).
            Near(V(0, 0, -1), space.AbsFront);
            Near(V(-1, 0, 0), space.AbsRight);
            Assert.Equal(DialogResult.OK, Press(panel, "OK"));
            Assert.False(space.IsCalibrating);
            // The centre is kept after OK ends calibration.
            Near(V(1, 2, 3), space.Centre);
        }

        [Fact]
        public void DisplayMappingBindsAScreenAndItsPixelSize()
        {
            DisplayPlane display = new ProximitySpace().GetDisplay("Wall");
            DisplayMappingPanel panel = new DisplayMappingPanel(display);
            // Choosing a screen maps the display and copies that screen's bounds. The width box
            // then sets the pixel width on OK.
            Net.Field<ComboBox>(panel, "screens").SelectedItem = Screen.PrimaryScreen;
            Assert.True(display.IsMapped);
            Assert.Equal(Screen.PrimaryScreen.Bounds, display.DisplayBounds);
            Net.Field<NumericUpDown>(panel, "width").Value = 640;
            Press(panel, "OK");
            Assert.Equal(640, display.DisplayBounds.Width);
        }

        /// <summary>
        /// Feeds a wizard pointer touches on a board whose pixel (x, y) is at (x/2, 1000 - y/2, 0),
        /// and runs its calibration.
        /// </summary>
        private static void Touch(object wizard)
        {
            // coords is a private generic list, so its element type is read from the list and
            // Activator builds each entry from the board point, the pixel, and a point 50 above
            // the board.
            IList coords = Net.Field<IList>(wizard, "coords");
            Type coordinate = coords.GetType().GetGenericArguments()[0];
            // Four pixels that are not all on one line. By the board rule, pixel (400,300) lies at
            // (200,850,0).
            foreach (Point p in new[] { new Point(100, 100), new Point(400, 300), new Point(150, 500), new Point(700, 200) })
                coords.Add(Activator.CreateInstance(coordinate, V(p.X / 2.0, 1000 - p.Y / 2.0, 0), p, V(p.X / 2.0, 1000 - p.Y / 2.0, 50)));
            wizard.GetType().GetMethod("ComputeCalibration", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wizard, null);
        }

        [Fact]
        public void DisplayCalibrationAppliesTheCornersTheWizardsFindFromKnownPoints()
        {
            ProximitySpace space = new ProximitySpace();
            DisplayPlane display = space.GetDisplay("Board");
            space.BeginUpdate();
            ((PointerDecorator)space.GetPresence("Pen").GetDecorator(typeof(PointerDecorator)))
                .Update(new DecoratorUpdateArgs(null, 1, true, true), "Tip", V(0, 0, 50), V(0, 0, -1));
            space.EndUpdate();

            // kind 0 and 1 select each wizard in turn, and both must find the same corners.
            for (int kind = 0; kind < 2; kind++)
            {
                DisplayCalibrationPanel panel = new DisplayCalibrationPanel(display);
                // The only pointer is Pen's Tip, set up above.
                Net.Field<ComboBox>(panel, "pointers").SelectedIndex = 0;
                Net.Field<ComboBox>(panel, "wizards").SelectedIndex = kind;
                panel.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);
                Form wizard = Net.Field<Form>(panel, "wizard");
                // The corners are first set to unrelated values, so the checks pass only if the
                // wizard writes new ones.
                display.SetCorners(V(9, 9, 9), V(10, 9, 9), V(9, 8, 9));
                Touch(wizard);
                // Pixel (0,0) lies at (0,1000,0) by the board rule. The x axis spans the wizard's
                // client width at half a unit per pixel, and the y axis runs downward.
                Near(V(0, 1000, 0), display.Plane.Point);
                Near(V(wizard.ClientRectangle.Width / 2.0, 0, 0), display.Plane.XAxis);
                Near(V(0, -wizard.ClientRectangle.Height / 2.0, 0), display.Plane.YAxis);
                wizard.Dispose();
            }
        }

        [Fact]
        public void MovingTurnsAboutTheUpAxisThroughTheLocationAndCancelLeavesItAlone()
        {
            ProximitySpace space = new ProximitySpace();
            Volume table = space.GetVolume("Table");
            table.Wireframe.AddVertex(V(1, 0, 0));
            table.Wireframe.AddVertex(V(3, 0, 0));
            // The table's location starts at (2,0,0), the centre of its two vertices.
            RepositionTask panel = new RepositionTask(table);
            // The move is an offset, so (2,0,0) becomes (2,5,0). The 90 degree turn about the up
            // axis through it takes vertex (1,0,0), offset (-1,0,0), to offset (0,0,1).
            Net.Field<CaptureInput>(panel, "move").SetValue(V(0, 5, 0), true);
            Net.Field<NumericUpDown>(panel, "turn").Value = 90;
            Press(panel, "OK");
            Near(V(2, 5, 0), table.Location);
            Near(V(2, 5, 1), table.Wireframe.Vertices[0]);

            CaptureDevice camera = space.GetDevice("Camera");
            panel = new RepositionTask(camera);
            Net.Field<CaptureInput>(panel, "move").SetValue(V(1, 0, 0), true);
            // Cancel leaves the camera where it was, even though a move was captured.
            Assert.Equal(DialogResult.Cancel, Press(panel, "Cancel"));
            Near(V(0, 0, 0), camera.Location);
        }

        [Fact]
        public void AVolumeIsDefinedByItsCapturedPoints()
        {
            Volume volume = new ProximitySpace().GetVolume("Zone");
            FixedVolumeTaskPanel panel = new FixedVolumeTaskPanel(volume);
            Assert.True(volume.IsDefining);
            CaptureInput point = Net.Field<CaptureInput>(panel, "point");
            foreach (Vector3 v in new[] { V(0, 0, 0), V(2, 0, 0), V(2, 0, 2), V(0, 0, 2) })
            {
                point.SetValue(v, false);
                // The Add Point button sits in the panel's first child control, not on the panel
                // itself.
                foreach (Control c in panel.Controls[0].Controls)
                    if (c.Text == "Add Point") ((Button)c).PerformClick();
            }
            Press(panel, "OK");
            Assert.False(volume.IsDefining);
            // Four captured points give four vertices and two polygons, and the location is their
            // centre (1,0,1).
            Assert.Equal(4, volume.Wireframe.VertexCount);
            Assert.Equal(2, System.Linq.Enumerable.Count(volume.Wireframe.Polygons));
            Near(V(1, 0, 1), volume.Location);
        }

        [Fact]
        public void DeviceCalibrationPlacesTheDeviceFacingThePoint()
        {
            CaptureDevice camera = new ProximitySpace().GetDevice("Camera");
            CaptureDeviceTaskPanel panel = new CaptureDeviceTaskPanel(camera);
            // Placed at (0,2,0) facing (5,2,0), the device's local z axis becomes the unit
            // direction (1,0,0) and its up axis stays (0,1,0).
            Net.Field<CaptureInput>(panel, "position").SetValue(V(0, 2, 0), true);
            Net.Field<CaptureInput>(panel, "facing").SetValue(V(5, 2, 0), true);
            Press(panel, "OK");
            Near(V(0, 2, 0), camera.Location);
            Near(V(1, 0, 0), camera.LocalTransform.Apply(V(0, 0, 1), true));
            Near(V(0, 1, 0), camera.LocalTransform.Apply(V(0, 1, 0), true));
        }
    }
}
