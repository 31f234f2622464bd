using System;
using System.Collections.Generic;
using GroupLab.Networking;
using ProximityToolkit.Presence;
using System.Threading;

namespace ProximityToolkit.Networking {
	[System.ComponentModel.Description("Handles a client connection to the SharedDictionary.")]
	public class ProximityClientConnection : DictionaryManager {
		#region Fields / Delegates / Events...
		private Dictionary<string, ProximitySpace> spaces = new Dictionary<string, ProximitySpace>();
		private ProximitySpace defaultspace = null;
		private Subscription subSpaces = null;


		[System.ComponentModel.Description("Signalled when a ProximitySpace is added.")]
		public event ClientProximitySpaceHandler SpaceAdded;
		[System.ComponentModel.Description("Signalled when a ProximitySpace is removed.")]
		public event ClientProximitySpaceHandler SpaceRemoved;

		#endregion

		#region Constructors..
		/// <summary>
		/// Each instance raises the minimum worker thread count by 4 and Dispose lowers it by 4, so
		/// every instance must be disposed exactly once to keep the pool minimum balanced.
		/// </summary>
		public ProximityClientConnection() {
			int wt, cpt;

			ThreadPool.GetMinThreads(out wt, out cpt);
			ThreadPool.SetMinThreads(wt + 4, cpt);
			ThreadPool.GetMinThreads(out wt, out cpt);

			Connected += new DictionaryConnectedHandler(ClientDictionaryManager_Connected);
			Disconnected += new EventHandler(ClientDictionaryManager_Disconnected);
		}

		void ClientDictionaryManager_Connected(object sender, string ip, int port) {
			// A new subscription to every top-level key is made on each connect and disposed on
			// disconnect.
			subSpaces = GetSubscription("/*", new SubscriptionEventHandler(subSpaces_Notified));
		}

		void ClientDictionaryManager_Disconnected(object sender, EventArgs e) {
			if (subSpaces != null) { subSpaces.Dispose(); }
			subSpaces = null;
		}


		public override void Dispose() {
			int wt, cpt;
			ThreadPool.GetMinThreads(out wt, out cpt);
			ThreadPool.SetMinThreads(wt - 4, cpt);
			ThreadPool.GetMinThreads(out wt, out cpt);
			base.Dispose();
		}
		#endregion

		#region Properties
		[System.ComponentModel.Description("Returns the collection of ProximitySpaces.")]
		public IEnumerable<ProximitySpace> Spaces { get { return spaces.Values; } }
		/// <summary>
		/// The base Session is hidden here as private.
		/// </summary>
		private ProximitySession Session { get { return base.Session; } }
		#endregion

		#region Methods
		[System.ComponentModel.Description("Get the first available ProxmitySpace.")]
		public ProximitySpace GetSpace() {
			//no name? use the default space.
			if (defaultspace == null) {
				defaultspace = new ProximitySpace(this, true);
			}
			return defaultspace;
		}

		[System.ComponentModel.Description("Gets the ProximitySpace with the given name, whether it exists yet or not.")]
		public ProximitySpace GetSpace(string name) {
			//if it exists in the cache, return it
			if (spaces.ContainsKey(name.ToLower())) { return spaces[name.ToLower()]; }
			//otherwise create a new ProximitySpace
			ProximitySpace space = new ProximitySpace(this, name);
			//and if default hasnt been set yet, this is it.
			if (defaultspace == null) { defaultspace = space; }
			//add it to the cache and send the local update, and return it.
			spaces.Add(name.ToLower(), space);
			// The space is cached before it is published to the dictionary.
			space.AddToSD(this);
			return space;
		}


		#endregion

		#region Event Handlers

		#region ProximitySpace CRUD Event Handlers
		private void subSpaces_Notified(object sender, SubscriptionEventArgs e) {
			hasthroughput = true;
			string path = e.Path;
			string[] paths, segments;
			//take the first path segment of the message
			segments = path.Trim('/').Split(new char[] { '/' }, 2);
			// A first segment without '_' names no space, and is left alone.
			if (segments.Length >= 1 && segments[0].Contains("_")) {
				//split it into two parts, "Space" and "Name(/IsObjectContainer)"
				paths = segments[0].Split(new char[] { '_' }, 2);
				string key = paths[1].ToLower();
				//its a new space, so fire the space event
				if (paths.Length >= 1 && !spaces.ContainsKey(key)) {
					ProximitySpace space = null;
					//if we havent claimed a space yet, its already instantiated as our main proximity space
					if (defaultspace != null && !defaultspace.IsEmbodied) {
						defaultspace.SetName(paths[1]);
						spaces.Add(key, defaultspace);
						space = defaultspace;
					}
					//otherwise lets make a new one
					else {
						space = GetSpace(paths[1]);
					}
					if (this.SpaceAdded != null) { SpaceAdded(space); }
				}
				//now we have a space, so fling the event along.
				spaces[key].DispatchUpdate(e.Path, e.Value, e.Reason == SubscriptionNotification.ValueRemoved);
				//and if its not a deeper object update, and a removal has occured, we fire a removal event
				if (segments.Length == 1 && e.Reason == SubscriptionNotification.ValueRemoved && spaces.ContainsKey(key)) {
					ProximitySpace space = GetSpace(paths[1]);
					spaces.Remove(key);
					if (this.SpaceRemoved != null) { SpaceRemoved(space); }
					space.Dispose();
				}
			}
		}
		#endregion

		#endregion

	}
}
