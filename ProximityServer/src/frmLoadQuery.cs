/*
 * Lists module entries in a grid, each with its file name and a load checkbox. When OK is clicked,
 * every row's checkbox state is written back into its entry's LoadEnabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ProximityToolkit.Module;

namespace ProximityServer
{
    public partial class frmLoadQuery : Form
    {
        public frmLoadQuery(string caption,string message,Image icon, List<ModuleManager.Entry> entries, bool defaultload, bool enableselect)
        {
            InitializeComponent();

            this.Text = caption;

            lblMessage.Text = message;

            // When enableselect is false, the user cannot change the checkboxes, so every row
            // keeps defaultload.
            cLoad.ReadOnly = !enableselect;

            if (icon != null)
            {
                pbIcon.Image = icon;
            }
            else
            {
                pbIcon.Visible = false;
                // With no icon, the label moves left to where the hidden icon was and widens by
                // the same amount, so its right edge stays put.
                lblMessage.Bounds = new Rectangle(pbIcon.Left, lblMessage.Top, lblMessage.Width + (lblMessage.Left-pbIcon.Left), lblMessage.Height);
            }

            foreach (ModuleManager.Entry entry in entries)
            {
                DataGridViewRow row = new DataGridViewRow();
                // The row's Tag holds its entry, so ApplyStates can write the checkbox result back
                // to it.
                row.Tag = entry;
                DataGridViewTextBoxCell c1 = new DataGridViewTextBoxCell();
                c1.Value = entry.FileInfo.Name;
                row.Cells.Add(c1);

                DataGridViewCheckBoxCell c2 = new DataGridViewCheckBoxCell();
                c2.Value = defaultload;
                row.Cells.Add(c2);

                dgModules.Rows.Add(row);
            }
        }

        private void ApplyStates()
        {
            foreach (DataGridViewRow row in dgModules.Rows)
            {
                ModuleManager.Entry entry = (ModuleManager.Entry)row.Tag;
                // Cell 1 is the checkbox cell, whose value is turned into text and parsed back
                // into a bool.
                entry.LoadEnabled = Boolean.Parse(((DataGridViewCheckBoxCell)row.Cells[1]).Value.ToString());
            }
        }

        private void dgModules_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Console.WriteLine(e.ColumnIndex);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            ApplyStates();
        }
    }
}
