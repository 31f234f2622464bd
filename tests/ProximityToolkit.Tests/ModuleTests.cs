/*
 * Tests that load input modules from a folder and run them. ModulesFolder compiles a small module
 * into a new temporary folder and places a text file named Broken.dll beside it. Manager stores
 * settings in a plain dictionary and logs every file notice into a list. The first test loads the
 * same folder with three managers in turn, all sharing one dictionary, so the list of known files
 * and the saved settings carry from each run to the next. The second test drives the module
 * continually through a ModuleUpdater and a ProximitySpace.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using ProximityToolkit.Module;
using ProximityToolkit.Presence;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class ModuleTests
    {
        // A module as a module author ships one: its own DLL in the modules folder.
        private const string Source = @"
using ProximityToolkit;
using ProximityToolkit.Module;
using ProximityToolkit.Presence;
public class FolderModule : ProximityInputModule {
    public FolderModule() { id = new System.Guid(""5d6a1b2c-0000-4000-8000-000000000001""); }
    public override string FriendlyName { get { return ""Folder""; } }
    protected override void OnInitialize() { DefineSetting(""step"", ""1""); }
    protected override void OnBegin() { Settings[""begun""] = ""yes""; RaiseRequest(new Setup(this)); }
    protected override void OnEnd() { Settings[""ended""] = ""yes""; }
    protected override void OnUpdate(ProximitySpace space) {
        LocationDecorator loc = (LocationDecorator)space.GetPresence(""Walker"").GetDecorator(typeof(LocationDecorator));
        loc.Update(new DecoratorUpdateArgs(this, 1, true, true), loc.Location + new Vector3(double.Parse(Settings[""step""]), 0, 0));
    }
}
public class Setup : ModuleRequest {
    public Setup(ProximityInputModule m) : base(m, ""Set up"", ""Click to set up."", ModuleRequestSeverity.Request) { }
    protected override void OnActivated() { SignalCompleted(); }
}";

        internal static DirectoryInfo ModulesFolder()
        {
            // A GUID in the folder name gives every call its own folder, so the saved file list of
            // one test never sees another test's files.
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "modules-" + Guid.NewGuid().ToString("N")));
            // The toolkit is referenced by its file location, so the compiled module derives from
            // the same ProximityInputModule type the manager loads.
            CompilerParameters p = new CompilerParameters(new[] { typeof(ProximityInputModule).Assembly.Location, "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" },
                Path.Combine(dir.FullName, "FolderModule.dll"));
            CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(p, Source);
            // Only errors fail the build here, and warnings are allowed.
            Assert.Empty(r.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
            // A text file with a .dll name gives the loader a file it cannot load, so LoadFailed
            // is exercised on every load.
            File.WriteAllText(Path.Combine(dir.FullName, "Broken.dll"), "not an assembly");
            return dir;
        }

        private static ModuleManager Manager(Dictionary<string, string> settings, List<string> seen)
        {
            ModuleManager mm = new ModuleManager();
            // A setting that was never saved reads as an empty string, which is what the first
            // load sees.
            mm.SettingRequested += name => settings.ContainsKey(name) ? settings[name] : "";
            mm.SettingUpdated += (name, value) => settings[name] = value;
            mm.NotifyNewModules += list => seen.AddRange(list.Select(e => "new " + e.FileInfo.Name));
            mm.NotifyUpdatedModules += list => seen.AddRange(list.Select(e => "changed " + e.FileInfo.Name));
            mm.NotifyMissingModules += list => seen.AddRange(list.Select(e => "missing " + e.FileInfo.Name));
            mm.LoadFailed += e => seen.Add("failed " + e.FileInfo.Name);
            return mm;
        }

        [Fact]
        public void ModulesAreLoadedFromAFolderAndTheirFilesComparedWithTheSavedList()
        {
            DirectoryInfo dir = ModulesFolder();
            Dictionary<string, string> settings = new Dictionary<string, string>();
            List<string> seen = new List<string>();
            ProximityInputModule ended;
            using (ModuleManager mm = Manager(settings, seen))
            {
                mm.Load(dir, "*.dll", false);
                // On the first load both files are new and Broken.dll also fails. The list is
                // sorted because only the set of notices is checked, not their order.
                Assert.Equal(new[] { "failed Broken.dll", "new Broken.dll", "new FolderModule.dll" }, seen.OrderBy(x => x).ToArray());
                Assert.Equal(1, mm.LoadedModuleCount);
                ProximityInputModule module = mm.LoadedModules.First().Module;
                Assert.Equal("Folder", module.FriendlyName);
                mm.TaskRequested += r => seen.Add("request " + r.Label);
                mm.Begin();
                Assert.Equal("request Set up", seen.Last());
                // Begin saved the settings under "ModuleSettings" in the form ID(key=value;…),
                // including the "begun" value written during OnBegin.
                Assert.Contains(module.ID + "(", settings["ModuleSettings"]);
                Assert.Contains("begun=yes", settings["ModuleSettings"]);
                // The module is kept past the using block to show that disposing the manager ran
                // its End, which set "ended".
                ended = module;
            }
            Assert.Equal("yes", ended.Settings["ended"]);

            // A second start knows both files: nothing is new or changed, and the saved settings come back.
            seen.Clear();
            // Changing step=1 to step=5 in the saved string shows that a later load reads the
            // module's settings back from the store.
            settings["ModuleSettings"] = settings["ModuleSettings"].Replace("step=1", "step=5");
            using (ModuleManager mm = Manager(settings, seen))
            {
                mm.Load(dir, "*.dll", false);
                // Both files are now known, so nothing is new or changed. Broken.dll still fails
                // on every load.
                Assert.Equal(new[] { "failed Broken.dll" }, seen.ToArray());
                Assert.Equal("5", mm.LoadedModules.First().Module.Settings["step"]);
            }

            seen.Clear();
            // A later write time marks FolderModule.dll as changed, and the deleted file is
            // reported as missing.
            File.SetLastWriteTime(Path.Combine(dir.FullName, "FolderModule.dll"), DateTime.Now.AddHours(1));
            File.Delete(Path.Combine(dir.FullName, "Broken.dll"));
            using (ModuleManager mm = Manager(settings, seen))
            {
                mm.Load(dir, "*.dll", false);
                Assert.Equal(new[] { "changed FolderModule.dll", "missing Broken.dll" }, seen.OrderBy(x => x).ToArray());
                Assert.Equal(1, mm.ChangedModuleCount);
            }
        }

        [Fact]
        public void TheUpdaterUpdatesTheModulesContinuallyInsideUpdatesOfTheSpace()
        {
            DirectoryInfo dir = ModulesFolder();
            using (ModuleManager mm = Manager(new Dictionary<string, string>(), new List<string>()))
            {
                mm.Load(dir, "*.dll", false);
                ProximitySpace space = new ProximitySpace();
                Log log = new Log();
                space.PresenceUpdated += (s, p) => log.Add("walked");
                ModuleUpdater updater = new ModuleUpdater(mm, space);
                updater.Updated += (u, overflow) => log.Add("updated " + overflow);
                updater.RunAsynchronous();
                // The updater's first report passes overflow as false.
                Assert.True(log.Has("updated False"));
                Assert.True(Net.WaitFor(() => log.Count("walked") >= 3));
                updater.Stop();
                // After Stop the walk count must hold for 100 ms, showing that no update is still
                // running.
                int walked = log.Count("walked");
                System.Threading.Thread.Sleep(100);
                Assert.Equal(walked, log.Count("walked"));
                LocationDecorator loc = (LocationDecorator)space.GetPresence("Walker").GetDecorator(typeof(LocationDecorator));
                // Walker starts at x = 0 and each update adds a step of 1, so its x equals the
                // number of PresenceUpdated reports, for example 5 after 5 walks.
                Assert.Equal(walked, loc.Location.X, 6);
            }
        }
    }
}
