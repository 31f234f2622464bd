/*
 * Shows a fixed dialog with the program name and the version of the running assembly.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ProximityServer
{
    /// <summary>Names the program and its version.</summary>
    public class frmAbout : Form
    {
        public frmAbout()
        {
            Text = "About Proximity Server";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(280, 100);
            Controls.Add(new Label
            {
                Text = "Proximity Server\nVersion " + Assembly.GetExecutingAssembly().GetName().Version,
                Location = new Point(10, 10),
                Size = new Size(260, 50)
            });
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(195, 66) };
            Controls.Add(ok);
            // One button serves as both accept and cancel, so Enter and Escape both close the
            // dialog with OK.
            AcceptButton = CancelButton = ok;
        }
    }
}
