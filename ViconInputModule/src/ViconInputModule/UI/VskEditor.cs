using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ViconInputModule.UI
{
    /// <summary>
    /// Edits the skeleton (VSK) files in the module's VSK folder as text. Saving a file has the
    /// channels read again, so the subjects load the changed skeleton. Closing only hides the
    /// window, which the module shows again.
    /// </summary>
    [Description("Editor of the Vicon skeleton files.")]
    public class VskEditor : Form
    {
        private ViconInputModule module;
        private ListBox files = new ListBox { Dock = DockStyle.Left, Width = 180 };
        private TextBox text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9) };
        private Button save = new Button { Dock = DockStyle.Bottom, Text = "Save" };

        public VskEditor(ViconInputModule module)
        {
            this.module = module;
            Text = "VSK Editor";
            Size = new Size(760, 520);
            // Docking takes the last added control first: the button spans the bottom, the list
            // the left, and the text fills the rest.
            Controls.Add(text);
            Controls.Add(files);
            Controls.Add(save);
            files.SelectedIndexChanged += files_SelectedIndexChanged;
            save.Click += save_Click;
            FormClosing += VskEditor_FormClosing;
        }

        [Description("Lists the skeleton files of the VSK folder again.")]
        public void RefreshState()
        {
            files.Items.Clear();
            foreach (string f in Directory.GetFiles(module.VSKPath, "*.vsk"))
                files.Items.Add(Path.GetFileName(f));
            text.Text = "";
        }

        private string SelectedPath
        {
            get { return Path.Combine(module.VSKPath, (string)files.SelectedItem); }
        }

        void files_SelectedIndexChanged(object sender, EventArgs e)
        {
            text.Text = (files.SelectedItem == null) ? "" : File.ReadAllText(SelectedPath);
        }

        void save_Click(object sender, EventArgs e)
        {
            if (files.SelectedItem == null)
                return;
            File.WriteAllText(SelectedPath, text.Text);
            module.Connection.RequestSchemaUpdate();
        }

        void VskEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
