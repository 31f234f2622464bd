using System.Drawing;
using System.Windows.Forms;

using ProximityToolkit;
using ProximityToolkit.Module;
using ProximityServer.Controls;

namespace ProximityServer.Tasks
{
    /// <summary>
    /// The part the server's task panels share: a title, a column of inputs, and OK and Cancel
    /// buttons in a panel of their own (the main window docks it apart from the inputs). OK keeps
    /// what the task changed; Cancel lets the owner undo it.
    /// </summary>
    public abstract class TaskPanel : UserControl, ITaskPanel
    {
        public event DialogResultHandler Completed;

        private Panel buttons = new Panel();
        private string title;
        protected FlowLayoutPanel body = new FlowLayoutPanel();

        protected TaskPanel(string title)
        {
            this.title = title;
            Size = new Size(240, 400);
            body.Dock = DockStyle.Fill;
            body.FlowDirection = FlowDirection.TopDown;
            body.WrapContents = false;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 30;
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Right };
            Button ok = new Button { Text = "OK", Dock = DockStyle.Right };
            cancel.Click += (s, e) => Cancel();
            ok.Click += (s, e) => Finish(DialogResult.OK);
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(body);
            Controls.Add(buttons);
        }

        public Control AsControl
        {
            get { return this; }
        }

        public Panel Buttons
        {
            get { return buttons; }
        }

        public string Title
        {
            get { return title; }
        }

        public void Cancel()
        {
            Finish(DialogResult.Cancel);
        }

        protected void Finish(DialogResult result)
        {
            if (result == DialogResult.OK) OnOK();
            else OnCancel();
            if (Completed != null) Completed(this, result);
        }

        protected virtual void OnOK() { }
        protected virtual void OnCancel() { }

        protected void AddLabel(string text)
        {
            body.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(220, 0) });
        }

        /// <summary>
        /// A point typed in or captured from a node dragged from the tree.
        /// </summary>
        protected CaptureInput AddPoint(string label, Vector3 value)
        {
            AddLabel(label);
            CaptureInput input = new CaptureInput { Width = 220 };
            input.SetValue(value, false);
            body.Controls.Add(input);
            return input;
        }
    }
}
