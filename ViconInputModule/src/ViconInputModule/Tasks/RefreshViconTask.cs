using System;
using System.Windows.Forms;

using ProximityToolkit;
using ProximityToolkit.Module;

namespace ViconInputModule.Tasks
{
    /// <summary>
    /// Task to force a refresh of Vicon data, to shake off any state issues.
    /// </summary>
    [System.ComponentModel.Description("Task to force a refresh of Vicon data, to shake off any state issues.")]
    public class RefreshViconTask : ModuleTask
    {
        #region Private Members

        /// <summary>
        /// Refernce to the Vicon Connection.
        /// </summary>
        private ViconConnection conn;

        #endregion

        
        #region Constructors

        /// <summary>
        /// Creates a new RefreshViconTask instance.
        /// </summary>
        /// <param name="conn">The Vicon connection to refresh.</param>
        /// <param name="pim">The owning input module.</param>
        public RefreshViconTask(ViconConnection conn, ProximityInputModule pim)
            : base("Refresh Subjects", pim)
        {
            this.conn = conn;
        }
        #endregion

        #region Overridable Events

        protected override bool OnActivate()
        {
            // Disconnecting and then connecting again makes the source resend its schema, which
            // rebuilds subjects and drops stale tracking state.
            conn.Disconnect();
            conn.Connect();
            // Returns false at once and never waits for the reconnect to finish.
            return false;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Unsubscribes from VisibleChanged; it marks the task successful and signals that it has
        /// finished.
        /// </summary>
        private void pnl_VisibleChanged(object sender, EventArgs e)
        {
            ((Panel)sender).VisibleChanged -= pnl_VisibleChanged;
            successful = true;
            SignalFinished();
        }

        #endregion
    }
}
