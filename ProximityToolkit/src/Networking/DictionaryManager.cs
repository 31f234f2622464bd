/*
 * Wraps one SharedDictionary and turns its raw Connected and Disconnected callbacks into finer
 * events: first connect, reconnect, lost, dropped, refused and closed. Start and Stop set private
 * flags, and sd_Connected and sd_Disconnected read those flags to choose which event to raise.
 * Writes go through a ProximitySession, which can record them or, during playback, replace live
 * writes with replayed ones. A counter of updated keys runs alongside and is reset by callers.
 */
using System;
using System.Collections.Generic;
using GroupLab.Networking;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Net;

namespace ProximityToolkit.Networking {
	[Description("Base class for SharedDictionary connections.")]
	public abstract class DictionaryManager : IDisposable {
		#region Fields / Delegates / Events...
		[Description("Occurs when attempting to establish a connection.")]
		public event EventHandler Connecting;
		[Description("Occurs when a connection has been established.")]
		public event DictionaryConnectedHandler Connected;
		[Description("Occurs when a connection has been re-established after an interruption.")]
		public event EventHandler Reconnected;
		[Description("Occurs when a connection is about to be closed.")]
		public event EventHandler Disconnecting;
		[Description("Occurs when a connection has been closed.")]
		public event EventHandler Disconnected;
		[Description("Occurs when a connection has been interrupted.")]
		public event EventHandler<DisconnectedEventArgs> ConnectionLost;
		[Description("Occurs when a connection has been closed because of an interruption.")]
		public event EventHandler ConnectionDropped;
		[Description("Occurs when a connection attempt has failed.")]
		public event EventHandler ConnectionRefused;
		[Description("Occurs when a client connects/disconnects.")]
		public event EventHandler ClientsChanged;

		#region State
		/// <summary>
		/// Created by the constructor and released by Dispose; subclasses read and write it
		/// directly.
		/// </summary>
		protected SharedDictionary sd;
		/// <summary>
		/// These flags are set by Start and Stop and read by the dictionary callbacks. IsConnected
		/// combines connected with reconnected, and IsConnecting combines connecting with
		/// reconnecting.
		/// </summary>
		private bool connecting = false;
		private bool connected = false;
		private bool disconnecting = false;
		private bool reconnecting = false;
		private bool reconnected = false;
		protected bool hasthroughput = false;
		/// <summary>
		/// AddKey and RemoveKey always increment this, UpdateKey increments it only when it writes,
		/// and ResetUpdateCount sets it back to zero.
		/// </summary>
		protected int updatedkeys = 0;
		/// <summary>
		/// While true, UpdateKey still records to the session but skips the dictionary write and
		/// the count.
		/// </summary>
		protected bool overflow = false;
		#endregion

		#endregion

		public DictionaryManager() {
			sd = new SharedDictionary();
			sd.Connected += new EventHandler(sd_Connected);
			sd.Disconnected += new EventHandler<DisconnectedEventArgs>(sd_Disconnected);
			sd.ClientsChanged += new EventHandler(sd_ClientsChanged);

			// The session field initializer runs before this constructor body, so session is
			// already non-null here.
			this.session.RecordingStarted += new EventHandler(session_RecordingStarted);
			this.session.PlaybackEvent += new SessionPlaybackHandler(session_PlaybackEvent);
		}

		/// <summary>
		/// Detaches the connection event listeners before disposing the dictionary, so no further
		/// connection events reach them.
		/// </summary>
		public virtual void Dispose() {
			Connecting = null;
			Connected = null;
			Reconnected = null;
			Disconnecting = null;
			Disconnected = null;
			ConnectionLost = null;
			ConnectionDropped = null;
			ConnectionRefused = null;
			sd.Dispose();
		}


