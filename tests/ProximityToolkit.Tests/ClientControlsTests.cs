/*
 * Runs the client-side presence controls end to end against a ProximityServerConnection started in
 * the same process on a free port. Each test serves a space with one display plane (Serve) and
 * registers PresenceControl or RelationControl objects with a PresenceManager. It then moves
 * presences through their location and pointer decorators (Move) and polls with Net.Pump until the
 * handlers have written the expected lines into a Log. Every start goes through Bounded, because a
 * start can sit in an embodiment dialog until its presence appears. Every test ends in Stop. The
 * presence is moved either before Start or from another thread while Start waits.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ProximityPaint;
using ProximityToolkit.Networking;
using ProximityToolkit.Presence;
using ProximityToolkit.UI;
using Xunit;

namespace ProximityToolkit.Tests
{
    // The controls share one static client connection, so these tests run one after another.
    public class ClientControlsTests
    {
        private static Vector3 V(double x, double y, double z) { return new Vector3(x, y, z); }

        // A board 2000 x 1000 in the plane z = 0, facing +z, shown on 1920 x 1080 pixels. The
        // space is published before a client comes: the client's keys of an earlier server that
        // this one lacks are removed, and without the space's key the client's default space
        // would go with them.
        private static ProximityServerConnection Serve(int port, string board)
        {
            ProximityServerConnection server = new ProximityServerConnection();
            DisplayPlane d = server.Space.GetDisplay(board);
            // The corners act as top-left, top-right and bottom-left, going by the pixel the
            // relation test expects: y = 1000 is the board's top row and x = 0 its left edge.
            d.SetCorners(V(0, 1000, 0), V(2000, 1000, 0), V(0, 0, 0));
            d.DisplayBounds = new Rectangle(0, 0, 1920, 1080);
            // The server has to be listening before the space is published and before any manager
            // starts; the test fails here if Start reports false.
            Assert.True(server.Start(Net.Ip, port, true));
            server.Space.Publish();
            return server;
        }

        private static PresenceManager Manager(int port)
        {
            PresenceManager manager = new PresenceManager();
            // Every manager built here aims at loopback on the test's port; only the paint form's
            // manager is pointed at the server through its ServerPort setting instead.
            manager.IP = System.Net.IPAddress.Loopback;
            manager.Port = port;
            return manager;
        }

        private static PresenceControl Control(PresenceManager manager, string name, PresenceType type)
        {
            PresenceControl control = new PresenceControl();
            control.PresenceName = name;
            control.PresenceType = type;
            manager.Controls.Add(control);
            return control;
        }

        // A module-style update: the presence at the point, its pointers "Forward" (towards the
        // board) and "Backward".
        private static void Move(ProximitySpace space, string name, Vector3 at)
        {
            space.BeginUpdate();
            TrackedPresence p = space.GetPresence(name);
            DecoratorUpdateArgs args = new DecoratorUpdateArgs(null, 1, true, true);
            ((LocationDecorator)p.GetDecorator(typeof(LocationDecorator))).Update(args, at);
            ((PointerDecorator)p.GetDecorator(typeof(PointerDecorator))).Update(args, "Forward", at, V(0, 0, -1));
            ((PointerDecorator)p.GetDecorator(typeof(PointerDecorator))).Update(args, "Backward", at, V(0, 0, 1));
            space.EndUpdate();
            // Move returns once the update is published, but the handlers fire later, which is why
            // every check after a Move polls through Net.Pump.
            space.Publish();
        }

        // Stopping waits for the network's thread, which may wait for this one.
        private static void Stop(PresenceManager manager)
        {
            Thread stop = new Thread(() => manager.Stop(true));
            stop.Start();
            // The test thread polls instead of joining the stop thread, so it is never blocked on
            // it; the assertion fails if Pump returns false while the stop thread is still alive.
            Assert.True(Net.Pump(() => !stop.IsAlive));
        }

        // Runs a start whose embodiment dialog is cancelled if it still waits after 10 s.
        private static T Bounded<T>(Func<T> start)
        {
            using (System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer())
            {
                // A System.Windows.Forms.Timer ticks on this thread's message loop, so the
                // watchdog fires only while start keeps messages flowing, as it must while its
                // dialog is open. The using ends the watchdog when start returns, so later dialogs
                // are left alone.
                watchdog.Interval = 10000;
                watchdog.Tick += (s, e) =>
                {
                    // The open dialogs are copied with ToList first, because cancelling one can
                    // change Application.OpenForms during the loop.
                    foreach (EmbodimentDialog d in Application.OpenForms.OfType<EmbodimentDialog>().ToList())
                        d.DialogResult = DialogResult.Cancel;
                };
                watchdog.Start();
                return start();
            }
        }

        [Fact]
        public void APresenceControlWaitsForItsPresenceAndRaisesItsUpdates()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection server = Serve(port, "Wall"))
            using (PresenceManager manager = Manager(port))
            {
                PresenceControl hand = Control(manager, "Hand", PresenceType.Embodiment);
                Log log = new Log();
                hand.OnLocationUpdated += (p, l) => log.Add("location " + p.Name + " " + l.Location);
                hand.OnDirectionUpdated += (p, d) => log.Add("direction " + d.Location);
                hand.OnUpdated += (p, a) => log.Add("updated " + a.Relation);
                manager.OnStarted += (s, e) => log.Add("started");

                try
                {
                    // The dialog waits until the hand is there.
                    new Thread(() => { Thread.Sleep(300); Move(server.Space, "Hand", V(1, 2, 3)); }).Start();
                    Assert.True(Bounded(manager.Start));
                    Assert.True(hand.IsReady);
                    // OnStarted fires exactly once even though the start had to wait for the
                    // presence.
                    Assert.Equal(1, log.Count("started"));

                    Move(server.Space, "Hand", V(4, 5, 6));
                    // A single move raises three events in this order: location, direction, and a
                    // combined update whose Relation names both changes. The direction's Location
                    // equals the moved point.
                    string[] last = { "location Hand " + V(4, 5, 6), "direction " + V(4, 5, 6), "updated Location, Direction" };
                    // Only the last three lines are compared, because the first move's events may
                    // also be in the log; Pump retries until they match.
                    Assert.True(Net.Pump(() => log.Lines.Length >= 3 && log.Lines.Skip(log.Lines.Length - 3).SequenceEqual(last)));
                    Assert.Equal(V(4, 5, 6), hand.ProxemicLocation.Location);
                }
                finally { Stop(manager); }
            }
        }

        [Fact]
        public void APresenceThatLeavesIsWaitedForInTheDialogAndFollowedAgainWhenItIsBack()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection server = Serve(port, "Wall"))
            using (PresenceManager manager = Manager(port))
            using (System.Windows.Forms.Timer back = new System.Windows.Forms.Timer())
            {
                PresenceControl hand = Control(manager, "Hand", PresenceType.Embodiment);
                Log log = new Log();
                hand.StatusChanged += (s, e) => log.Add("ready " + hand.IsReady);
                hand.OnLocationUpdated += (p, l) => log.Add("location " + l.Location);
                // The hand comes back while the embodiment dialog waits for it.
                back.Interval = 100;
                back.Tick += (s, e) =>
                {
                    if (!Application.OpenForms.OfType<EmbodimentDialog>().Any()) return;
                    back.Stop();
                    log.Add("dialog");
                    Move(server.Space, "Hand", V(4, 5, 6));
                };

                try
                {
                    Move(server.Space, "Hand", V(1, 2, 3));
                    Assert.True(Bounded(manager.Start));
                    PresenceBase first = hand.Presence;
                    back.Start();
                    // Removing the presence drops the control's readiness and, going by the
                    // expected lines, brings the dialog back while the hand is gone.
                    server.Space.RemovePresence("Hand");
                    // The poll goes through Bounded because the dialog opens while Pump runs
                    // messages, so the watchdog can close it if the hand never returns. Success
                    // needs both the new location and a ready manager.
                    Assert.True(Bounded(() => Net.Pump(() => log.Lines.Contains("location " + V(4, 5, 6)) && manager.IsReady)));
                    // The presence object held before the removal stays disembodied even though
                    // the control is ready again.
                    Assert.False(first.IsEmbodied);
                    Assert.True(hand.IsReady);
                    string[] status = { "ready False", "dialog", "ready True" };
                    // Lines before the first "ready False" and all location lines are dropped,
                    // leaving the status changes in order with the dialog between them.
                    Assert.Equal(status, log.Lines.SkipWhile(l => l != status[0]).Where(l => !l.StartsWith("location")));
                }
                finally { Stop(manager); }
            }
        }

        [Fact]
        public void AStoppedManagerIsNoLongerStartedAndADisposedOneHearsNoMore()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection server = Serve(port, "Wall"))
            using (PresenceManager manager = Manager(port))
            {
                Control(manager, "Hand", PresenceType.Embodiment);
                Log log = new Log();
                manager.OnStopped += (s, e) => log.Add("stopped");
                // This manager is never started and is disposed at once, so none of its handlers
                // may add to the log.
                PresenceManager gone = new PresenceManager();
                gone.OnStarted += (s, e) => log.Add("gone started");
                gone.OnStopped += (s, e) => log.Add("gone stopped");
                gone.Dispose();

                Move(server.Space, "Hand", V(1, 2, 3));
                try { Assert.True(Bounded(manager.Start)); }
                finally { Stop(manager); }
                // After Stop the manager is neither started nor ready. The log holds exactly one
                // "stopped": the stopped manager raised OnStopped once, and the disposed one
                // raised nothing.
                Assert.False(manager.IsStarted);
                Assert.False(manager.IsReady);
                Assert.Equal(new[] { "stopped" }, log.Lines);
            }
        }

        [Fact]
        public void ARelationControlReportsWhereAPencilPointsOnADisplay()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection server = Serve(port, "Board"))
            using (PresenceManager manager = Manager(port))
            {
                RelationControl relation = new RelationControl();
                relation.A = Control(manager, "Wand", PresenceType.Embodiment);
                relation.B = Control(manager, "Board", PresenceType.Display);
                relation.Monitor = RelationType.Touch;
                manager.Controls.Add(relation);
                Log log = new Log();
                relation.OnPointingUpdated += a =>
                {
                    PointerArgs f = a["Forward"];
                    log.Add(f == null ? "none" : f.PointsAt ? "at " + f.DisplayCoordinates.Value
                        : f.PointsToward && f.DisplayCoordinates == null ? "beside" : "away");
                };
                relation.OnUpdated += a => log.Add("updated " + a.Relation);

                try
                {
                    Move(server.Space, "Wand", V(0, 0, 100));
                    Assert.True(Bounded(manager.Start));
                    Move(server.Space, "Wand", V(500, 750, 100));
                    // Forward from (500, 750, 100) along -z meets the board at (500, 750, 0). That
                    // is 500/2000 of 1920 = 480 across and (1000 − 750)/1000 of 1080 = 270 down,
                    // giving (480, 270). The pointing line comes just before the relation's update
                    // line.
                    Assert.True(Net.Pump(() => log.Lines.Length > 1 && log.Lines[log.Lines.Length - 2] == "at " + new Point(480, 270)));
                    Assert.Equal("updated Proximity", log.Lines[log.Lines.Length - 1]);
                    // The expected value uses the wand's x of 500 and its distance of 100 from the
                    // board along z, and leaves its y of 750 out, giving about 509.9.
                    Assert.Equal(Math.Sqrt(500 * 500 + 100 * 100), relation.ProxemicLocation.HorizontalDistance, 6);

                    // Aiming beside the board, the wand points toward it but at no screen point.
                    Move(server.Space, "Wand", V(2500, 750, 100));
                    // At x = 2500 the forward ray meets the board's plane 500 past its right edge
                    // at 2000, so PointsToward holds while DisplayCoordinates is null.
                    Assert.True(Net.Pump(() => log.Lines[log.Lines.Length - 1] == "updated Proximity" && log.Lines[log.Lines.Length - 2] == "beside"));
                }
                finally { Stop(manager); }
            }
        }

        [Fact]
        public void ThePaintFormDrawsAStrokeWhereThePencilIsNearTheBoard()
        {
            int port = Net.FreePort();
            // ProximityPaint's Settings type is reached by reflection, and ServerPort is set on
            // its Default instance before Form1 is built, so the form's manager uses this test's
            // port.
            Type settings = typeof(Form1).Assembly.GetType("ProximityPaint.Properties.Settings");
            ((ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null))["ServerPort"] = port;
            using (ProximityServerConnection server = Serve(port, "SmartBoard"))
            {
                // Both presences exist before the form is built and sit over the board's centre
                // (1000, 500), the pencil 200 from it and the hat 500.
                Move(server.Space, "WhiteHat", V(1000, 500, 500));
                Move(server.Space, "Pencil", V(1000, 500, 200));
                // Constructing the form can wait in the embodiment dialog, so construction goes
                // through Bounded.
                using (Form1 form = Bounded(() => new Form1()))
                try
                {
                    form.Show();
                    Bitmap canvas = Net.Field<Bitmap>(form, "canvas");
                    // The board is shown on the form, so the pencil at its centre draws at the
                    // canvas's centre.
                    server.Space.GetDisplay("SmartBoard").DisplayBounds = form.RectangleToScreen(form.ClientRectangle);
                    int step = 0;
                    Assert.True(Net.Pump(() =>
                    {
                        // Each round nudges z by 0 or 1 in turn, so each published move differs
                        // from the one before. It then pumps for 0.05 before sampling the canvas,
                        // and the loop ends once the centre pixel is no longer white.
                        Move(server.Space, "WhiteHat", V(1000, 500, 500 + step % 2));
                        Move(server.Space, "Pencil", V(1000, 500, 200 + step++ % 2));
                        Net.Pump(() => false, 0.05);
                        return canvas.GetPixel(512, 300).ToArgb() != Color.White.ToArgb();
                    }));
                    // A pixel near the corner stays white, so the stroke is drawn around the
                    // pencil's point rather than over the whole canvas.
                    Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(5, 5).ToArgb());
                }
                finally { Stop(Net.Field<PresenceManager>(form, "presenceManager1")); }
            }
        }
    }
}
