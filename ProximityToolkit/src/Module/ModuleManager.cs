/*
 * Keeps the list of module DLLs the program knows about, loads the enabled ones, and sorts them
 * into loaded, new, changed and failed lists. Load reads the saved known list through
 * SettingRequested and reports missing, changed and new files through the notify events. It then
 * loads the enabled entries either inline or on a BackgroundWorker, whose progress and completion
 * handlers fill the same lists. Both paths end in FinishLoad, which classifies entries, saves the
 * known list through SettingUpdated, initializes each loaded module with the saved module settings
 * and raises LoadCompleted; Begin then starts the modules. Separate static helpers run a method or
 * property setter by name on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ProximityToolkit.Module
{
    /// <summary>
    /// Percent runs from 0 to 100. Both load paths compute it as (i + 1) * 100 / count, so three
    /// entries give 33, 66 and 100.
    /// </summary>
    public delegate void LoadProgressUpdatedHandler(int percent, string message);
    /// <summary>
    /// The entry passed in holds the caught exception in LoadFailedReason.
    /// </summary>
    public delegate void LoadFailedHandler(ModuleManager.Entry entry);
    public delegate void LoadCompletedHandler();
    /// <summary>
    /// The manager calls this with the keys "KnownModules" and "ModuleSettings".
    /// </summary>
    public delegate void SettingUpdatedHandler(string name, string value);
    /// <summary>
    /// The manager asks for "KnownModules" and "ModuleSettings" and casts the returned object to
    /// string.
    /// </summary>
    public delegate object SettingRequestedHandler(string name);
    /// <summary>
    /// Receives only the entries found in the current check, and is raised only when that list is
    /// not empty.
    /// </summary>
    public delegate void ModuleNotifyHandler(List<ModuleManager.Entry> entries);

    [Description("Manages interaction with Input Modules.")]
    public class ModuleManager : IDisposable
    {
        /// <summary>
        /// Describes one module DLL by its full path, together with the size and write time last
        /// recorded for it. Two entries are equal, and sort, by full path alone. Entries made from
        /// a FileInfo count as new; entries parsed from the saved string do not.
        /// </summary>
        [Description("Class to define a Module Entry.")]
        public class Entry : IComparable<Entry>, IDisposable
        {
            /// <summary>
            /// Written by Load, which on the asynchronous path runs on the worker thread while the
            /// UI thread reads IsLoaded.
            /// </summary>
            internal volatile Assembly assembly;
            internal volatile ProximityInputModule module;

            private FileInfo fileinfo;
            private long filesize;
            /// <summary>
            /// MinValue while no file is set.
            /// </summary>
            private DateTime lastmodified = DateTime.MinValue;
            private bool isnew;

            /// <summary>
            /// Entries with this cleared stay in the known list and are saved, but
            /// Load(DirectoryInfo, ...) leaves them out of the load list.
            /// </summary>
            public bool LoadEnabled = true;
            /// <summary>
            /// Only keeps the entry out of the list passed to NotifyUpdatedModules. FinishLoad
            /// still files a changed entry in the changed list.
            /// </summary>
            public bool NotifyModified = true;

            /// <summary>
            /// Set or cleared by each Load attempt; FinishLoad uses it to fill the failed list.
            /// </summary>
            internal bool loadfailed;
            internal Exception loadfailreason;

            /// <summary>
            /// Set to the module's UpdateInterval in FinishLoad, once the module has been
            /// initialized.
            /// </summary>
            internal int remainingtime;

            /// <summary>
            /// The FileInfo setter reads Length, which throws FileNotFoundException for a missing
            /// file, so the file must exist here.
            /// </summary>
            public Entry(FileInfo fileinfo)
            {
                FileInfo = fileinfo;
                isnew = true;
            }

            internal Entry(string data)
            {
                // Saved form is "path,size,LoadEnabled,NotifyModified,ticks" from ToString. The
                // saved size and time are what IsModified compares the file on disk with.
                string[] tokens = data.Split(',');
                // Undoes the escaping done by ToString, so a path holding commas or bars survives
                // the split above; for example, C:\mods\a%2Cb.dll becomes C:\mods\a,b.dll.
                fileinfo = new FileInfo(tokens[0].Replace("%2C", ",").Replace("%7C", "|"));
                filesize = long.Parse(tokens[1]);
                // Token 4 holds the write time as ticks, matching the last field written by
                // ToString.
                lastmodified = new DateTime(long.Parse(tokens[4]));
                LoadEnabled = bool.Parse(tokens[2]);
                NotifyModified = bool.Parse(tokens[3]);
                isnew = false;
            }

            /// <summary>
            /// Disposes the module instance and drops this entry's assembly reference. Afterwards
            /// IsLoaded is false, so a later Load creates a new instance.
            /// </summary>
            public void Dispose()
            {
                if (module != null)
                {
                    module.Dispose();
                    module = null;
                }
                if (assembly != null)
                {
                    assembly = null;
                }
            }

            public override string ToString()
            {
                // Escapes ',' and '|' in the path so that these fields, and the '|' placed between
                // entries by the static ToString, stay separable. A 2048-byte file gives the path,
                // then 2048, True, True and the ticks.
                return FileInfo.FullName.Replace(",", "%2C").Replace("|", "%7C") +
                    "," + FileSize +
                    "," + LoadEnabled +
                    "," + NotifyModified +
                    "," + LastModified.Ticks;
            }

            [Description("The FileInfo object that refers to the DLL file of this module.")]
            public FileInfo FileInfo
            {
                get { return fileinfo; }
                // Assigning any FileInfo, even the one already held, copies its current size and
                // write time into the stored values, which clears IsModified; FinishLoad relies on
                // this. Null resets them to 0 and MinValue.
                set
                {
                    fileinfo = value;
                    if (fileinfo == null)
                    {
                        filesize = 0;
                        lastmodified = DateTime.MinValue;
                    }
                    else
                    {
                        filesize = fileinfo.Length;
                        lastmodified = fileinfo.LastWriteTime;
                    }
                }
            }

            [Description("The file size of the DLL file of this module.")]
            public long FileSize
            {
                get { return filesize; }
            }

            [Description("The date of last modification of the DLL file of this module.")]
            public DateTime LastModified
            {
                get { return lastmodified; }
            }

            [Description("A flag indicating whether file on disk has been modified from the known version.")]
            public bool IsModified
            {
                get
                {
                    // True when either the write time or the length differs from the stored value.
                    // A stored size of 2048 against 4096 on disk counts as modified even if the
                    // time matches. A null FileInfo is never modified.
                    return (fileinfo == null) ? false : (fileinfo.LastWriteTime != lastmodified) || (fileinfo.Length != filesize);
                }
            }

            [Description("A flag indicating whether this module has been previously loaded.")]
            public bool IsNew
            {
                // Stays true for the rest of this run, so FinishLoad files a discovered entry as
                // new. The saved form always parses back as not new.
                get { return isnew; }
            }

            [Description("A flag indicating whether the file for this module is no longer present at its known location.")]
            public bool IsMissing
            {
                get
                {
                    // Checked against the disk on every read; a null FileInfo counts as missing.
                    return (fileinfo == null) ? true : !File.Exists(fileinfo.FullName);
                }
            }

            [Description("A flag indicating whether loading of this module failed.")]
            public bool LoadFailed
            {
                get { return loadfailed; }
            }

            [Description("The exception containing information about the failure to load this module.")]
            public Exception LoadFailedReason
            {
                get { return loadfailreason; }
            }

            [Description("The loaded module for this entry.")]
            public ProximityInputModule Module
            {
                get { return module; }
            }

            [Description("A flag indicating whether this module has been loaded.")]
            public bool IsLoaded
            {
                get { return module != null; }
            }

            [Description("Loads the module into program memory.")]
            public bool Load()
            {
                // Only module is checked, so an existing instance is kept, while an earlier
                // failure does not block a retry.
                if (IsLoaded) return true;
                try
                {
                    assembly = Assembly.LoadFrom(fileinfo.FullName);
                }
                catch (Exception e)
                {
                    module = null;
                    assembly = null;
                    loadfailed = true;
                    loadfailreason = e;
                    return false;
                }
                try
                {
                    foreach (Type t in assembly.GetTypes())
                    {
                        Type ti;
                        // Walks from the type up through its base classes, stopping before
                        // System.Object. The first match in GetTypes order ends the search, so any
                        // further module types in the same DLL are ignored.
                        for (ti = t; ti.BaseType != null; ti = ti.BaseType)
                        {
                            if (ti.Equals(typeof(ProximityInputModule)))
                            {
                                // Needs a public parameterless constructor. Any exception thrown
                                // here is caught below and recorded as the failure.
                                module = (ProximityInputModule)Activator.CreateInstance(t);
                                loadfailed = false;
                                loadfailreason = null;
                                return true;
                            }
                        }
                    }
                    // Reached only when no type in the assembly derives from ProximityInputModule.
                    module = null;
                    assembly = null;
                    loadfailed = true;
                    loadfailreason = new Exception("Entry point not found for " + 
                        fileinfo.Name + ".  Expected to find one class that implements IProximityInputModule interface.");
                    return false;
                }
                catch (Exception e)
                {
                    module = null;
                    assembly = null;
                    loadfailed = true;
                    loadfailreason = e;
                    return false;
                }
            }

            public override bool Equals(object obj)
            {
                // Compares full paths with ordinal, case-sensitive string equality. List.Remove in
                // DiscoverNewModules relies on this to drop files already known.
                return ((obj is Entry) && fileinfo.FullName.Equals(((Entry)obj).fileinfo.FullName));
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public int CompareTo(Entry other)
            {
                // Orders entries by full path, using culture-sensitive string comparison.
                return fileinfo.FullName.CompareTo(other.fileinfo.FullName);
            }
        }

        /// <summary>
        /// These signatures let each ThreadSafe...Call method pass itself to BeginInvoke and run
        /// again on the UI thread.
        /// </summary>
        private delegate void ThreadSafeControlCallDelegate(Control control, string member, object[] parameters);
        private delegate void ThreadSafeObjectCallDelegate(Control synch, object obj, string member, object[] parameters);
        private delegate void ThreadSafeComponentCallDelegate(Component component, string member, object[] parameters);

        /// <summary>
        /// Carried as the user state of each ReportProgress call from worker_DoWork. A null
        /// CurrentEntry marks the final report.
        /// </summary>
        private class WorkerProgress
        {
            public Entry CurrentEntry;
            /// <summary>
            /// Set on the report made after the entry's load, the one that tells how it went.
            /// </summary>
            public bool Loaded;

            public WorkerProgress(Entry entry)
            {
                CurrentEntry = entry;
            }
        }

        [Description("Occurs when the progress loading the list of modules changes.")]
        public event LoadProgressUpdatedHandler LoadProgressUpdated;
        [Description("Occurs when a module in the list fails to load.")]
        public event LoadFailedHandler LoadFailed;
        [Description("Occurs when all modules in the list have completed loading.")]
        public event LoadCompletedHandler LoadCompleted;
        [Description("Occurs when a module setting value is committed.")]
        public event SettingUpdatedHandler SettingUpdated;
        [Description("Occurs when a module setting value is requested.")]
        public event SettingRequestedHandler SettingRequested;
        [Description("Occurs when new modules are found.")]
        public event ModuleNotifyHandler NotifyNewModules;
        [Description("Occurs when updated modules are found.")]
        public event ModuleNotifyHandler NotifyUpdatedModules;
        [Description("Occurs when missing modules are found.")]
        public event ModuleNotifyHandler NotifyMissingModules;
        [Description("Occurs when a module produces a task request.")]
        public event TaskRequestedHandler TaskRequested;

        /// <summary>
        /// Holds every entry read from the saved setting or discovered in the directory; the other
        /// four lists hold entries taken from it.
        /// </summary>
        private List<Entry> knownmodules = new List<Entry>();
        /// <summary>
        /// Filled during loading. FinishLoad initializes, and Begin starts, exactly the modules in
        /// this list.
        /// </summary>
        private List<Entry> loadedmodules =new List<Entry>();
        /// <summary>
        /// Filled by FinishLoad. An entry lands in at most one of these three lists: failure takes
        /// precedence over new, and new over changed.
        /// </summary>
        private List<Entry> newmodules = new List<Entry>();
        private List<Entry> changedmodules = new List<Entry>();
        private List<Entry> failedmodules = new List<Entry>();

        /// <summary>
        /// Exists only while an asynchronous load runs; worker_RunWorkerCompleted disposes it and
        /// sets it back to null.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// A plain object, handed out through UpdateLock, for callers to lock on.
        /// </summary>
        private object updatelock = new object();

        public ModuleManager()
        {

        }

        /// <summary>
        /// Detaches the listed event handlers, calls End on each loaded module, then disposes every
        /// known entry, which disposes its module. Loaded entries are always drawn from the known
        /// list, so each loaded module is ended before it is disposed.
        /// </summary>
        public void Dispose()
        {
            LoadProgressUpdated = null;
            LoadFailed = null;
            LoadCompleted = null;
            SettingUpdated = null;
            SettingRequested = null;
            NotifyNewModules = null;
            NotifyUpdatedModules = null;
            NotifyMissingModules = null;
            foreach (Entry e in loadedmodules)
            {
                e.Module.End();
            }
            loadedmodules.Clear();
            newmodules.Clear();
            changedmodules.Clear();
            failedmodules.Clear();
            foreach (Entry e in knownmodules)
            {
                e.Dispose();
            }
            knownmodules.Clear();
        }

        [Description("Gets the number of known modules in the load list.")]
        public int KnownModuleCount
        {
            get { return knownmodules.Count; }
        }

        [Description("Gets the number of loaded modules in the list.")]
        public int LoadedModuleCount
        {
            get { return loadedmodules.Count; }
        }

        [Description("Gets the number of new modules in the load list.")]
        public int NewModuleCount
        {
            get { return newmodules.Count; }
        }

        [Description("Gets the number of changed modules in the load list.")]
        public int ChangedModuleCount
        {
            get { return changedmodules.Count; }
        }

        [Description("Gets the number of modules that have failed to load.")]
        public int FailedModuleCount
        {
            get { return failedmodules.Count; }
        }

        [Description("Gets the Mutex lock for module updates.")]
        public object UpdateLock
        {
            get { return updatelock; }
        }

        [Description("Gets the collection entries for loaded modules.")]
        public IEnumerable<Entry> LoadedModules
        {
            // Returns the live list rather than a copy, so it reflects later loads.
            get { return loadedmodules; }
        }

        [Description("Gets the collection of entries for new modules.")]
        public IEnumerable<Entry> NewModules
        {
            get { return newmodules; }
        }

        [Description("Gets the collection of entries for failed modules.")]
        public IEnumerable<Entry> FailedModules
        {
            get { return failedmodules; }
        }

        [Description("Gets the collection of entries for changed modules.")]
        public IEnumerable<Entry> ChangedModules
        {
            get { return changedmodules; }
        }

        [Description("Gets the collection of entries for known modules.")]
        public IEnumerable<Entry> KnownModules
        {
            get { return knownmodules; }
        }

        [Description("Handles a method call or sets a property value in a thread safe manner.")]
        public static void ThreadSafeControlCall(Control control, string member, params object[] parameters)
        {
            if (control == null) return;
            if (control.InvokeRequired)
            {
                ThreadSafeControlCallDelegate d = ThreadSafeControlCall;
                try
                {
                    control.BeginInvoke(d, control, member, parameters);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception thrown while calling " + member + " on "+control.GetType().Name+": " + e.Message);
                    throw e;
                }
            }
            else
            {
                // Looking up by name alone finds public methods only.
                MethodInfo myMethodInfo = control.GetType().GetMethod(member);
                if (myMethodInfo != null)
                {
                    if (myMethodInfo.IsPrivate) Console.WriteLine("ThreadSafeControlCall cannot invoke private method \"" + myMethodInfo.Name + "\"!");
                    try
                    {
                        myMethodInfo.Invoke(control, parameters);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception thrown while calling " + member + " on " + control.GetType().Name + ": " + e.Message);
                        throw e;
                    }
                }
                else
                {
                    PropertyInfo myPropertyInfo = control.GetType().GetProperty(member);
                    if (myPropertyInfo != null)
                    {
                        if (!myPropertyInfo.CanWrite) Console.WriteLine("ThreadSafeControlCall cannot invoke property \"" + myPropertyInfo.Name + "\" - writing is restricted!");
                        try
                        {
                            // Only the first parameter is used, as the property value.
                            myPropertyInfo.SetValue(control, parameters[0], null);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Exception thrown while calling " + member + " on " + control.GetType().Name + ": " + e.Message);
                            throw e;
                        }
                    }
                }
            }
        }

        [Description("Handles a method call or sets a property value in a thread safe manner.")]
        public static void ThreadSafeObjectCall(Control synch, object obj, string member, params object[] parameters)
        {
            if (synch == null) return;
            if (synch.InvokeRequired)
            {
                ThreadSafeObjectCallDelegate d = ThreadSafeObjectCall;
                try
                {
                    synch.BeginInvoke(d, synch, obj, member, parameters);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception thrown while calling " + member + " on " + synch.GetType().Name + ": " + e.Message);
                    throw e;
                }
            }
            else
            {
                MethodInfo myMethodInfo = obj.GetType().GetMethod(member);
                if (myMethodInfo != null)
                {
                    if (myMethodInfo.IsPrivate) Console.WriteLine("ThreadSafeControlCall cannot invoke private method \"" + myMethodInfo.Name + "\"!");
                    try
                    {
                        myMethodInfo.Invoke(obj, parameters);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception thrown while calling " + member + " on " + synch.GetType().Name + ": " + e.Message);
                        throw e;
                    }
                }
                else
                {
                    PropertyInfo myPropertyInfo = obj.GetType().GetProperty(member);
                    if (myPropertyInfo != null)
                    {
                        Console.WriteLine(synch.Name + ":" + myPropertyInfo.Name);
                        if (!myPropertyInfo.CanWrite) Console.WriteLine("ThreadSafeControlCall cannot invoke property \"" + myPropertyInfo.Name + "\" - writing is restricted!");
                        // This property set is not wrapped, so an exception from it propagates
                        // without the console message.
                        myPropertyInfo.SetValue(obj, parameters[0], null);
                    }
                }
            }
        }

        [Description("Handles a method call or sets a property value in a thread safe manner.")]
        public static void ThreadSafeComponentCall(Component component, string member, params object[] parameters)
        {
            if (Application.OpenForms.Count == 0) return;
            Form dispatcher = Application.OpenForms[0];
            if (dispatcher == null) return;
            if (dispatcher.InvokeRequired)
            {
                ThreadSafeComponentCallDelegate d = ThreadSafeComponentCall;
                try
                {
                    dispatcher.BeginInvoke(d, component, member, parameters);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception thrown while calling " + member + " on " + component.GetType().Name + ": " + e.Message);
                    throw e;
                }
            }
            else
            {
                MethodInfo myMethodInfo = component.GetType().GetMethod(member);
                if (myMethodInfo != null)
                {
                    if (myMethodInfo.IsPrivate) Console.WriteLine("ThreadSafeCall cannot invoke private method \"" + myMethodInfo.Name + "\"!");
                    try
                    {
                        myMethodInfo.Invoke(component, parameters);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception thrown while calling " + member + " on " + component.GetType().Name + ": " + e.Message);
                        throw e;
                    }
                }
                else
                {
                    PropertyInfo myPropertyInfo = component.GetType().GetProperty(member);
                    if (myPropertyInfo != null)
                    {
                        if (!myPropertyInfo.CanWrite) Console.WriteLine("ThreadSafeComponentCall cannot invoke property \"" + myPropertyInfo.Name + "\" - writing is restricted!");
                        myPropertyInfo.SetValue(component, parameters[0], null);
                    }
                }
            }
        }

        [Description("Returns a collection of unloaded module entries from a | delimited string.")]
        public static List<Entry> FromString(string data)
        {
            List<Entry> known = new List<Entry>();
            foreach(string s in data.Split(new char[]{'|'},StringSplitOptions.RemoveEmptyEntries))
            {
                known.Add(new Entry(s));
            }
            return known;
        }

        [Description("Returns a delimited string of module entry names from a collection of entries.")]
        public static string ToString(IEnumerable<Entry> entries)
        {
            string data = string.Empty;
            foreach (Entry e in entries)
            {
                data += e.ToString() + "|";
            }
            return data.Trim(new char[] { '|' });
        }

        [Description("Searches through a given directory for new modules.  Should only be called after info on known modules has been loaded!")]
        private List<Entry> DiscoverNewModules(DirectoryInfo directory, string filter)
        {
            List<Entry> discovered = new List<Entry>();
            if (!Directory.Exists(directory.FullName))
                throw new DirectoryNotFoundException("The directory " + directory.FullName + " was not found!");
            foreach (FileInfo fi in directory.GetFiles(filter))
            {
                discovered.Add(new Entry(fi));
            }
            foreach (Entry e in knownmodules)
            {
                discovered.Remove(e);
            }
            return discovered;
        }

        [Description("Returns a list of modules that have been modified since the last load.")]
        private List<Entry> DiscoverChangedModules(List<Entry> known)
        {
            List<Entry> modified = new List<Entry>();
            foreach (Entry e in known)
            {
                if (File.Exists(e.FileInfo.FullName) && e.IsModified && e.NotifyModified)
                    modified.Add(e);
            }
            return modified;
        }

        [Description("Returns a list of modules that no longer exist from a list of known modules.")]
        private List<Entry> DiscoverMissingModules(List<Entry> known)
        {
            List<Entry> missing= new List<Entry>();
            foreach (Entry e in known)
            {
                if (e.IsMissing) missing.Add(e);
            }
            return missing;
        }

        [Description("Determines the load list and loads the modules.  Invokes callbacks to confirm.")]
        public void Load(DirectoryInfo di, string filter, bool asynch)
        {
            string knownmodulesstring = "";
            if (SettingRequested != null)
                knownmodulesstring = (string)SettingRequested("KnownModules");
            knownmodules.AddRange(FromString(knownmodulesstring));
            // No new modules are loaded into this list, and any that are then loaded by discovery are added in
            // later.
            List<Entry> missing = DiscoverMissingModules(knownmodules);
            if (NotifyMissingModules != null && missing.Count > 0) NotifyMissingModules(missing);
            List<Entry> modified = DiscoverChangedModules(knownmodules);
            if (NotifyUpdatedModules != null && modified.Count > 0) NotifyUpdatedModules(modified);
            List<Entry> discovered = DiscoverNewModules(di, filter);
            if (NotifyNewModules != null && discovered.Count > 0) NotifyNewModules(discovered);
            // Discovered entries join the known list only after DiscoverNewModules has compared
            // against it.
            knownmodules.AddRange(discovered);
            List<Entry> toload = new List<Entry>();
            foreach (Entry e in knownmodules)
            {
                // Both old and newly discovered entries qualify if enabled and their files exist.
                if (e.LoadEnabled && !e.IsMissing)
                    toload.Add(e);
            }
            if (toload.Count > 0)
            {
                if (asynch)
                {
                    // BackgroundWorker raises ProgressChanged and RunWorkerCompleted through the
                    // synchronization context of the thread that started it; with WinForms that is
                    // the UI thread, where the shared lists are updated.
                    worker = new BackgroundWorker();
                    worker.WorkerReportsProgress = true;
                    worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                    worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                    worker.RunWorkerAsync(toload);
                }
                else
                {
                    Load(toload);
                }
            }
            else
            {
                // With nothing to load, FinishLoad still saves the known list, so modules left
                // unloaded are not reported as new again.
                if (LoadProgressUpdated != null)
                    LoadProgressUpdated(100,"No modules to load...");
                FinishLoad();
            }
        }

        [Description("Loads a list of modules from their entry definitions.")]
        private void Load(List<Entry> entries)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (LoadProgressUpdated != null)
                    LoadProgressUpdated((i + 1) * 100 / entries.Count, "Loading " + entries[i].FileInfo.Name + "...");
                entries[i].Load();
                if (entries[i].IsLoaded) loadedmodules.Add(entries[i]);
                if (entries[i].LoadFailed && LoadFailed != null) LoadFailed(entries[i]);
            }
            if (LoadProgressUpdated != null)
                LoadProgressUpdated(100, "Loading complete!");
            FinishLoad();
        }

        private void FinishLoad()
        {
            // Classification must come before the refresh below, which clears IsModified. A failed
            // entry is counted only as failed, even if it is also new or changed.
            foreach (Entry e in knownmodules)
            {
                if (e.LoadFailed)
                    failedmodules.Add(e);
                else if (e.IsNew)
                    newmodules.Add(e);
                else if (!e.IsMissing && e.IsModified)
                    changedmodules.Add(e);
            }
            // The files as found now are what the next start compares with, so a change is
            // reported once.
            foreach (Entry e in knownmodules)
                if (!e.IsMissing) e.FileInfo = e.FileInfo;
            // The saved string still includes entries whose files are missing, so they are
            // reported missing again on the next Load.
            if (SettingUpdated != null)
                SettingUpdated("KnownModules", ToString(knownmodules));

            //modulesettings are loaded and committed here for clarity
            string modulesettings = "";
            if (SettingRequested != null)
                modulesettings = (string)SettingRequested("ModuleSettings");
            // Every loaded module gets the same whole settings string, and is hooked to this
            // manager's setting and request handlers before LoadCompleted fires.
            foreach (Entry e in loadedmodules)
            {
                e.Module.Initialize(modulesettings);
                e.Module.ModuleSettingUpdated += new ModuleSettingUpdatedHandler(Module_ModuleSettingUpdated);
                e.Module.RequestRaised += new TaskRequestedHandler(Module_RequestRaised);
                e.remainingtime = e.Module.UpdateInterval;
            }
            if (LoadCompleted != null) LoadCompleted();
        }

        [Description("Start running all loaded modules.")]
        public void Begin()
        {
            foreach (Entry e in loadedmodules)
            {
                e.Module.Begin();
            }
        }

        private void Module_ModuleSettingUpdated(ModuleSettings sender, ModuleSettingUpdatedEventArgs e)
        {
            string modulesettings = "";
            if (SettingRequested != null)
                modulesettings = (string)SettingRequested("ModuleSettings");
            List<string> modulesetlist = new List<string>();
            modulesetlist.AddRange(modulesettings.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            // find value from the known set - don't attempt to load modules into views!
            bool found = false;
            for (int i = 0; i < modulesetlist.Count; i++)
            {
                // The '(' keeps owner ID 1 from matching a piece that starts with 12(. Every
                // matching piece is replaced, not just the first.
                if (modulesetlist[i].StartsWith(sender.Owner.ID.ToString() + "("))
                {
                    modulesetlist[i] = sender.ToString().Trim(new char[] { '|' });
                    found = true;
                }
            }
            if (!found) modulesetlist.Add(sender.ToString().Trim(new char[] { '|' }));
            string modulestring = "";
            foreach (string s in modulesetlist)
            {
                // Each piece is prefixed with '|', so the saved string starts with a bar. The
                // split on reading drops the empty first piece.
                modulestring += "|" + s;
            }
            if (SettingUpdated != null)
            {
                SettingUpdated("ModuleSettings", modulestring);
                e.Saved = true;
            }
        }

        private void Module_RequestRaised(ModuleRequest task)
        {
            if (TaskRequested != null)
                TaskRequested(task);
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker.Dispose();
            worker = null;
            FinishLoad();
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            WorkerProgress p = (WorkerProgress)e.UserState;
            if (p.CurrentEntry == null)
            {
                if (LoadProgressUpdated != null)
                    LoadProgressUpdated(100, "Loading complete!");
                return;
            }
            if (LoadProgressUpdated != null)
                LoadProgressUpdated(e.ProgressPercentage, "Loading " + p.CurrentEntry.FileInfo.Name + "...");
            // Progress is reported twice for each entry, before and after its load; only the
            // second tells how the load went, so LoadFailed is raised once.
            if (!p.Loaded) return;
            // The Contains check keeps an entry from being added twice to the loaded list.
            if (p.CurrentEntry.IsLoaded && !loadedmodules.Contains(p.CurrentEntry)) loadedmodules.Add(p.CurrentEntry);
            if (p.CurrentEntry.LoadFailed && LoadFailed != null) LoadFailed(p.CurrentEntry);
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<Entry> entries = (List<Entry>)e.Argument;
            for (int i = 0; i < entries.Count; i ++)
            {
                worker.ReportProgress((i + 1) * 100 / entries.Count, new WorkerProgress(entries[i]));
                entries[i].Load();
                Thread.Sleep(1000);
                worker.ReportProgress((i + 1) * 100 / entries.Count, new WorkerProgress(entries[i]) { Loaded = true });
            }
            // Percent 100 with a null entry, which worker_ProgressChanged turns into the
            // completion message.
            worker.ReportProgress(100, new WorkerProgress(null));
        }
    }
}
