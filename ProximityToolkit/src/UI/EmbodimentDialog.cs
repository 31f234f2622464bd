/*
 * Builds its layout in code and fills the list once, from PresenceControl.Instances, with each
 * item tagged by its control. A 100 ms timer re-checks every item: it updates the status column,
 * enables OK only when every non-optional control has a presence and is ready, and sets
 * DialogResult to close the dialog when AutoDismissEmbodyDialog is set. The timer is disposed
 * together with the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProximityToolkit.UI
{
    /// <summary>
    /// Lists the PresenceControls and waits until the presences they need are there: OK is
    /// enabled once every one that is not optional is ready, and the dialog closes by itself then
    /// when the manager's AutoDismissEmbodyDialog is set. Cancel gives up the start.
    /// </summary>
    public class EmbodimentDialog : Form
    {
        private PresenceManager manager;
        private ListView lvPresences = new ListView();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();
        private Timer tmrCheck = new Timer();

        public EmbodimentDialog(PresenceManager manager)
        {
            this.manager = manager;

            lvPresences.Dock = DockStyle.Fill;
            lvPresences.View = View.Details;
            lvPresences.SmallImageList = new ImageList();
            lvPresences.Columns.Add("Presence", 160);
            lvPresences.Columns.Add("Status", 100);
            // The list is taken once here; controls created later do not appear.
            foreach (PresenceControl pc in PresenceControl.Instances)
            {
                // Icons are keyed by PresenceName and the item names that key; a control without
                // an icon gets a row with no image.
                if (pc.IconImage != null) lvPresences.SmallImageList.Images.Add(pc.PresenceName, pc.IconImage);
                ListViewItem item = lvPresences.Items.Add(pc.PresenceName, pc.PresenceName);
                // Empty status cell that the first tick fills, so SubItems[1] always exists.
                item.SubItems.Add("");
                item.Tag = pc;
            }

            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            // Stays disabled until a tick finds every required presence ready.
            btnOK.Enabled = false;
            btnOK.Dock = DockStyle.Right;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Dock = DockStyle.Right;
            Panel pnlButtons = new Panel();
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 28;
            pnlButtons.Controls.Add(btnOK);
            pnlButtons.Controls.Add(btnCancel);

            Controls.Add(lvPresences);
            Controls.Add(pnlButtons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(280, 180);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Waiting for presences";

            // Checks ten times a second.
            tmrCheck.Interval = 100;
            tmrCheck.Tick += new EventHandler(tmrCheck_Tick);
            tmrCheck.Start();
        }

        private void tmrCheck_Tick(object sender, EventArgs e)
        {
            bool ready = true;
            foreach (ListViewItem item in lvPresences.Items)
            {
                PresenceControl pc = (PresenceControl)item.Tag;
                // Reading Presence looks the presence up in the space.
                bool isready = pc.Presence != null && pc.IsReady;
                // Shows ready, otherwise optional for optional controls, otherwise waiting.
                item.SubItems[1].Text = isready ? "ready" : pc.IsOptional ? "optional" : "waiting";
                // With one ready control and one optional control not yet ready, ready stays true;
                // one waiting required control makes it false.
                ready &= isready || pc.IsOptional;
            }
            btnOK.Enabled = ready;
            if (ready && manager.AutoDismissEmbodyDialog)
                DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released only on an explicit dispose, not on finalization.
            if (disposing) tmrCheck.Dispose();
            base.Dispose(disposing);
        }
    }
}
