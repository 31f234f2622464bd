/*
 * Checks that a ProximityClientConnection mirrors over loopback the space published by a
 * ProximityServerConnection. Move does what a module update does on the server: it changes a
 * presence's location and pointer decorators between BeginUpdate and EndUpdate, then calls
 * Publish. LocationOf reads the mirrored side and returns (-1,-1,-1) while the presence or its
 * location is missing, so WaitFor can poll it until the expected value arrives.
 */
using System.Drawing;
using System.Linq;
using ProximityToolkit.Networking;
using ProximityToolkit.Presence;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class SpaceMirrorTests
    {
        private static Vector3 V(double x, double y, double z) { return new Vector3(x, y, z); }

        // The server's side of a module update: a presence with a location and a pointer.
        private static void Move(ProximitySpace space, Vector3 at)
        {
            space.BeginUpdate();
            TrackedPresence hat = space.GetPresence("Hat");
            DecoratorUpdateArgs args = new DecoratorUpdateArgs(null, 1, true, true);
            ((LocationDecorator)hat.GetDecorator(typeof(LocationDecorator))).Update(args, at);
            ((PointerDecorator)hat.GetDecorator(typeof(PointerDecorator))).Update(args, "Front", at, V(0, 0, -1));
            space.EndUpdate();
            // Publishing after EndUpdate sends the completed update to connected clients.
            space.Publish();
        }

        private static Vector3 LocationOf(ProximitySpace space, string name)
        {
            TrackedPresence p = space.Presences.FirstOrDefault(x => x.Name == name);
            // GetRelationInterface can return null when there is no location, and the check below
            // turns that into (-1,-1,-1).
            ILocatable l = p == null ? null : (ILocatable)p.GetRelationInterface("ILocatable");
            return l == null ? V(-1, -1, -1) : l.Location;
        }

        [Fact]
        public void AClientMirrorsTheServersSpaceAndIsToldOfEachUpdate()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection server = new ProximityServerConnection())
            using (ProximityClientConnection client = new ProximityClientConnection())
            {
                DisplayPlane wall = server.Space.GetDisplay("Wall");
                // The wall's corners are top-left (0,1000), top-right (2000,1000) and bottom-left
                // (0,0): 2000 by 1000 units, shown as 1920 by 1080 pixels.
                wall.SetCorners(V(0, 1000, 0), V(2000, 1000, 0), V(0, 0, 0));
                wall.DisplayBounds = new Rectangle(0, 0, 1920, 1080);
                // One move before Start and one after. The client must end up with the later
                // value.
                Move(server.Space, V(1, 2, 3));
                Assert.True(server.Start(Net.Ip, port, true));
                Move(server.Space, V(500, 750, 100));

                // GetSpace is called before Start, so the mirror and its handlers exist when the
                // first data arrives.
                ProximitySpace mirror = client.GetSpace();
                Log log = new Log();
                client.SpaceAdded += s => log.Add("space " + s.Name);
                mirror.PresenceAdded += (s, p) => p.DataUpdated += x => log.Add("updated " + x.Name);
                mirror.PresenceRemoved += (s, p) => log.Add("removed " + p.Name);
                Assert.True(client.Start(Net.Ip, port, true));

                Assert.True(log.Has("space Room"));
                Assert.True(Net.WaitFor(() => LocationOf(mirror, "Hat") == V(500, 750, 100)));
                TrackedPresence hat = mirror.GetPresence("Hat");
                Assert.True(hat.IsEmbodied);
                // The pointer's key may come in after the location's.
                IDirectable front = null;
                Assert.True(Net.WaitFor(() => (front = (IDirectable)hat.GetRelationInterface("IDirectable")) != null));
                Assert.Equal("Front", front.Name);
                Assert.True(Net.WaitFor(() => front.Location == V(500, 750, 100)));
                Assert.Equal(V(0, 0, -1), front.Direction);
                Assert.True(Net.WaitFor(() => mirror.HasDisplay("Wall") && mirror.GetDisplay("Wall").DisplayBounds.Width == 1920));
                PointerArgs pointing = new PointerArgs(front, mirror.GetDisplay("Wall"));
                // Pointing along -z from (500,750,100) hits the wall at (500,750). That gives x =
                // 500/2000 of 1920 = 480, and y from the top = (1000-750)/1000 of 1080 = 270.
                Assert.Equal(new Point(480, 270), pointing.DisplayCoordinates.Value);

                Volume desk = server.Space.GetVolume("Desk");
                // A triangular volume added after the client connected. It reaches the mirror with
                // the next publish.
                foreach (Vector3 v in new[] { V(0, 0, 0), V(1000, 0, 0), V(0, 0, 500) }) desk.Wireframe.AddVertex(v);
                desk.Wireframe.AddPolygon(new Wireframe.Polygon { Corners = new[] { 0, 1, 2 } });
                Move(server.Space, V(7, 8, 9));
                Assert.True(Net.WaitFor(() => LocationOf(mirror, "Hat") == V(7, 8, 9)));
                Assert.True(Net.WaitFor(() => mirror.HasVolume("Desk") && mirror.GetVolume("Desk").Wireframe.VertexCount == 3));
                Assert.Equal(desk.Wireframe.Vertices, mirror.GetVolume("Desk").Wireframe.Vertices);
                Assert.Equal(new[] { 0, 1, 2 }, mirror.GetVolume("Desk").Wireframe.Polygons.Single().Corners);
                Assert.True(log.Has("updated Hat"));

                // Removing the presence on the server must raise PresenceRemoved on the mirror and
                // leave it with no presences.
                server.Space.RemovePresence("Hat");
                Assert.True(log.Has("removed Hat"));
                Assert.Empty(mirror.Presences);
            }
        }

        [Fact]
        public void ARecordingOfLiveUpdatesPlayedBackReachesTheClient()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection server = new ProximityServerConnection())
            using (ProximityClientConnection client = new ProximityClientConnection())
            {
                server.Start(Net.Ip, port, true);
                ProximitySpace mirror = client.GetSpace();
                client.Start(Net.Ip, port, true);

                // Two moves are recorded. The third live move, to (3,0,0), is not.
                server.Session.BeginRecording();
                Move(server.Space, V(1, 0, 0));
                Move(server.Space, V(2, 0, 0));
                server.Session.EndRecording();
                Move(server.Space, V(3, 0, 0));
                Assert.True(Net.WaitFor(() => LocationOf(mirror, "Hat") == V(3, 0, 0)));

                Log log = new Log();
                server.Session.PlaybackFinished += (s, e) => log.Add("finished");
                server.Session.BeginPlayback();
                // A live move made during playback is not applied, so the mirror ends at the last
                // recorded value (2,0,0) and not at (4,0,0).
                Move(server.Space, V(4, 0, 0));
                Assert.True(log.Has("finished"));
                Assert.True(Net.WaitFor(() => LocationOf(mirror, "Hat") == V(2, 0, 0)));
            }
        }
    }
}
