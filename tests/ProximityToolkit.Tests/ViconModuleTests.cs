/*
 * Exercises the motion-capture module in two ways. In the first, Run starts the Nexus program from
 * the StandIn folder with a generated data file on a free port. Begin then loads a private copy of
 * the module, with settings that give that port and, if asked, the skeleton folder, and Update
 * applies one module update to a space. The data file's frames switch between two channel sets, so
 * successive updates see a subject come and go. In the second, Source feeds a ViconDataProcessor
 * directly, and Module makes an unmanaged module whose requests are collected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProximityToolkit.Module;
using ProximityToolkit.Presence;
using ViconInputModule;
using ViconInputModule.Data;
using Xunit;

namespace ProximityToolkit.Tests
{
    /// <summary>
    /// The motion-capture module as the server runs it: loaded from a folder, fed by the tracker
    /// stand-in over loopback, updating a space between BeginUpdate and EndUpdate; and its data
    /// processor fed by the test in place of the tracker.
    /// </summary>
    public class ViconModuleTests
    {
        /// <summary>
        /// The module's identifier, which prefixes its part of the ModuleSettings string.
        /// </summary>
        private const string Id = "290b3ebd-53c3-48a7-84d9-7ae60cb66877";
        /// <summary>
        /// The test output path with tests/ProximityToolkit.Tests replaced by stubs/Nexus. That
        /// folder holds the Nexus executable and its sample skeletons.
        /// </summary>
        private static readonly string StandIn = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "ProximityToolkit.Tests"), Path.Combine("stubs", "Nexus"));
        private static readonly string Skeletons = Path.Combine(StandIn, "sample");

        // WhiteHat at (1000,2000,1700) looking along -Y (a quarter turn about Z), Pencil unturned at
        // (2000,500,1000); the markers where the sample skeletons put them.
        private const string Hat = "1000 2100 1700  1000 1900 1700  1000 2000 1780  1100 2000 1700  0 0 1.5707963267948966  1000 2000 1700";
        /// <summary>
        /// Pencil's Butt, Tip and Clip markers, then a zero rotation and its translation: 15
        /// values.
        /// </summary>
        private const string Pen = "1920 500 1000  2080 500 1000  1960 500 1012  0 0 0  2000 500 1000";

        /// <summary>
        /// Three position channels per marker, then the angle and translation channels of the
        /// segment named after the subject. WhiteHat's four markers make 12 + 6 = 18.
        /// </summary>
        private static IEnumerable<string> Channels(string subject, params string[] markers)
        {
            foreach (string m in markers)
                foreach (char c in "XYZ") yield return subject + ":" + m + " <P-" + c + ">";
            foreach (string l in new[] { "A-X", "A-Y", "A-Z", "T-X", "T-Y", "T-Z" }) yield return subject + ":" + subject + " <" + l + ">";
        }

        /// <summary>Frame 0 has both subjects; frame 1 only WhiteHat, so fewer channels.</summary>
        private static string DataFile()
        {
            // The time channel comes first, so each frames line starts with its frame number.
            List<string> lines = new List<string> { "channels", "Time 30fps <F>" };
            lines.AddRange(Channels("WhiteHat", "Back", "Front", "Top", "Left"));
            lines.AddRange(Channels("Pencil", "Butt", "Tip", "Clip"));
            // A second channels block with only WhiteHat follows frame 0, so frames alternate
            // between 1 + 18 + 15 = 34 values and 1 + 18 = 19.
            lines.AddRange(new[] { "frames", "0 " + Hat + " " + Pen, "channels", "Time 30fps <F>" });
            lines.AddRange(Channels("WhiteHat", "Back", "Front", "Top", "Left"));
            lines.AddRange(new[] { "frames", "1 " + Hat });
            string file = Path.Combine(Path.GetTempPath(), "nexus-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, lines);
            return file;
        }

        private static Process StartNexus(int port)
        {
            // Nexus gets the data file and the port as arguments. Reading its "listening" line
            // before returning keeps the module from connecting before it listens.
            Process p = Process.Start(new ProcessStartInfo(Path.Combine(StandIn, "Nexus"), "\"" + DataFile() + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Contains("listening", p.StandardOutput.ReadLine());
            return p;
        }

        private static ModuleManager Begin(int port, bool skeletons, List<ModuleRequest> requests)
        {
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "modules-" + Guid.NewGuid().ToString("N")));
            // A new folder holding only this module's dll, so Load finds just one module.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViconInputModule.dll"), Path.Combine(dir.FullName, "ViconInputModule.dll"));
            // The id followed by the port and, if asked, the escaped skeleton path. For port 5000
            // without skeletons this is the id then (port=5000).
            string settings = Id + "(port=" + port + (skeletons ? ";vskpath=" + Uri.EscapeDataString(Skeletons) : "") + ")";
            ModuleManager mm = new ModuleManager();
            // Only the ModuleSettings request gets an answer; every other setting is empty.
            mm.SettingRequested += name => name == "ModuleSettings" ? settings : "";
            mm.TaskRequested += requests.Add;
            mm.Load(dir, "*.dll", false);
            // Begin connects the module, so Nexus must already be listening.
            mm.Begin();
            return mm;
        }

        /// <summary>Runs the body with the stand-in on a free port and the module begun against it.</summary>
        private static void Run(bool skeletons, Action<ModuleManager, ProximitySpace, List<ModuleRequest>> body)
        {
            int port = Net.FreePort();
            Process nexus = StartNexus(port);
            try
            {
                List<ModuleRequest> requests = new List<ModuleRequest>();
                // The manager is disposed before Nexus is killed, and the kill happens even when
                // the body fails.
                using (ModuleManager mm = Begin(port, skeletons, requests))
                    body(mm, new ProximitySpace(), requests);
            }
            finally { nexus.Kill(); }
        }

        private static void Update(ModuleManager mm, ProximitySpace space)
        {
            space.BeginUpdate();
            // The folder holds one module, so the first loaded module is the Vicon one.
            mm.LoadedModules.First().Module.Update(space);
            space.EndUpdate();
        }

        private static T Decorator<T>(ProximitySpace space, string presence)
        {
            return (T)space.GetPresence(presence).GetDecorator(typeof(T));
        }

        /// <summary>Gives a data processor the channels and frames of a test, in place of the tracker.</summary>
        private class Source : IViconDataSource
        {
            public event ViconDataNotifyHandler DataReceived;
            public event ViconSchemaNotifyHandler SchemaReceived;

            /// <summary>
            /// A channel list goes out as a schema, and the frames sent after it are read against
            /// it.
            /// </summary>
            public void Send(IEnumerable<string> channels) { SchemaReceived(channels.ToArray()); }

            public void Send(params double[] frame) { DataReceived(frame, false); }
        }

        private static ViconInputModule.ViconInputModule Module(List<ModuleRequest> requests)
        {
            ViconInputModule.ViconInputModule module = new ViconInputModule.ViconInputModule();
            module.Initialize("");
            module.RequestRaised += requests.Add;
            return module;
        }

        [Fact]
        public void EachSubjectBecomesAPresenceWithItsLocationPointersAndOrientation()
        {
            Run(true, (mm, space, requests) =>
            {
                Update(mm, space);
                // The module turns tracker (x, y, z), z up, into room (y, z, x), y up.
                GeometryTests.Near(new Vector3(2000, 1700, 1000), Decorator<LocationDecorator>(space, "WhiteHat").Location);
                // WhiteHat's Front marker, tracker (1000,1900,1700), is room (1900,1700,1000).
                // Looking along tracker -Y becomes room -x.
                IPointer gaze = Decorator<PointerDecorator>(space, "WhiteHat").GetPointer("Gaze");
                GeometryTests.Near(new Vector3(1900, 1700, 1000), gaze.Location);
                GeometryTests.Near(new Vector3(-1, 0, 0), gaze.Direction);
                OrientationDecorator o = Decorator<OrientationDecorator>(space, "WhiteHat");
                // The quarter turn about Z shows as -90 degrees azimuth with no incline or roll,
                // and as a 90 degree rotation.
                Assert.Equal(-90, o.AzimuthAngle.Degrees, 6);
                Assert.Equal(0, o.InclineAngle.Degrees, 6);
                Assert.Equal(0, o.RollAngle.Degrees, 6);
                Assert.Equal(90, Decorator<RotationDecorator>(space, "WhiteHat").Angle.Degrees, 6);
                Assert.Equal(0.99f, space.GetPresence("WhiteHat").Confidence, 6);

                PointerDecorator pencil = Decorator<PointerDecorator>(space, "Pencil");
                // Pencil's Tip, tracker (2080,500,1000), is room (500,1000,2080) and points along
                // room +z. The Butt at (1920,500,1000) gives the backward pointer.
                GeometryTests.Near(new Vector3(500, 1000, 2080), pencil.GetPointer("Forward").Location);
                GeometryTests.Near(new Vector3(0, 0, 1), pencil.GetPointer("Forward").Direction);
                GeometryTests.Near(new Vector3(500, 1000, 1920), pencil.GetPointer("Backward").Location);
                GeometryTests.Near(new Vector3(0, 0, -1), pencil.GetPointer("Backward").Direction);
            });
        }

        [Fact]
        public void AChannelSetOfAnotherLengthIsReadAgainAndAGoneSubjectIsRemoved()
        {
            Run(true, (mm, space, requests) =>
            {
                // Each update reads the next frame. Frame 1 has only WhiteHat, so Pencil is
                // removed, and the third update finds both subjects again, with Pencil's
                // translation (2000,500,1000) as room (500,1000,2000).
                Update(mm, space);
                Assert.Equal(new[] { "Pencil", "WhiteHat" }, space.Presences.Select(p => p.Name).OrderBy(n => n).ToArray());
                Update(mm, space);
                Assert.Equal(new[] { "WhiteHat" }, space.Presences.Select(p => p.Name).ToArray());
                Update(mm, space);
                Assert.Equal(new[] { "Pencil", "WhiteHat" }, space.Presences.Select(p => p.Name).OrderBy(n => n).ToArray());
                GeometryTests.Near(new Vector3(500, 1000, 2000), Decorator<LocationDecorator>(space, "Pencil").Location);
            });
        }

        [Fact]
        public void AMissingSkeletonFolderRaisesItsRequestAndSkeletonsLoadOnRefresh()
        {
            Run(false, (mm, space, requests) =>
            {
                // Without vskpath the module asks for the skeleton folder as a Request and raises
                // no connection request.
                ModuleRequest vsk = requests.Single(r => r.Label == "Set Vicon Repository Path");
                Assert.Equal(ModuleRequestSeverity.Request, vsk.Severity);
                Assert.DoesNotContain(requests, r => r.Label == "Connect to Vicon Nexus");
                Update(mm, space);
                // Without skeletons the subject exists but is not visible.
                Assert.False(space.GetPresence("WhiteHat").IsVisible);

                ProximityInputModule module = mm.LoadedModules.First().Module;
                // Setting vskpath and clicking Refresh Subjects loads the skeletons, so the next
                // update shows WhiteHat at its location.
                module.Settings["vskpath"] = Skeletons;
                module.GetMenuItems().Single(i => i.Text == "Refresh Subjects").PerformClick();
                Update(mm, space);
                Assert.True(space.GetPresence("WhiteHat").IsVisible);
                GeometryTests.Near(new Vector3(2000, 1700, 1000), Decorator<LocationDecorator>(space, "WhiteHat").Location);
            });
        }

        [Fact]
        public void RefreshingWhileTheUpdaterPollsReconnectsAndThePresencesGoOnUpdating()
        {
            Run(true, (mm, space, requests) =>
            {
                Log log = new Log();
                space.PresenceUpdated += (s, p) => log.Add(p.Name);
                ModuleUpdater updater = new ModuleUpdater(mm, space);
                // RunAsynchronous keeps updating the space in the background until Stop, while the
                // refresh clicks happen here.
                updater.RunAsynchronous();
                ToolStripItem refresh = mm.LoadedModules.First().Module.GetMenuItems().Single(i => i.Text == "Refresh Subjects");
                for (int i = 0; i < 20; i++)
                {
                    // Pencil is in every other frame only, so its updates need the channels read again.
                    int seen = log.Count("Pencil");
                    refresh.PerformClick();
                    // More than one new Pencil update after each refresh shows the module
                    // reconnected and still reads both channel sets.
                    Assert.True(Net.WaitFor(() => log.Count("Pencil") > seen + 1), "no updates after refresh " + (i + 1));
                }
                updater.Stop();
                // A reconnect request would mean a refresh had lost the connection.
                Assert.DoesNotContain(requests, r => r.Label == "Reconnect to Vicon Nexus");
            });
        }

        [Fact]
        public void ASegmentWithoutAJointOrWithTwoMarkersIsUpdatedAndTheSubjectTellsWhenItIsSeen()
        {
            // The Arm segment has a joint but two markers; the Hand segment in it has no joint.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vsk-" + Guid.NewGuid().ToString("N"))).FullName;
            // Arm has a free joint and the Elbow and Wrist markers. Hand sits inside Arm, with no
            // joint and the Knuckle marker.
            File.WriteAllText(Path.Combine(dir, "Arm.vsk"), "<KinematicModel><Skeleton><Segment NAME='Arm'><JointFree NAME='World_Arm'/><Segment NAME='Hand'/></Segment></Skeleton>"
                + "<MarkerSet><Markers><Marker NAME='Elbow' SEGMENT='Arm'/><Marker NAME='Wrist' SEGMENT='Arm'/><Marker NAME='Knuckle' SEGMENT='Hand'/></Markers></MarkerSet></KinematicModel>");
            ViconInputModule.ViconInputModule module = Module(new List<ModuleRequest>());
            module.Settings["vskpath"] = dir;
            Source source = new Source();
            ViconDataProcessor processor = new ViconDataProcessor(module) { DataSource = source };
            // 9 marker channels, Arm's 6 segment channels and one angle channel for Hand: 16 in
            // all, matching the frames below.
            source.Send(Channels("Arm", "Elbow", "Wrist", "Knuckle").Concat(new[] { "Arm:Hand <A-X>" }));
            ViconSubject arm = processor.Subjects.Single();
            int changes = 0;
            arm.VisibleChanged += (s, e) => changes++;

            // Elbow (1000,0,0), Wrist (1000,300,0) and Knuckle (1000,400,0), then zeros for Arm's
            // angle and translation and for Hand's angle.
            source.Send(1000, 0, 0, 1000, 300, 0, 1000, 400, 0, 0, 0, 0, 0, 0, 0, 0);
            Assert.True(arm.IsVisible);
            Assert.Equal(0, arm.Segments["hand"].Angle.Degrees);
            // Hand's zero angle channel gives 0 degrees about the x axis.
            GeometryTests.Near(new Vector3(1, 0, 0), arm.Segments["hand"].Axis);
            ProximitySpace space = new ProximitySpace();
            space.BeginUpdate();
            module.UpdateFromSubject(space, arm);
            space.EndUpdate();
            // Knuckle at tracker (1000,400,0) is room (400,0,1000).
            GeometryTests.Near(new Vector3(400, 0, 1000), Decorator<MarkerDecorator>(space, "Arm").GetMarker("Knuckle").Location);

            // A frame of NaNs hides the subject. The two visibility changes are becoming seen and
            // then becoming unseen.
            source.Send(Enumerable.Repeat(double.NaN, 16).ToArray());
            Assert.False(arm.IsVisible);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ANexusThatExitsRaisesTheLaunchRequest()
        {
            List<ModuleRequest> requests = new List<ModuleRequest>();
            ViconInputModule.ViconInputModule module = Module(requests);
            Process nexus = StartNexus(Net.FreePort());
            // With the process handed over, the module notices it exit, raises Launch Vicon Nexus
            // and sets NexusProcess back to null.
            module.NexusProcess = nexus;
            nexus.Kill();
            Assert.True(Net.WaitFor(() => requests.Any(r => r.Label == "Launch Vicon Nexus")));
            Assert.Null(module.NexusProcess);
        }

        [Fact]
        public void ARefusedConnectionRaisesItsRequestAndActivatingItConnects()
        {
            int port = Net.FreePort();
            List<ModuleRequest> requests = new List<ModuleRequest>();
            using (ModuleManager mm = Begin(port, true, requests))
            {
                // Nothing listens on the port at Begin, so the connection request is raised as a
                // Problem.
                ModuleRequest connect = requests.Single(r => r.Label == "Connect to Vicon Nexus");
                Assert.Equal(ModuleRequestSeverity.Problem, connect.Severity);
                Process nexus = StartNexus(port);
                try
                {
                    // Activating the request once Nexus is listening connects, and the request
                    // completes.
                    connect.Activate();
                    Assert.True(connect.IsComplete);
                }
                finally { nexus.Kill(); }
            }
        }
    }
}
