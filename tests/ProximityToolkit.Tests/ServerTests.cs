using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ProximityServer;
using ProximityToolkit.Module;
using ProximityToolkit.Networking;
using ProximityToolkit.Presence;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class ServerTests
    {
        private static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void TheServerStartsServesOnTheChosenPortAndCountsItsClients()
        {
            int port = Net.FreePort();
            using (ModuleManager mm = new ModuleManager())
            using (frmMain form = new frmMain(mm))
            using (Timer answer = new Timer { Interval = 50 })
            {
                // Connect to... opens at once on start; a person would pick the port and press OK.
                answer.Tick += (s, e) =>
                {
                    foreach (ConnectDialog d in Application.OpenForms.OfType<ConnectDialog>().ToArray())
                    {
                        Net.Field<NumericUpDown>(d, "nudPort").Value = port;
                        d.DialogResult = DialogResult.OK;
                    }
                };
                answer.Start();
                form.Show();
                ToolStripSplitButton status = Net.Field<ToolStripSplitButton>(form, "tsbStatus");
                Assert.True(Net.Pump(() => status.Text == "Connected"));

                using (ProximityClientConnection client = new ProximityClientConnection())
                {
                    Assert.True(client.Start(Net.Ip, port, true));
                    Assert.True(Net.Pump(() => Net.Field<ToolStripStatusLabel>(form, "lblClientCount").Text == "1"));
                }

                Call(form, "miDisconnect_Click");
                Assert.True(Net.Pump(() => status.Text == "Disconnected"));
                Call(form, "miExit_Click");
            }
        }

        [Fact]
        public void DisplaysVolumesAndDevicesAreKeptInTheSettingsAndRecordingEnablesPlay()
        {
            using (ModuleManager mm = new ModuleManager())
            using (frmMain form = new frmMain(mm))
            {
                ProximitySpace space = Net.Field<ProximitySpace>(form, "space");
                space.GetDisplay("Wall").DisplayBounds = new Rectangle(0, 0, 800, 600);
                space.GetVolume("Table").Wireframe.AddVertex(new Vector3(1, 2, 3));
                space.GetDevice("Camera").LocalTransform = Matrix.Translation(new Vector3(4, 5, 6));
                form.SaveDisplaySettings();
                form.SaveVolumeSettings();
                form.SaveDeviceSettings();
                space.RemoveDisplay("Wall");
                space.GetDisplay("Other");
                space.ClearVolumes();
                space.ClearDevices();

                form.LoadDisplaySettings();
                form.LoadVolumeSettings();
                form.LoadDeviceSettings();
                Assert.Equal(new[] { "Wall" }, space.Displays.Select(d => d.Name).ToArray());
                Assert.Equal(800, space.GetDisplay("Wall").DisplayBounds.Width);
                Assert.Equal(new Vector3(1, 2, 3), space.GetVolume("Table").Location);
                Assert.Equal(new Vector3(4, 5, 6), space.GetDevice("Camera").Location);

                ToolStripButton play = Net.Field<ToolStripButton>(form, "btnPlayRecording");
                Assert.False(play.Enabled);
                Call(form, "btnRecord_Click");
                Net.Field<ProximityServerConnection>(form, "dictman").AddKey("/note", 1);
                Call(form, "btnRecord_Click");
                Assert.True(play.Enabled);
            }
        }

        [Fact]
        public void AModuleRequestIsCountedAndDroppedWhenActivationFixesIt()
        {
            using (ModuleManager mm = new ModuleManager())
            using (ProblemsWindow problems = new ProblemsWindow())
            {
                mm.Load(ModuleTests.ModulesFolder(), "*.dll", false);
                int changes = 0;
                problems.Panel.ProblemsChanged += (s, e) => changes++;
                problems.Panel.ModuleManager = mm;
                mm.Begin();
                Assert.Equal(0, problems.Panel.ProblemCount);
                Assert.Equal(1, problems.Panel.WarningCount);

                ListView list = Net.Field<ListView>(problems.Panel, "list");
                ((ModuleRequest)list.Items[0].Tag).Activate();
                Assert.Equal(0, problems.Panel.WarningCount);
                Assert.Equal(2, changes);
            }
        }
    }
}