		#region Properties
		/// <summary>
		/// Defaults used by Start(bool): the loopback address and port 888.
		/// </summary>
		private IPAddress connip = IPAddress.Parse("127.0.0.1");
		private int connport = 888;
		[Description("Gets the target IP address for this connection.")]
		public IPAddress ConnectToIP {
			get { return connip; }
			set {
				// Changes are refused only while IsConnected; they are allowed during an attempt
				// that is still connecting.
				if (IsConnected) { throw new Exception("Cannot modify IP address while client is connected."); }
				connip = value;
			}
		}
		[Description("Gets the target Port for this connection.")]
		public int ConnectToPort {
			get { return connport; }
			set {
				if (IsConnected) { throw new Exception("Cannot modify Port while client is connected."); }
				connport = value;
			}
		}
		[Description("Gets whether the connection is currently established.")]
		public bool IsConnected { get { return connected || reconnected; } }
		[Description("Gets whether the connection is currently being established.")]
		public bool IsConnecting { get { return connecting || reconnecting; } }
		[Description("Gets whether the connection is currently being closed.")]
		public bool IsDisconnecting { get { return disconnecting; } }
		[Description("Gets whether the connection is currently attempting to re-establish itself after an interruption.")]
		public bool IsRetrying { get { return reconnecting; } }
		[Description("Gets whether this connection has seen any activity.")]
		public bool HasThroughput { get { return hasthroughput; } }
		/// <summary>
		/// Starts true and is cleared by Start. sd_Disconnected sets it, so Disconnected fires once
		/// per stop.
		/// </summary>
		private bool disconnected = true;
		[Description("Gets or sets the value of a given dictionary key.")]
		public object this[string path] {
			get { return sd[path]; }
			set { sd[path] = value; }
		}
		[Description("Gets the shared dictionary this manager owns.")]
		public SharedDictionary Dictionary { get { return sd; } }
		[Description("Gets the dictionary instance ID.")]
		public Guid ConnectionID { get { return sd.Connection.Id; } }
		[Description("Gets the count of connected clients.")]
		public int ConnectedCount { get { return sd.ConnectedDictionaries.Count; } }
		ProximitySession session = new ProximitySession();
		[Description("Gets the ProximitySession log.")]
		public ProximitySession Session { get { return session; } }
		[Description("Gets the number of pending outbound messages.")]
		public int PendingTransmission { get { return sd.PendingTransmitCount; } }
		[Description("Gets the total number of keys in the dictionary.")]
		public int TotalKeys { get { return sd.EntryCount; } }
		[Description("Gets the total number of updated keys in the dictionary.")]
		public int UpdatedKeyCount { get { return updatedkeys; } }
		[Description("Gets or sets whether the dictionary is in overflow handling mode.")]
		public bool OverflowMode { get { return overflow; } set { overflow = value; } }
		#endregion


		#region Control

		[Description("Attempts to establish this connection.")]
		public bool Start(bool wait) {
			return Start(connip.ToString(), connport, wait);
		}

		[Description("Attempts to establish this connection.")]
		public bool Start(string ip, int port, bool wait) {
			Console.WriteLine(this.GetType().Name + " :: Start");
			hasthroughput = false;

			if (!connected || ip != connip.ToString() || port != connport) {
				connip = IPAddress.Parse(ip);
				connport = port;
				if (connected) { this.Stop(true); } //start is called explicitly then this is a reset, stop it first
				sd.Url = "tcp://" + connip.ToString() + ":" + connport.ToString();
			}
			// Clears the stop and retry flags so the coming callbacks are read as a fresh
			// connection.
			this.disconnected = false;
			this.disconnecting = false;
			this.reconnecting = false;

			// Returns true when an open has begun or is already under way, and false while the
			// dictionary is retrying or in an unlisted state.
			switch (sd.Status) {
				//normal startup pathway, just connect
				case ConnectionStatus.Closed:
					connecting = true;
					// Connecting is raised only for non-waiting calls.
					if (!wait && Connecting != null) { Connecting(this, new EventArgs()); }
					sd.Open(wait);
					return true;
				//still closing? we must be restarting, so close then start up again
				case ConnectionStatus.Closing:
					this.connecting = true;
					// A pending close is waited out, then the dictionary is opened blocking,
					// whatever wait was.
					sd.Close(true);
					if (!wait && Connecting != null) { Connecting(this, new EventArgs()); }
					sd.Open(true);
					return true;
				case ConnectionStatus.Open:
					// Already open, so no dictionary callback is expected and Connected is raised
					// here directly.
					if (this.Connected != null) { Connected(this, connip.ToString(), connport); }
					return true;
				case ConnectionStatus.Opening:
					return true;
				case ConnectionStatus.Reconnecting:
					// The dictionary's own retry is left to run; this call reports false.
					connecting = true;
					return false;
				default:
					return false;
			}
		}

