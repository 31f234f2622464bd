// Stand-in for the outside GroupLab.Networking library, written from the project's calls
// (ProximityToolkit's Networking/*, PresenceManager, the server's frmMain). Only the members the tree uses exist.
using System;

namespace GroupLab.Networking
{
    /// <summary>State of a SharedDictionary's link.</summary>
    public enum ConnectionStatus { Closed, Opening, Open, Closing, Reconnecting }

    /// <summary>Why a subscription is notified. OnCreate is what callers use for entries they replay themselves.</summary>
    public enum SubscriptionNotification { OnCreate, ValueAdded, ValueChanged, ValueRemoved }

    public delegate void SubscriptionEventHandler(object sender, SubscriptionEventArgs e);

    /// <summary>
    /// Raised with SharedDictionary.Disconnected. Handlers that set Retry (with RetryIntervals) make the
    /// dictionary try again on that schedule after every handler has returned.
    /// </summary>
    public class DisconnectedEventArgs : EventArgs
    {
        private readonly bool expected;

        public DisconnectedEventArgs(bool expected) { this.expected = expected; }

        /// <summary>True when the close was asked for locally (Close), false for a lost or refused link.</summary>
        public bool Expected { get { return expected; } }
        public bool Retry { get; set; }
        public TimeSpan[] RetryIntervals { get; set; }
    }

    /// <summary>One change of one key, as delivered to a Subscription.</summary>
    public class SubscriptionEventArgs : EventArgs
    {
        private readonly SharedDictionary.Entry entry;
        private readonly object value;
        private readonly SubscriptionNotification reason;
        private readonly int? index;
        private readonly Guid originator;

        public SubscriptionEventArgs(SharedDictionary.Entry entry, object value, SubscriptionNotification reason, int? index, Guid originatorId)
        {
            this.entry = entry;
            this.value = value;
            this.reason = reason;
            this.index = index;
            this.originator = originatorId;
        }

        /// <summary>The full key that changed.</summary>
        public string Path { get { return entry.Path; } }
        /// <summary>The new value; for a removal, the value the key held.</summary>
        public object Value { get { return value; } }
        public SubscriptionNotification Reason { get { return reason; } }
        /// <summary>Index notifications are never raised here, so this is false unless a caller builds one.</summary>
        public bool HasIndex { get { return index.HasValue; } }
        /// <summary>Id (SharedDictionary.Connection.Id) of the dictionary that made the change.</summary>
        public Guid OriginatorId { get { return originator; } }
    }
}
