/*
 * Serves as the base for a user task that a module exposes. A subclass supplies its main panel and
 * button panel and runs custom setup through OnActivate. It records the outcome in successful and
 * raises Finished through SignalFinished when the user accepts or cancels.
 */
using System.ComponentModel;

using System.Windows.Forms;

namespace ProximityToolkit.Module
{
    public delegate void ModuleTaskHandler(ModuleTask task);

    /// <summary>
    /// Base class for user task interfaces.
    /// </summary>
    [Description("Base class for user task interfaces.")]
    public abstract class ModuleTask
    {
        [Description("Occurs when the user accepts or cancels the task.")]
        public event ModuleTaskHandler Finished;

        /// <summary>
        /// The constructor always overwrites this default, even when given null.
        /// </summary>
        protected string name = "(untitled task)";
        protected ProximityInputModule source;
        /// <summary>
        /// Stays false unless a subclass sets it.
        /// </summary>
        protected bool successful = false;

        public ModuleTask(string name, ProximityInputModule source)
        {
            this.name = name;
            this.source = source;
        }

        [Description("The title of this task.")]
        public string Name
        {
            get { return name; }
        }

        [Description("The module that owns this task.")]
        public ProximityInputModule Owner
        {
            get { return source; }
        }

        [Description("Gets whether the task was completed successfully and not cancelled.")]
        public bool Successful
        {
            get { return successful; }
        }

        [Description("Calls on the task to execute its activation procedure.")]
        public bool Activate()
        {
            // The result comes from OnActivate, which returns true unless it is overridden.
            return OnActivate();
        }

        [Description("Gets the task interface's main panel.")]
        public virtual Control GetPanel()
        {
            // Returns null unless a subclass overrides it.
            return null;
        }

        [Description("Gets the task interface's button panel.")]
        public virtual Panel GetButtons()
        {
            return null;
        }

        [Description("Callback for custom Activation actions.")]
        protected virtual bool OnActivate()
        {
            return true;
        }

        [Description("Function to manually signal the Finished event.")]
        protected void SignalFinished()
        {
            // The null check skips raising the event when no handler is subscribed.
            if (Finished != null) { Finished(this); }
        }
    }
}
