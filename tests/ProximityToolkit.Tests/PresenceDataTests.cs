/*
 * Tests of PresenceDataOutput and PresenceDataInput, which tie a tree of nodes to paths in a
 * ProximityServerConnection dictionary. An output node fills a Map through its callback and
 * publishes it under its parent's path joined with its own name. An input node follows a path
 * pattern and reads attributes only from the Map at its own path.
 */
using System;
using GroupLab.Networking;
using ProximityToolkit.Networking;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class PresenceDataTests
    {
        /// <summary>
        /// These empty types exist so that their names, "Space" and "Thing", become the "id" of the
        /// Maps that get published.
        /// </summary>
        private class Space { }
        private class Thing { }

        [Fact]
        public void AnOutputTreeIsPublishedRecordedAndRemovedNodeByNode()
        {
            using (ProximityServerConnection dm = new ProximityServerConnection())
            {
                dm.Start(Net.Ip, Net.FreePort(), true);
                // The callback writes fields into the node's Map. Fill runs the callbacks for the
                // tree, and Flush writes the Maps to the manager given through DictionaryManager.
                PresenceDataOutput root = new PresenceDataOutput(typeof(Space), "space_room", o => o["width"] = 3);
                PresenceDataOutput child = new PresenceDataOutput(typeof(Thing), "thing_pen", o => o["location"] = 1.5);
                root.AddSubkey(child);
                root.DictionaryManager = dm;

                dm.Session.BeginRecording();
                root.Fill();
                root.Flush();
                dm.Session.EndRecording();

                // The child's key is the root's path plus its own name, and its Map carries the
                // type name as "id" beside the field from its callback.
                Map node = (Map)dm["/space_room/thing_pen"];
                Assert.Equal("Thing", node["id"]);
                Assert.Equal(1.5, node["location"]);
                Assert.Equal(3, ((Map)dm["/space_room"])["width"]);
                Assert.Equal(2, dm.Session.EntryCount);     // the writes went through the manager

                // RemoveSubkey deletes the child's key at once. Disposing the root then removes
                // what remains, leaving no keys at all.
                root.RemoveSubkey(child);
                Assert.False(dm.ContainsKey("/space_room/thing_pen"));
                root.Dispose();
                Assert.Equal(0, dm.TotalKeys);
            }
        }

        [Fact]
        public void AnInputNodeReadsItsOwnAttributesNotAChildsOnes()
        {
            using (ProximityServerConnection dm = new ProximityServerConnection())
            {
                Map space = new Map(); space.Add("id", "Space");
                Map pen = new Map(); pen.Add("id", "Thing"); pen.Add("location", 1.5);
                Map tip = new Map(); tip.Add("id", "Marker"); tip.Add("x", 7);
                dm.AddKey("/space_room", space);
                dm.AddKey("/space_room/thing_pen", pen);

                PresenceDataInput parent = null;
                PresenceDataInput child = null;
                // The pattern "/space_room/?" reports the entries below the room. The handler
                // builds the child input from the first event for thing_pen, and the assert after
                // it expects that to have happened while the constructor ran.
                parent = new PresenceDataInput(dm, "/space_room", "/space_room/?", (s, e) =>
                {
                    if (child == null && e.Path == "/space_room/thing_pen")
                        child = new PresenceDataInput(dm, e, (c, ce) => { });
                });
                Assert.NotNull(child);
                parent.AddSubkey(child);

                Assert.Null(parent["id"]);          // its children's Maps are not its own
                // Attribute names match regardless of case, so "ID" and "Location" find "id" and
                // "location".
                Assert.Equal("Thing", child["ID"]);
                Assert.True(child.ContainsKey("Location"));

                // A grandchild Map carrying "x" is added under the child. The child must keep
                // reading only its own attributes, so "location" stays 1.5 and "x" stays null.
                dm.AddKey("/space_room/thing_pen/marker_tip", tip);
                Assert.True(Net.WaitFor(() => dm["/space_room/thing_pen/marker_tip"] != null));
                System.Threading.Thread.Sleep(100);
                Assert.Equal(1.5, child["location"]);
                Assert.Null(child["x"]);
                parent.Dispose();
                child.Dispose();
            }
        }
    }
}
