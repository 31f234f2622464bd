/*
 * Checks the orbiting camera of ViewRenderMediator and the mouse and timer handling of
 * ProximitySpaceViewer. Eye positions are read from a private field, and mouse input reaches the
 * private handlers of ViewControl3D by reflection, so only the timer test needs a shown form. Each
 * test builds a fresh mediator, whose defaults are incline 60°, azimuth -45° and zoom 40.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ProximityToolkit.Visualization;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class ViewTests
    {
        const AngleUnit Deg = AngleUnit.Degrees;
        /// <summary>
        /// Private instance lookup, used for the eye field, the view and its far field, and the
        /// mouse handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        // The eye reaches only gluLookAt, which the CsGL stand-in drops, so it is read from the field.
        static Vector3 Eye(ViewRenderMediator r)
        {
            return (Vector3)typeof(ViewRenderMediator).GetField("eyepos", Private).GetValue(r);
        }

        [Fact]
        public void EyeOrbitsTheCentreByInclineAzimuthAndZoom()
        {
            ViewRenderMediator r = new ViewRenderMediator();
            // At zoom 40 and incline 60° the eye sits 40 sin 60° up, and the horizontal radius 40
            // cos 60° = 20 splits evenly between x and z at azimuth -45°, about 14.14 each.
            double level = 40 * Math.Cos(Math.PI / 3) * Math.Sqrt(0.5);
            GeometryTests.Near(new Vector3(level, 40 * Math.Sin(Math.PI / 3), level), Eye(r));

            // Incline 0 and azimuth 90 put the eye on negative z at the zoom distance.
            r.SetPerspective(new Angle(0, Deg), new Angle(90, Deg), 10);
            GeometryTests.Near(new Vector3(0, 0, -10), Eye(r));
            // The eye keeps its offset (0, 0, -10) from the new centre.
            r.Centre = new Vector3(1, 2, 3);
            GeometryTests.Near(new Vector3(1, 2, -7), Eye(r));
            r.ZoomDistance = 5;
            GeometryTests.Near(new Vector3(1, 2, -2), Eye(r));
            r.ViewIncline = new Angle(-90, Deg);
            // Incline -90 puts the eye straight below the centre, 2 - 5 = -3.
            GeometryTests.Near(new Vector3(1, -3, 3), Eye(r));
            r.ViewAzimuth = new Angle(0, Deg);
            r.ViewIncline = new Angle(0, Deg);
            GeometryTests.Near(new Vector3(6, 2, 3), Eye(r));
            // At zoom 5 the scale factor comes out as 0.005.
            Assert.Equal(0.005, r.ScaleFactor, 12);
        }

        [Fact]
        public void PerspectiveChangesRaisePerspectiveChangedAndEqualValuesDoNot()
        {
            ViewRenderMediator r = new ViewRenderMediator();
            int raised = 0;
            r.PerspectiveChanged += m => { Assert.Same(r, m); raised++; };

            r.ViewIncline = new Angle(60, Deg);
            r.ViewAzimuth = new Angle(-45, Deg);
            r.ZoomDistance = 40;
            // Assigning the values the mediator already holds raises nothing.
            Assert.Equal(0, raised);

            r.ViewIncline = new Angle(30, Deg);
            r.ViewAzimuth = new Angle(10, Deg);
            r.ZoomDistance = 20;
            r.Centre = new Vector3(1, 0, 0);
            r.SetPerspective(new Angle(30, Deg), new Angle(10, Deg), 20);
            // The four property changes and the SetPerspective call give five events in all.
            Assert.Equal(5, raised);
        }

        [Fact]
        public void ViewTurnsOnLeftDragResetsOnRightClickAndZoomsOnTheWheel()
        {
            using (ProximitySpaceViewer v = new ProximitySpaceViewer())
            {
                ViewRenderMediator r = new ViewRenderMediator();
                v.Renderer = r;
                // Handlers get a null sender, so they must read only the event arguments.
                Action<string, MouseButtons, int, int, int> send = (handler, button, x, y, delta) =>
                    typeof(ViewControl3D).GetMethod(handler, Private).Invoke(v, new object[] { null, new MouseEventArgs(button, 1, x, y, delta) });
                object view = typeof(ViewControl3D).GetField("view", Private).GetValue(v);
                // Reads the far field on each call, so later changes show up.
                Func<float> far = () => (float)view.GetType().GetField("far", Private).GetValue(view);

                send("view_MouseDown", MouseButtons.Left, 100, 100, 0);
                // Moving dx -10, dy +20 turns incline 60 to 80 and azimuth -45 to -35: one degree
                // per pixel, with azimuth running opposite to x.
                send("view_MouseMove", MouseButtons.Left, 90, 120, 0);
                Assert.Equal(80, r.ViewIncline.Degrees, 9);
                Assert.Equal(-35, r.ViewAzimuth.Degrees, 9);
                send("view_MouseMove", MouseButtons.Left, 300, 300, 0);
                // A net +200 in both axes would give incline 260, which stops at 89, while azimuth
                // goes to -245 without wrapping.
                Assert.Equal(89, r.ViewIncline.Degrees, 9);
                Assert.Equal(-245, r.ViewAzimuth.Degrees, 9);
                send("view_MouseUp", MouseButtons.Left, 300, 300, 0);
                // Once released, a move with no button leaves the angles as they were.
                send("view_MouseMove", MouseButtons.None, 0, 0, 0);
                Assert.Equal(89, r.ViewIncline.Degrees, 9);

                // A right press restores incline 60 and azimuth -45.
                send("view_MouseDown", MouseButtons.Right, 0, 0, 0);
                Assert.Equal(60, r.ViewIncline.Degrees, 9);
                Assert.Equal(-45, r.ViewAzimuth.Degrees, 9);

                send("view_MouseWheel", MouseButtons.None, 0, 0, 120);
                // Delta 120 shrinks zoom 5%, 40 to 38, and the far plane becomes three times zoom,
                // 114.
                Assert.Equal(38, r.ZoomDistance, 9);
                Assert.Equal(114, far(), 3);
                send("view_MouseWheel", MouseButtons.None, 0, 0, -240);
                // Delta -240 grows zoom 10%, 38 × 1.1 = 41.8.
                Assert.Equal(41.8, r.ZoomDistance, 9);
                r.ZoomDistance = 10;
                // The far plane follows a direct ZoomDistance change as well: 3 × 10 = 30.
                Assert.Equal(30, far(), 3);
            }
        }

        [Fact]
        public void RefreshTimerRepaintsTheView()
        {
            using (Form f = new Form())
            {
                ProximitySpaceViewer v = new ProximitySpaceViewer { Dock = DockStyle.Fill };
                f.Controls.Add(v);
                ViewRenderMediator r = new ViewRenderMediator();
                v.Renderer = r;
                int frames = 0;
                r.PreRender += m => frames++;
                f.Show();
                Application.DoEvents();
                // Frames from the first paint are set aside so only timer-driven frames count.
                int shown = frames;
                v.RefreshInterval = 20;
                // Waits up to three seconds for three more frames, pumping messages every 5 ms so
                // the timer ticks and paints run on this thread.
                for (DateTime end = DateTime.Now.AddSeconds(3); frames < shown + 3 && DateTime.Now < end; )
                { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
                Assert.True(frames >= shown + 3, "frames drawn by the timer: " + (frames - shown));
            }
        }
    }
}
