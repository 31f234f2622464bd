using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace ViconInputModule.UI
{
    /// <summary>
    /// Asks for the address and port of the Nexus, sets them on the connection and, when asked
    /// to, connects. It closes with OK whether or not the connection was made; the caller checks
    /// IsConnected.
    /// </summary>
    [Description("Dialog to connect to the Vicon Nexus.")]
    public class ConnectionDialog : Form
    {
        private ViconConnection conn;
        private bool connect;
        private TextBox txtIP = new TextBox();
        private TextBox txtPort = new TextBox();

        /// <param name="useip">The address to offer, or null for the connection's.</param>
        /// <param name="useport">The port to offer, or 0 for the connection's.</param>
        public ConnectionDialog(ViconConnection conn, IPAddress useip, int useport, bool connect)
        {
            this.conn = conn;
            this.connect = connect;
            Text = "Connect to Vicon Nexus";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 110);
            FormRows.Add(this, 0, "Nexus IP", txtIP).Text = (useip ?? conn.IP).ToString();
            FormRows.Add(this, 1, "Nexus port", txtPort).Text = (useport != 0 ? useport : conn.Port).ToString();
            Button ok = new Button { Text = "Connect", Location = new Point(132, 76) };
            Button cancel = new Button { Text = "Cancel", Location = new Point(213, 76), DialogResult = DialogResult.Cancel };
            ok.Click += ok_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        void ok_Click(object sender, EventArgs e)
        {
            IPAddress ip;
            int port;
            if (!IPAddress.TryParse(txtIP.Text, out ip) || !int.TryParse(txtPort.Text, out port))
            {
                MessageBox.Show("Please enter an IP address and a port number.", "Connect to Vicon Nexus", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            conn.IP = ip;
            conn.Port = port;
            if (connect)
                conn.Connect();
            DialogResult = DialogResult.OK;
        }
    }
}
