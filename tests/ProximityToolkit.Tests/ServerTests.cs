/*
 * Drives the server's main window and its controls, either in this process or as a separate
 * program, and answers its dialogs the way a person would. Answer polls the open forms on a
 * Windows Forms timer, Call invokes private click handlers by reflection, and Net.Field reads
 * private fields. Net.Pump waits while window messages keep flowing, so timer ticks and dialogs
 * can run. The tests cover serving on a chosen port and counting a client, starting with no saved
 * settings, a mistyped address, saving and loading the space's settings, the input tree, and the
 * problems panel.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using ProximityServer;
using ProximityServer.Controls;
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
            // Handlers take (sender, EventArgs); a null sender with EventArgs.Empty is enough for
            // the handlers called here. The name must be a non-public instance method, or
            // GetMethod returns null and Invoke throws.
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Answers the open windows as a person would, until it is disposed.</summary>
        private static Timer Answer(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread whenever that thread pumps messages,
            // and this includes a modal dialog's loop, so it can answer dialogs shown with
            // ShowDialog.
            Timer t = new Timer { Interval = 50 };
            // The forms are copied to an array first, because answering a dialog can close it and
            // change OpenForms during the loop.
            t.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) answer(f); };
            t.Start();
            // Disposing the returned timer stops the answers, so the tests hold it in a using
            // block.
            return t;
        }

        [Fact]
        public void TheServerStartsServesOnTheChosenPortAndCountsItsClients()
        {
            int port = Net.FreePort();
            using (ModuleManager mm = new ModuleManager())
            using (frmMain form = new frmMain(mm))
            // Connect to... opens at once on start; a person would pick the port and press OK.
            using (Answer(f =>
            {
                if (!(f is ConnectDialog)) return;
                Net.Field<NumericUpDown>(f, "nudPort").Value = port;
                // Setting DialogResult on a modal dialog closes it with that result.
                f.DialogResult = DialogResult.OK;
            }))
            {
                form.Show();
                ToolStripSplitButton status = Net.Field<ToolStripSplitButton>(form, "tsbStatus");
                // Pumping lets the timer answer the dialog that opens on Show and lets the status
                // text change.
                Assert.True(Net.Pump(() => status.Text == "Connected"));

                using (ProximityClientConnection client = new ProximityClientConnection())
                {
                    Assert.True(client.Start(Net.Ip, port, true));
                    // The label shows the number of connected clients, and one client must make it
                    // read 1.
                    Assert.True(Net.Pump(() => Net.Field<ToolStripStatusLabel>(form, "lblClientCount").Text == "1"));
                }

                // Disconnect has to change the status before the form is closed through its Exit
                // handler.
                Call(form, "miDisconnect_Click");
                Assert.True(Net.Pump(() => status.Text == "Disconnected"));
                Call(form, "miExit_Click");
            }
        }

        /// <summary>
        /// A program beside the server's that starts it through Program.Main, answers its windows
        /// as a person would, and prints the address that its main window serves on.
        /// </summary>
        private const string Starter = @"
using System; using System.Linq; using System.Reflection; using System.Windows.Forms;
static class Starter {
    [STAThread] static void Main() {
        Assembly server = Assembly.LoadFrom(Application.StartupPath + ""/ProximityServer.exe"");
        bool asked = false;
        Timer t = new Timer { Interval = 50 };
        t.Tick += (s, e) => {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) {
                if (f.GetType().Name == ""frmLoadQuery"") f.DialogResult = DialogResult.OK;
                if (f.GetType().Name == ""ConnectDialog"") { asked = true; f.DialogResult = DialogResult.Cancel; }
                if (f.GetType().Name != ""frmMain"" || !asked) continue;
                asked = false;
                object dictman = f.GetType().GetField(""dictman"", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                Console.WriteLine(dictman.GetType().GetProperty(""ConnectToIP"").GetValue(dictman, null) + "":"" + dictman.GetType().GetProperty(""ConnectToPort"").GetValue(dictman, null));
                f.GetType().GetMethod(""miExit_Click"", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { null, EventArgs.Empty });
            }
        };
        t.Start();
        server.GetType(""ProximityServer.Program"").GetMethod(""Main"", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
    }
}";

        [Fact]
        public void TheServerStartsFromAnEmptySettingsFolderAndAgainAfterIt()
        {
            // The test output folder. The starter is written here, beside ProximityServer.exe,
            // which it loads from its own StartupPath.
            string bin = Path.GetDirectoryName(typeof(ServerTests).Assembly.Location);
            // CodeDom compiles the Starter source into an executable that references only
            // framework assemblies. The server assembly is loaded by path when the starter runs.
            CompilerParameters p = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll" }, Path.Combine(bin, "Starter.exe")) { GenerateExecutable = true };
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(p, Starter).Errors.HasErrors);
            // A module in the Modules folder is new on the first start: the known list is saved then.
            Directory.CreateDirectory(Path.Combine(bin, "Modules"));
            // The module from ModuleTests.ModulesFolder is copied into Modules, so the first start
            // finds a module it has not seen before.
            File.Copy(Path.Combine(ModuleTests.ModulesFolder().FullName, "FolderModule.dll"), Path.Combine(bin, "Modules", "FolderModule.dll"), true);
            // A new, empty home folder means the first start finds no saved settings.
            string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"))).FullName;
            // Two starts: the first with no settings, the second with whatever the first saved.
            for (int start = 0; start < 2; start++)
            {
                // Runs the starter under mono with its standard output redirected so the printed
                // address can be read.
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + p.OutputAssembly + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                // HOME points at the empty folder and the XDG variables are removed, so per-user
                // data and config paths fall back to locations under HOME.
                psi.EnvironmentVariables["HOME"] = home;
                psi.EnvironmentVariables.Remove("XDG_DATA_HOME");
                psi.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
                using (Process server = Process.Start(psi))
                {
                    // Allows a minute for the starter to answer the dialogs and exit the server.
                    Assert.True(server.WaitForExit(60000));
                    // On both starts, one whole output line must equal this address.
                    Assert.Contains("127.0.0.1:888", server.StandardOutput.ReadToEnd().Split('\n'));
                }
            }
        }

        [Fact]
        public void ATypoInConnectToIsToldAndHideAndOpenDoNotStartAgain()
        {
            using (ModuleManager mm = new ModuleManager())
            using (frmMain form = new frmMain(mm))
            {
                // dialogs counts the ConnectDialogs given the typo, and told counts the message
                // that reports it.
                int dialogs = 0, told = 0;
                using (Answer(f =>
                {
                    // A form titled Connect To that is not a ConnectDialog is the message
                    // reporting the typo, so it is closed.
                    if (f.Text == "Connect To" && !(f is ConnectDialog)) { told++; f.Close(); }
                    // Tag marks a dialog that has already been typed into, so each dialog gets the
                    // typo only once.
                    if (f is ConnectDialog && f.Tag == null)
                    {
                        dialogs++;
                        f.Tag = "typed";
                        f.Controls.OfType<ComboBox>().First().Text = "127.0.0.x";
                        // The click is posted with BeginInvoke, so it runs after this tick returns
                        // and not inside the timer handler.
                        f.BeginInvoke((MethodInvoker)((Button)((ConnectDialog)f).AcceptButton).PerformClick);
                    }
                    else if (f is ConnectDialog && told > 0) f.DialogResult = DialogResult.Cancel;
                }))
                {
                    form.Show();
                    ToolStripSplitButton status = Net.Field<ToolStripSplitButton>(form, "tsbStatus");
                    // After the typo is reported, the status button is enabled again and shows
                    // that nothing is connected.
                    Assert.True(Net.Pump(() => told == 1 && status.Enabled));
                    Assert.Equal("Not connected.", status.Text);

                    // Hiding and then showing the application must not open another ConnectDialog.
                    // The short pump gives a second dialog the chance to appear.
                    form.HideApplication();
                    form.ShowApplication();
                    Net.Pump(() => dialogs > 1, 1);
                    Assert.Equal(1, dialogs);
                    Call(form, "miExit_Click");
                }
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
                // Saves each kind, then changes the space so that loading has to restore it: Wall
                // removed, Other added, and volumes and devices cleared.
                form.SaveDisplaySettings();
                form.SaveVolumeSettings();
                form.SaveDeviceSettings();
                space.RemoveDisplay("Wall");
                space.GetDisplay("Other");
                space.ClearVolumes();
                space.ClearDevices();

                // Loading replaces the displays, so Other is gone and only Wall remains.
                form.LoadDisplaySettings();
                form.LoadVolumeSettings();
                form.LoadDeviceSettings();
                Assert.Equal(new[] { "Wall" }, space.Displays.Select(d => d.Name).ToArray());
                Assert.Equal(800, space.GetDisplay("Wall").DisplayBounds.Width);
                // The volume's location comes from its one saved vertex, and the device's from its
                // saved translation.
                Assert.Equal(new Vector3(1, 2, 3), space.GetVolume("Table").Location);
                Assert.Equal(new Vector3(4, 5, 6), space.GetDevice("Camera").Location);

                ToolStripButton play = Net.Field<ToolStripButton>(form, "btnPlayRecording");
                // Play stays disabled until a recording holds something.
                Assert.False(play.Enabled);
                // btnRecord_Click toggles: the first call starts recording, and the second ends it
                // after one write.
                Call(form, "btnRecord_Click");
                Net.Field<ProximityServerConnection>(form, "dictman").AddKey("/note", 1);
                Call(form, "btnRecord_Click");
                Assert.True(play.Enabled);
            }
        }

        [Fact]
        public void TheTreeShowsTheDevicesAlreadyInItsSpaceAndTakesTheSpaceAgain()
        {
            ProximitySpace space = new ProximitySpace();
            space.GetDisplay("Wall");
            space.GetDevice("Camera");
            space.GetPresence("Pen").GetDecorator(typeof(PointerDecorator));
            using (ModuleManager mm = new ModuleManager())
            using (ModuleList icons = new ModuleList { ModuleManager = mm })
            using (InputTree tree = new InputTree())
            {
                Assert.Equal(new Size(16, 16), ModuleIconCache.SmallIcons.ImageSize);
                // Setting the same space twice must not add the nodes twice, or the Single calls
                // below would throw.
                tree.Space = space;
                tree.Space = space;
                // Room is the only root node. Its child 0 holds the displays and its child 2 the
                // devices.
                TreeNode room = Net.Field<TreeView>(tree, "tvInputs").Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Wall", room.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal("Camera", room.Nodes[2].Nodes.Cast<TreeNode>().Single().Text);
            }
        }

        [Fact]
        public void AModuleRequestIsCountedAndDroppedWhenActivationFixesIt()
        {
            using (ModuleManager mm = new ModuleManager())
            using (ProblemsWindow problems = new ProblemsWindow())
            {
                // Loading the test modules folder gives a module that raises one warning-level
                // request at Begin.
                mm.Load(ModuleTests.ModulesFolder(), "*.dll", false);
                int changes = 0;
                // The handler is attached before the panel gets the manager, so filling the panel
                // is counted.
                problems.Panel.ProblemsChanged += (s, e) => changes++;
                problems.Panel.ModuleManager = mm;
                mm.Begin();
                Assert.Equal(0, problems.Panel.ProblemCount);
                Assert.Equal(1, problems.Panel.WarningCount);

                ListView list = Net.Field<ListView>(problems.Panel, "list");
                ((ModuleRequest)list.Items[0].Tag).Activate();
                // Activating the request completes it and the panel drops it. The two changes are
                // the fill and this removal.
                Assert.Equal(0, problems.Panel.WarningCount);
                Assert.Equal(2, changes);
            }
        }
    }
}
