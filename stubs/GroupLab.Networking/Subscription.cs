// Stand-in for the outside GroupLab.Networking library, written from the project's calls
// (DictionaryManager.GetSubscription, PresenceDataInput, ProximityClientConnection).
using System;
using System.ComponentModel;

namespace GroupLab.Networking
{
    /// <summary>
    /// Watches the keys of one SharedDictionary that match Pattern ('*' any depth, '?' one segment).
    /// It becomes active at EndInit (or when Dictionary/Pattern are set outside BeginInit/EndInit), is
    /// notified of every add, change and remove after that (not of the entries already there), on the
    /// dictionary's event thread, one notification at a time, and stays attached across reconnects.
    /// </summary>
    public class Subscription : IDisposable, ISupportInitialize
    {
        private SharedDictionary dictionary;
        private string pattern;
        private bool initializing;
        private bool disposed;
        private volatile bool enabled = true;

        public event SubscriptionEventHandler Notified;

        public SharedDictionary Dictionary
        {
            get { return dictionary; }
            set { Detach(); dictionary = value; Attach(); }
        }

        public string Pattern
        {
            get { return pattern; }
            set { Detach(); pattern = value; Attach(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public void BeginInit() { initializing = true; }

        public void EndInit()
        {
            initializing = false;
            Attach();
        }

        public void Dispose()
        {
            disposed = true;
            Detach();
            Notified = null;
        }

        private void Attach()
        {
            if (!initializing && !disposed && dictionary != null && pattern != null)
                dictionary.AddSubscription(this);
        }

        private void Detach()
        {
            if (dictionary != null) dictionary.RemoveSubscription(this);
        }

        internal bool Matches(string path) { return PathPattern.Matches(pattern, path); }

        internal void Raise(SubscriptionEventArgs e)
        {
            SubscriptionEventHandler h = Notified;
            if (enabled && !disposed && h != null) h(this, e);
        }
    }
}
