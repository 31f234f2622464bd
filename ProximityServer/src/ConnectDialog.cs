/*
 * Builds a fixed dialog that lists the loopback address and this machine's IPv4 addresses, and
 * fills in the address and port saved in the settings. OK closes the dialog only once the address
 * text parses, and callers then read SelectedIP and SelectedPort. Cancel closes it without any
 * check.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

using ProximityServer.Properties;

namespace ProximityServer
{
    /// <summary>
    /// Asks for the address and port the server serves on; it starts from the last ones used and
    /// offers this machine's addresses.
    /// </summary>
    public class ConnectDialog : Form
    {
        private ComboBox cbIP = new ComboBox();
        private NumericUpDown nudPort = new NumericUpDown();

        public ConnectDialog()
        {
            Text = "Connect To";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(280, 110);

            Controls.Add(new Label { Text = "Address:", Location = new Point(10, 14), AutoSize = true });
            cbIP.Location = new Point(80, 10);
            cbIP.Width = 190;
            // Loopback is always the first entry, even when no network interface is up.
            cbIP.Items.Add("127.0.0.1");
            // Only IPv4 addresses are listed, and an address found on several interfaces is added
            // once.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
                    if (a.Address.AddressFamily == AddressFamily.InterNetwork && !cbIP.Items.Contains(a.Address.ToString()))
                        cbIP.Items.Add(a.Address.ToString());
            // The saved address becomes the editable text even if it is not in the list, so a
            // typed address is accepted too.
            cbIP.Text = Settings.Default.LocalIP;
            Controls.Add(cbIP);

            Controls.Add(new Label { Text = "Port:", Location = new Point(10, 44), AutoSize = true });
            nudPort.Location = new Point(80, 40);
            // The range is set before Value because NumericUpDown throws when Value lies outside
            // it, and a saved port above the default maximum of 100 would fail.
            nudPort.Maximum = 65535;
            nudPort.Minimum = 1;
            nudPort.Value = Settings.Default.LocalPort;
            Controls.Add(nudPort);

            Button ok = new Button { Text = "OK", Location = new Point(114, 76) };
            ok.Click += ok_Click;
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 76) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        void ok_Click(object sender, EventArgs e)
        {
            IPAddress ip;
            // A failed parse leaves DialogResult unset, so the modal dialog stays open for another
            // try.
            if (!IPAddress.TryParse(cbIP.Text.Trim(), out ip))
            {
                MessageBox.Show("Please enter an IP address.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        public IPAddress SelectedIP
        {
            // Parses again on every read; this only succeeds for certain after OK, because
            // ok_Click checked the same trimmed text.
            get { return IPAddress.Parse(cbIP.Text.Trim()); }
        }

        public int SelectedPort
        {
            get { return (int)nudPort.Value; }
        }
    }
}