		[Description("Closes this connection.")]
		public bool Stop(bool wait) {
			Console.WriteLine(this.GetType().Name + " :: Stop");
			hasthroughput = false;
			connected = false;
			connecting = false;
			// Cleared too, so a stop during a retry leaves IsRetrying and IsConnecting false.
			reconnecting = false;
			// Returns true in every listed state. A close that is already closed raises
			// Disconnected at once; the other states wait for sd_Disconnected.
			switch (sd.Status) {
				//if its already closed, we're disconnected
				case ConnectionStatus.Closed:
					if (Disconnected != null) { Disconnected(this, new EventArgs()); }
					return true;
				//if its already in the middle of disconnecting, do nothing (another close notice is coming via CloseCallback)
				case ConnectionStatus.Closing:
					disconnecting = true;
					return true;
				//ok, its open, so we are disconnecting
				case ConnectionStatus.Open:
					disconnecting = true;
					if (!wait && Disconnecting != null) { Disconnecting(this, new EventArgs()); }
					sd.Close(wait);
					return true;
				//if it's in the middle of Opening we should continue, then reclose him once he's established
				case ConnectionStatus.Opening:
					// The link cannot be closed yet; the disconnecting flag makes sd_Connected
					// close it once it opens.
					disconnecting = true;
					if (!wait && Disconnecting != null) { Disconnecting(this, new EventArgs()); }
					return true;
				//if its in the middle of reconnecting, close it
				case ConnectionStatus.Reconnecting:
					disconnecting = true;
					// A retrying link is closed with a blocking call.
					sd.Close(true);
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region DictionaryOperations
		[Description("Add a value into the dictionary at the given key.")]
		public void AddKey(string path, object value) {
			// Recording happens before the write, so the session captures keys even when playback
			// suppresses the live write.
			if (session.IsRecording) {
				session.AddEntry(path, value);
			}
			// During playback the dictionary is fed by session_PlaybackEvent instead, yet the
			// counter below still increments.
			if (!session.IsPlaying) {
				sd.Add(path, value);
			}
			updatedkeys++;
		}
		[Description("Updates a value presumed to already exist in the dictionary at the given key.")]
		public void UpdateKey(string path, object value) {
			if (session.IsRecording) {
				session.AddEntry(path, value);
			}
			// Overflow mode drops the live update but still lets recording capture it.
			if (!session.IsPlaying && !overflow) {
				sd[path] = value;
				updatedkeys++;
			}
		}
		[Description("Removes the value from the dictionary at the given key.")]
		public void RemoveKey(string pattern) {
			if (session.IsRecording) {
				session.RemoveEntry(pattern);
			}
			if (!session.IsPlaying) {
				sd.Remove(pattern);
			}
			updatedkeys++;
		}
		[Description("Gets whether the given key or pattern exists in the dictionary.")]
		public bool ContainsKey(string pattern) {
			return sd.Contains(pattern);
		}

		[Description("Creates a new subscription on this dictionary.")]
		public Subscription GetSubscription(string pattern, SubscriptionEventHandler handler) {
			// Handler, dictionary and pattern are set between BeginInit and EndInit, so the
			// subscription is configured as one batch.
			Subscription sub = new Subscription();
			sub.BeginInit();
			sub.Notified += handler;
			sub.Dictionary = this.sd;
			sub.Pattern = pattern;
			sub.EndInit();
			return sub;
		}

		[Description("Gets a collection of dictionary entries matching a particular pattern.")]
		public IEnumerable<SharedDictionary.Entry> GetEntries(string pattern) {
			return sd.GetEntries(pattern);
		}


		[Description("Set an inspector for this dictionary.")]
		public void SetInspector(DictionaryInspector inspector) {
			// Attaches the inspector by pointing it at the owned dictionary.
			inspector.Dictionary = this.sd;
		}

		[Description("Resets the update key count to zero.")]
		public void ResetUpdateCount() {
			updatedkeys = 0;
		}

		#endregion

		#region Dictionary Event Handlers
		private void sd_Connected(object sender, EventArgs e) {
			Console.WriteLine(this.GetType().Name + " :: Connected");
			// Stop() while opening only sets disconnecting, so the link is closed here once it is
			// established.
			if (disconnecting) {
				sd.Close(false);
				return;
			}
			// First successful open after Start; connected becomes true and Connected carries the
			// target address and port.
			if (connecting && !connected) {
				connected = true;
				connecting = false;
				if (Connected != null) { Connected(this, connip.ToString(), connport); }
			} else if (reconnecting) {
				// A re-established link is connected again, like the first one.
				connected = true;
				reconnecting = false;
				if (Reconnected != null) { Reconnected(this, new EventArgs()); }
			}
		}

		/// <summary>
		/// The branches are checked in order, so a requested stop is never taken as a lost link.
		/// Example: an open link drops, so connected is true and reconnecting is false; retries are
		/// requested at 1 s, 5 s, 10 s, 30 s and 1 min, and ConnectionLost fires. If those retries
		/// end in another Disconnected, the reconnecting branch raises ConnectionDropped. A first
		/// open that fails while connecting raises ConnectionRefused.
		/// </summary>
		private void sd_Disconnected(object sender, DisconnectedEventArgs e) {
			Console.WriteLine(this.GetType().Name + " :: Disconnected");
			if (disconnecting && !disconnected) {
				disconnected = true;
				disconnecting = false;
				if (Disconnected != null) { Disconnected(this, e); }
			} else if (connected && !reconnecting) {
				e.Retry = true;
				e.RetryIntervals = new TimeSpan[] { new TimeSpan(0, 0, 1), new TimeSpan(0, 0, 5), new TimeSpan(0, 0, 10), new TimeSpan(0, 0, 30), new TimeSpan(0, 1, 0) };
				connected = false;
				reconnecting = true;
				if (ConnectionLost != null) { ConnectionLost(this, e); }
			} else if (reconnecting) {
				reconnecting = false;
				disconnected = true;
				if (ConnectionDropped != null) { ConnectionDropped(this, e); }
			} else if (connecting) {
				disconnected = true;
				connecting = false;
				if (ConnectionRefused != null) { ConnectionRefused(this, e); }
			}
		}

		void session_RecordingStarted(object sender, EventArgs e) {
			//see if we already have a snapshot
			if (session.LatestIndex.Ticks > 0) { return; }
			//record initial state
			foreach (SharedDictionary.Entry pair in sd.GetEntries("/*")) {
				session.AddInitialEntry(pair.Path, pair.Value);
			}
		}

		/// <summary>
		/// Replayed changes go straight to the dictionary, bypassing AddKey and RemoveKey, so they
		/// are neither recorded nor counted.
		/// </summary>
		void session_PlaybackEvent(ProximitySession session, string key, object value, bool removal) {
			if (removal) {
				sd.Remove(key);
			} else {
				sd.Add(key, value);
			}
		}


		#endregion

		void sd_ClientsChanged(object sender, EventArgs e) {
			// Forwarded with this manager as sender instead of the dictionary.
			if (this.ClientsChanged != null) { ClientsChanged(this, e); }
		}

	}
}
