// Stand-in for the outside GroupLab.Networking library, written from the project's calls
// (DictionaryManager.SetInspector; the server's dictionary window hosts it): a plain list of the keys
// and values of its Dictionary that follows changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GroupLab.Networking
{
    public class DictionaryInspector : UserControl
    {
        private readonly ListView list = new ListView();
        private readonly Timer refresh = new Timer();
        private readonly object sync = new object();
        private readonly SortedDictionary<string, string> rows = new SortedDictionary<string, string>(StringComparer.Ordinal);
        private bool dirty;
        private SharedDictionary dictionary;
        private Subscription sub;

        public DictionaryInspector()
        {
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.Columns.Add("Key", 260);
            list.Columns.Add("Value", 400);
            Controls.Add(list);
            // Notifications come on the dictionary's thread; the list is redrawn on the UI thread.
            refresh.Interval = 250;
            refresh.Tick += (s, e) => ShowRows();
            refresh.Start();
        }

        /// <summary>The dictionary shown; its current keys are listed, then each change.</summary>
        public SharedDictionary Dictionary
        {
            get { return dictionary; }
            set
            {
                if (sub != null) sub.Dispose();
                sub = null;
                dictionary = value;
                lock (sync)
                {
                    rows.Clear();
                    dirty = true;
                }
                if (value == null) return;
                sub = new Subscription();
                sub.BeginInit();
                sub.Notified += sub_Notified;
                sub.Dictionary = value;
                sub.Pattern = "/*";
                sub.EndInit();
                lock (sync)
                    foreach (SharedDictionary.Entry e in value.GetEntries("/*"))
                        rows[e.Path] = Describe(e.Value);
            }
        }

        private void sub_Notified(object sender, SubscriptionEventArgs e)
        {
            lock (sync)
            {
                if (e.Reason == SubscriptionNotification.ValueRemoved) rows.Remove(e.Path);
                else rows[e.Path] = Describe(e.Value);
                dirty = true;
            }
        }

        private static string Describe(object v) { return v == null ? "(null)" : v.ToString(); }

        private void ShowRows()
        {
            KeyValuePair<string, string>[] now;
            lock (sync)
            {
                if (!dirty) return;
                dirty = false;
                now = rows.ToArray();
            }
            list.BeginUpdate();
            list.Items.Clear();
            foreach (KeyValuePair<string, string> r in now)
                list.Items.Add(new ListViewItem(new[] { r.Key, r.Value }));
            list.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                refresh.Dispose();
                if (sub != null) sub.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
