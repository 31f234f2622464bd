/*
 * Tests of how modules drive tracked presences in a ProximitySpace and how the space reports what
 * follows. PenModule writes one presence with a location, a marker and a pointer, and Cycle wraps
 * a set of module updates in one BeginUpdate/EndUpdate pass. Later tests build pointing, location,
 * direction and motion relations from those presences, a wall display and collision volumes. The
 * remaining tests check module settings strings, the XML form of a room and dependencies between
 * module requests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using ProximityToolkit.Module;
using ProximityToolkit.Presence;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class PresenceTests
    {
        private static Vector3 V(double x, double y, double z) { return new Vector3(x, y, z); }

        /// <summary>A module as a module author writes one: one presence with a pen.</summary>
        private class PenModule : ProximityInputModule
        {
            /// <summary>
            /// By default the tip is at the origin and aims along −z. The confidence of 0.9 is
            /// handed to every decorator update.
            /// </summary>
            public Vector3 Tip = new Vector3(0, 0, 0), Aim = new Vector3(0, 0, -1);
            public float Confidence = 0.9f;
            public bool Gone;

            public override string FriendlyName { get { return "Pen"; } }

            protected override void OnInitialize()
            {
                DefineSetting("port", "800");
            }

            protected override void OnUpdate(ProximitySpace space)
            {
                // While Gone is set, the module flags the presence for removal instead of updating
                // it.
                if (Gone) { FlagRemoval("Pen"); return; }
                TrackedPresence p = space.GetPresence("Pen");
                p.AddSource(this);
                // The two true flags are passed unchanged to each decorator. Confidence is what
                // the refusal test compares between two sources.
                DecoratorUpdateArgs args = new DecoratorUpdateArgs(this, Confidence, true, true);
                ((LocationDecorator)p.GetDecorator(typeof(LocationDecorator))).Update(args, Tip);
                ((MarkerDecorator)p.GetDecorator(typeof(MarkerDecorator))).Update(args, "Tip", Tip);
                ((PointerDecorator)p.GetDecorator(typeof(PointerDecorator))).Update(args, "Front", Tip, Aim);
            }

            /// <summary>
            /// Set writes through Settings, which raises ModuleSettingUpdated in the settings test.
            /// </summary>
            public void Set(string key, string value) { Settings[key] = value; }
        }

        /// <summary>
        /// All module writes happen between BeginUpdate and EndUpdate, and the space reports its
        /// events per pass, with one DataUpdated after the presence events.
        /// </summary>
        private static void Cycle(ProximitySpace space, params ProximityInputModule[] modules)
        {
            space.BeginUpdate();
            foreach (ProximityInputModule m in modules) m.Update(space);
            space.EndUpdate();
        }

        [Fact]
        public void AModuleUpdatesAPresenceThroughItsDecoratorsAndTheSpaceReportsIt()
        {
            ProximitySpace space = new ProximitySpace();
            List<string> seen = new List<string>();
            space.PresenceAdded += (s, p) => seen.Add("added " + p.Name);
            space.PresenceUpdated += (s, p) => seen.Add("updated " + p.Name);
            space.PresenceRemoved += (s, p) => seen.Add("removed " + p.Name);
            space.DataUpdated += p => seen.Add("space");
            PenModule pen = new PenModule();

            pen.Tip = V(1, 2, 3);
            Cycle(space, pen);
            pen.Tip = V(1, 2, 5);
            Cycle(space, pen);
            // The first pass adds Pen and then updates it. Each pass ends with exactly one
            // "space".
            Assert.Equal(new[] { "added Pen", "updated Pen", "space", "updated Pen", "space" }, seen.ToArray());

            TrackedPresence presence = space.GetPresence("Pen");
            LocationDecorator loc = (LocationDecorator)presence.GetDecorator(typeof(LocationDecorator));
            GeometryTests.Near(V(1, 2, 5), loc.Location);
            // The tip moved from z = 3 to z = 5 in one pass, so the velocity is (0,0,2) per
            // update.
            GeometryTests.Near(V(0, 0, 2), loc.Velocity);
            // The marker was stored as "Tip" and is found as "tip", so marker names match
            // regardless of case.
            GeometryTests.Near(V(1, 2, 5), ((PresenceMarker)((MarkerDecorator)presence.GetDecorator(typeof(MarkerDecorator))).GetMarker("tip")).Location);
            // The location decorator itself serves as the presence's ILocatable, and the pointer
            // decorator gives exactly one IDirectable.
            Assert.Same(loc, presence.GetRelationInterface("ILocatable"));
            Assert.Single(presence.GetRelationInterfaces("IDirectable"));

            // A second source of lower confidence is refused in the same cycle.
            PenModule weak = new PenModule { Tip = V(9, 9, 9), Confidence = 0.5f };
            pen.Tip = V(1, 2, 6);
            // Both sources write in the same pass, but the second one at 0.5 confidence is refused
            // in favour of the pen's 0.9, so the location stays (1,2,6).
            Cycle(space, pen, weak);
            GeometryTests.Near(V(1, 2, 6), loc.Location);

            pen.Gone = true;
            Cycle(space, pen);
            // "removed Pen" is second to last because the pass still ends with "space".
            Assert.Equal("removed Pen", seen[seen.Count - 2]);
            Assert.Empty(space.Presences);
        }

        [Fact]
        public void ModuleSettingsAreReadFromTheStoredStringAndReportedWhenChanged()
        {
            PenModule pen = new PenModule();
            ModuleSettings other = new ModuleSettings(new PenModule());
            // The stored string holds one segment per module, separated by "|", each in the form
            // ID(key=value;…). The pen takes only its own segment and ignores the other module's.
            // Its values are percent-escaped: %3A is ':', %5C is '\' and %3B is ';', so the path
            // may hold a semicolon. Port 801 overrides the default of 800.
            pen.Initialize("|" + other + "|" + pen.ID + "(port=801;path=C%3A%5Cvsk%3Bx)");
            Assert.Equal("801", pen.Settings["port"]);
            Assert.Equal("C:\\vsk;x", pen.Settings["path"]);
            // A key that was never defined or saved reads as "".
            Assert.Equal("", pen.Settings["missing"]);

            ModuleSettingUpdatedEventArgs raised = null;
            pen.ModuleSettingUpdated += (s, e) => raised = e;
            pen.Set("port", "900");
            Assert.Equal("900", raised.Value);
            PenModule reloaded = new PenModule();
            // Each new PenModule has its own ID, so the saved string only matches reloaded after
            // the ID is swapped. The escaped path then comes back unchanged.
            reloaded.Initialize(pen.Settings.ToString().Replace(pen.ID.ToString(), reloaded.ID.ToString()));
            Assert.Equal("900", reloaded.Settings["port"]);
            Assert.Equal("C:\\vsk;x", reloaded.Settings["path"]);
        }

        private static DisplayPlane Screen(ProximitySpace space)
        {
            // GetDisplay creates the display on first use. The same name later finds it again,
            // matched regardless of case.
            DisplayPlane display = space.GetDisplay("Wall");
            // 2000 wide and 1000 high, top left at (0, 1000, 0), facing +Z.
            display.SetCorners(V(0, 1000, 0), V(2000, 1000, 0), V(0, 0, 0));
            // The screen is 1920 × 1080 pixels and starts at x = 100 on the desktop.
            display.DisplayBounds = new Rectangle(100, 0, 1920, 1080);
            return display;
        }

        [Fact]
        public void PointingAtADisplayGivesTheScreenPointAndAwayGivesNone()
        {
            ProximitySpace space = new ProximitySpace();
            DisplayPlane display = Screen(space);
            PenModule pen = new PenModule { Tip = V(500, 750, 100), Aim = V(0, 0, -1) };
            Cycle(space, pen);
            TrackedPresence presence = space.GetPresence("Pen");

            PointingRelationEventArgs pointing = new PointingRelationEventArgs(presence, display);
            Assert.Equal(1, pointing.Count);
            Assert.True(pointing.ContainsKey("Front"));
            PointerArgs at = pointing["front"];
            Assert.True(at.PointsAt);
            // The tip (500, 750) lies a quarter of the way across the 2000-wide plane and a
            // quarter of the way down from the top edge at 1000. That gives 100 + 0.25 × 1920 =
            // 580 and 0.25 × 1080 = 270. The tip is 100 from the plane and hits it straight on at
            // 90°.
            Assert.Equal(new Point(100 + 480, 270), at.DisplayCoordinates.Value);
            Assert.Equal(100, at.Distance, 6);
            Assert.Equal(90, at.IntersectAngle.Degrees, 6);
            Assert.False(at.IsTouching);
            ((PresencePointer)((PointerDecorator)presence.GetDecorator(typeof(PointerDecorator))).GetPointer("front")).TouchDistance = 150;
            Assert.True(new PointerArgs((IDirectable)presence.GetRelationInterface("IDirectable"), display).IsTouching);

            pen.Aim = V(1, 0, -1);
            Cycle(space, pen);
            // Aiming along (1,0,−1) meets the plane at 45°.
            Assert.Equal(45, new PointingRelationEventArgs(presence, display)[0].IntersectAngle.Degrees, 6);

            pen.Aim = V(0, 0, 1);
            Cycle(space, pen);
            // Aiming along +z leads away from the plane, so there is no hit and no screen point.
            PointerArgs away = new PointingRelationEventArgs(presence, display)[0];
            Assert.False(away.PointsAt);
            Assert.Null(away.DisplayCoordinates);

            ProximityEventArgs relation = new ProximityEventArgs(new RelationPair(presence, display), RelationType.Pointing | RelationType.Location);
            // The relation keeps just the flags it was given, and the Pointing part is filled
            // because Pointing is among them.
            Assert.Equal(RelationType.Pointing | RelationType.Location, relation.Relation);
            Assert.NotNull(relation.Pointing);
        }

        [Fact]
        public void RelationsBetweenTwoPresences()
        {
            ProximitySpace space = new ProximitySpace();
            PenModule a = new PenModule { Tip = V(0, 0, 0), Aim = V(1, 0, 0) };
            Cycle(space, a);
            TrackedPresence pa = space.GetPresence("Pen");
            TrackedPresence pb = space.GetPresence("Other");
            space.BeginUpdate();
            // Other is written with a source already present in this pass and full confidence.
            DecoratorUpdateArgs args = new DecoratorUpdateArgs(a, 1, true, true);
            ((LocationDecorator)pb.GetDecorator(typeof(LocationDecorator))).Update(args, V(4, 3, 0));
            ((PointerDecorator)pb.GetDecorator(typeof(PointerDecorator))).Update(args, "Nose", V(4, 3, 0), V(0, -1, 0));
            space.EndUpdate();

            ProximityEventArgs rel = new ProximityEventArgs(new RelationPair(pa, pb), RelationType.All);
            // RelationType.All yields only the four relations these two presences support. The
            // distance is 5 from the 3-4-5 triangle, DistanceX is 0 − 4 = −4, and the incline is
            // atan(3/4) ≈ 36.87°.
            Assert.Equal(RelationType.Location | RelationType.Direction | RelationType.Pointing | RelationType.Collision, rel.Relation);
            Assert.Equal(5, rel.Location.Distance, 9);
            Assert.Equal(-4, rel.Location.DistanceX, 9);
            Assert.Equal(36.87, rel.Location.InclineAtoB.Degrees, 2);
            // A aims along +x and B along −y, which is a right angle, and B's nose does not face
            // A.
            Assert.True(rel.Direction.Purpendicular);
            Assert.False(rel.Direction.ATowardsB);

            // Pointing at a presence's volume is measured along the pointer to its surface.
            pb.ModelCollisionVolume = new ProximityToolkit.Collision.Sphere(null, V(0, 0, 0), 2);
            pb.LocalTransform = Matrix.Translation(V(4, 3, 0));
            a.Aim = V(4, 3, 0);
            Cycle(space, a);
            PointerArgs aimed = new PointingRelationEventArgs(pa, pb)["front"];
            Assert.Equal(3, aimed.Distance, 9);
            Assert.True(aimed.PointsAt);
            // Aimed straight back, the pointer no longer points toward B.
            a.Aim = V(-4, -3, 0);
            Cycle(space, a);
            Assert.False(new PointingRelationEventArgs(pa, pb)["front"].PointsToward);
        }

        private class Mover : IMovable
        {
            public Vector3 Location { get; set; }
            public Vector3 Velocity { get; set; }
            public Vector3 Acceleration { get; set; }
        }

        [Fact]
        public void MotionAtRightAnglesIsPerpendicularAndHeadOnIsNot()
        {
            Mover east = new Mover { Velocity = V(2, 0, 0) };
            // East moves along +x. A body ahead moving along +y crosses at a right angle, while
            // one coming straight back along −x meets it head-on.
            Assert.True(new MotionEventArgs(east, new Mover { Location = V(5, 0, 0), Velocity = V(0, 2, 0) }).Purpendicular);
            Assert.False(new MotionEventArgs(east, new Mover { Location = V(5, 0, 0), Velocity = V(-2, 0, 0) }).Purpendicular);
        }

        [Fact]
        public void RoomRoundTripsThroughXmlWithItsDisplaysVolumesAndDevices()
        {
            ProximitySpace space = new ProximitySpace();
            space.AbsUp = V(0, 0, 1);
            Screen(space).DisplayBounds = new Rectangle(0, 0, 800, 600);
            Volume table = space.GetVolume("Table");
            table.Wireframe.AddVertex(V(0, 0, 0));
            table.Wireframe.AddVertex(V(2, 0, 0));
            table.Wireframe.AddVertex(V(0, 2, 0));
            table.Wireframe.AddPolygon(new Wireframe.Polygon { Corners = new[] { 0, 1, 2 } });
            space.GetDevice("Camera").LocalTransform = Matrix.Translation(V(5, 6, 7));

            XmlDocument xml = new XmlDocument();
            // The scheme XML is copied through its text so that the copy shares no nodes with the
            // source.
            xml.LoadXml(space.ToSchemeXML().OuterXml);
            ProximitySpace copy = new ProximitySpace();
            copy.FromXML(xml);

            GeometryTests.Near(V(0, 0, 1), copy.AbsUp);
            DisplayPlane wall = copy.GetDisplay("wall");
            // The wall's location is the centre of its corners, (1000, 500, 0). The table's
            // location is the centroid of its triangle, ((0+2+0)/3, (0+0+2)/3, 0) = (2/3, 2/3, 0).
            GeometryTests.Near(V(1000, 500, 0), wall.Location);
            Assert.Equal(new Rectangle(0, 0, 800, 600), wall.DisplayBounds);
            Assert.Equal(3, copy.GetVolume("Table").Wireframe.VertexCount);
            GeometryTests.Near(V(2 / 3.0, 2 / 3.0, 0), copy.GetVolume("Table").Location);
            GeometryTests.Near(V(5, 6, 7), copy.GetDevice("Camera").Location);

            XmlDocument room = space.ToXML();
            // The room form from ToXML has no "model" element at its root.
            Assert.Null(room.DocumentElement["model"]);
            // Loading a volume's XML into a display throws.
            Assert.Throws<System.Exception>(() => copy.GetDisplay("wall").FromXML(table.ToXML()));
        }

        private class Problem : ModuleRequest
        {
            public Problem(ModuleRequest dependency) : base(null, "label", "text", ModuleRequestSeverity.Problem, dependency) { }
            /// <summary>
            /// Problem completes as soon as it is activated and has no module.
            /// </summary>
            protected override void OnActivated() { SignalCompleted(); }
        }

        [Fact]
        public void ARequestThatDependsOnAnotherIsFreedWhenThatOneIsFixed()
        {
            Problem first = new Problem(null);
            Problem second = new Problem(first);
            // The second request depends on the first. Once the first completes, the second is
            // free, and adding the completed request again does not make it dependent.
            Assert.True(second.IsDependent);
            first.Activate();
            Assert.True(first.IsComplete);
            Assert.False(second.IsDependent);
            second.AddDependency(first);
            Assert.False(second.IsDependent);
        }
    }
}
