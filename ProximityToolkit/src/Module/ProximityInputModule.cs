/*
 * Gives input modules a common lifecycle. The public calls Initialize, Begin, Update, Render, End
 * and Dispose each forward to a protected virtual hook that a subclass overrides. Initialize hands
 * the combined settings text to the module's ModuleSettings before OnInitialize runs, so the hook
 * sees the loaded values. A presence removal that a subclass asks for is queued in a locked list
 * and applied only after OnUpdate returns, so no presence leaves the space while a subclass is
 * updating it. Setting changes and task requests reach listeners through the two events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Module
{
    /// <summary>
    /// Base class of the input modules that the server loads: each one feeds the presences that a
    /// tracking source sees into the space when the module manager updates it.
    /// </summary>
    [Description("Base class of the input modules.")]
    public abstract class ProximityInputModule : IDisposable
    {
        public event ModuleSettingUpdatedHandler ModuleSettingUpdated;
        public event TaskRequestedHandler RequestRaised;

        /// <summary>
        /// A new Guid for each instance, so two instances of the same module class still have
        /// different IDs.
        /// </summary>
        protected Guid id = Guid.NewGuid();
        /// <summary>
        /// Starts at full confidence; this base class never reads it.
        /// </summary>
        protected float confidence = 1.0f;
        protected Control propertypage = null;
        /// <summary>
        /// Default of 30 ms, returned by the virtual UpdateInterval unless a subclass overrides the
        /// property instead.
        /// </summary>
        protected int updateinterval = 30;
        private ModuleSettings settings;
        /// <summary>
        /// Names queued by FlagRemoval; the list is also the lock object that guards it.
        /// </summary>
        private List<string> removals = new List<string>();

        public ProximityInputModule()
        {
            // Created in the base constructor, so the settings exist before any subclass
            // constructor body runs and subclasses may call DefineSetting there.
            settings = new ModuleSettings(this);
        }

        public abstract string FriendlyName { get; }

        public Guid ID
        {
            get { return id; }
        }

        public ModuleSettings Settings
        {
            get { return settings; }
        }

        [Description("Gets the page that edits the module's settings, or null.")]
        public Control PropertyPage
        {
            get { return propertypage; }
        }

        [Description("Gets the time between updates, in milliseconds.")]
        public virtual int UpdateInterval
        {
            get { return updateinterval; }
        }

        [Description("Reads this module's settings from those of every module, then initializes it.")]
        public void Initialize(string allmodulesettings)
        {
            settings.Load(allmodulesettings);
            OnInitialize();
        }

        public void Begin()
        {
            OnBegin();
        }

        public void End()
        {
            OnEnd();
        }

        [Description("Updates the space from the module's source, then removes the presences it flagged.")]
        public void Update(ProximitySpace space)
        {
            // The subclass update runs first. A name flagged during OnUpdate is therefore removed
            // in this same call.
            OnUpdate(space);
            lock (removals)
            {
                // A name flagged twice is removed twice; ProximitySpace.RemoveItem returns early
                // for an absent name, so the second call does nothing.
                foreach (string name in removals) space.RemovePresence(name);
                removals.Clear();
            }
        }

        public void Render(IRenderMediator r)
        {
            OnRender(r);
        }

        public void Dispose()
        {
            OnDispose();
        }

        protected void DefineSetting(string key, string defaultvalue)
        {
            settings.Define(key, defaultvalue);
        }

        protected void RaiseRequest(ModuleRequest request)
        {
            // With no subscriber the request is dropped.
            if (RequestRaised != null) RequestRaised(request);
        }

        [Description("Marks a presence to be taken out of the space at the next update.")]
        protected void FlagRemoval(string presencename)
        {
            // Takes the lock that Update holds while draining. A flag raised during the drain
            // waits until the list is cleared, and then stays queued for the next update.
            lock (removals) removals.Add(presencename);
        }

        protected ToolStripItem MakeMenuItem(string text, Image img, EventHandler click)
        {
            return new ToolStripMenuItem(text, img, click);
        }

        internal void OnSettingUpdated(ModuleSettings sender, ModuleSettingUpdatedEventArgs e)
        {
            if (ModuleSettingUpdated != null) ModuleSettingUpdated(sender, e);
        }

        public virtual Dictionary<string, Image> GetSmallNodeIcons()
        {
            // The defaults return empty collections rather than null, so callers can enumerate the
            // result without checks.
            return new Dictionary<string, Image>();
        }

        public virtual Dictionary<string, Image> GetMediumNodeIcons()
        {
            return new Dictionary<string, Image>();
        }

        public virtual ToolStripItem[] GetMenuItems()
        {
            return new ToolStripItem[0];
        }

        public virtual ToolStrip[] GetToolbars()
        {
            return new ToolStrip[0];
        }

        protected virtual void OnInitialize() { }
        protected virtual void OnBegin() { }
        protected virtual void OnEnd() { }
        public virtual void OnDispose() { }
        protected virtual void OnUpdate(ProximitySpace space) { }
        protected virtual void OnRender(IRenderMediator r) { }
    }
}
