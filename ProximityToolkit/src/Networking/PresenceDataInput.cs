using System;
using System.Collections.Generic;
using System.Linq;
using GroupLab.Networking;

namespace ProximityToolkit.Networking
{
	/// <summary>
	/// Provides an interface to sub keys of presence maps in shared dictionaries.
	/// </summary>
	public class PresenceDataInput : IDisposable
	{
		public event PresenceDataInputHandler Notified;

		private DictionaryManager dictman = null;
		private Subscription sub = null;
		private string root = "";
		private PresenceDataInput parent = null;
		private List<PresenceDataInput> subkeys = new List<PresenceDataInput>( );

		/// <summary>
		/// Starts as an empty Map so the indexer and ContainsKey work before any data arrives.
		/// </summary>
		private Map map = new Map( );


		/// <summary>
		/// Creates a new PresenceDataInput.
		/// </summary>
		public PresenceDataInput( DictionaryManager dictman, string root, string pattern, PresenceDataInputHandler callback ) 
		{
			this.root = root;
			this.Notified += callback;
			Set( dictman, pattern );
		}


		/// <summary>
		/// Builds a child input for a nested key; its pattern "path/?" subscribes to the entries
		/// one level under that path.
		/// </summary>
		public PresenceDataInput( DictionaryManager dictman, SubscriptionEventArgs e, PresenceDataInputHandler callback ) 
		{
			root = e.Path;
			if( e.Value is Map ) map = ( Map )e.Value;
			this.Notified += callback;
			Set( dictman, e.Path + "/?" );
		}


		/// <summary>
		/// Disposes of this proxy.
		/// </summary>
		public void Dispose( ) 
		{
			// Throws if Set never completed, since sub is only assigned there.
			sub.Enabled = false;
			sub.Dispose( );

			Notified = null;
		}

		/// <summary>
		/// Gets this presence's parent input.
		/// </summary>
		public PresenceDataInput Parent 
		{
			get { return parent; }
		}
		/// <summary>
		/// Gets the dictionary manager that manages the dictionary that contains the target presence data.
		/// </summary>
		public DictionaryManager DictionaryManager 
		{
			get { return dictman; }
		}
		/// <summary>
		/// Gets the dictionary that contains the target presence data.
		/// </summary>
		public SharedDictionary Dictionary 
		{
			get { return dictman.Dictionary; }
		}
		/// <summary>
		/// Gets the root under which proximity and kinected presence nodes are placed in the dictionary.
		/// </summary>
		public string Root 
		{
			get { return root; }
		}
		/// <summary>
		/// Gets the subscription pattern used to receive proximity data.
		/// </summary>
		public string Pattern 
		{
			get { return sub.Pattern; }
		}


		/// <summary>
		/// Gets the presence data value of the specified key.
		/// </summary>
		/// <param name="key">The key of the presence data to get.</param>
		/// <returns>The data at the specified key.</returns>
		public object this[string key] 
		{
			// Keys are lowercased here and in ContainsKey.
			get { if( map.ContainsKey( key.ToLower( ) ) ) return map[key.ToLower( )]; else return null; }
		}


		/// <summary>
		/// Sets up this proxy to receive presence data.
		/// </summary>
		/// <param name="dictman">The dictionary manager that manages the target dictionary.</param>
		/// <param name="pattern">The pattern used to subscribe to the target presence data.</param>
		private void Set( DictionaryManager dictman, string pattern ) 
		{
			this.dictman = dictman;

			sub = new Subscription( );
			sub.BeginInit( );
			sub.Notified += new SubscriptionEventHandler( sub_Notified );
			sub.Dictionary = this.dictman.Dictionary;
			sub.Pattern = pattern;
			sub.EndInit( );

			//Handle all subs that already exist
			foreach( SharedDictionary.Entry entry in dictman.Dictionary.GetEntries( pattern ) ) 
			{
				// Only the node's own key sets its map (here and in sub_Notified); with the pattern
				// "root/?" the other matching Maps are the children's.
				if( entry.Path == root && entry.Value is Map )
					map = ( Map )entry.Value;
				SubscriptionEventArgs e = new SubscriptionEventArgs( entry, entry.Value, SubscriptionNotification.OnCreate, null, dictman.Dictionary.Connection.Id );
				// Runs inside the constructor, so only the handler passed in is attached at this
				// point, and subkeys is still empty.
				sub_Notified( this, e );
			}
			

			Console.WriteLine( "Subscription: " + pattern );
		}

		/// <summary>
		/// Determines whether this presence data sub map contains the specified key.
		/// </summary>
		public bool ContainsKey( string key ) 
		{
			// Lower-cased as in the indexer.
			return map.ContainsKey( key.ToLower( ) );
		}

		/// <summary>
		/// Sets the parent.
		/// </summary>
		internal void SetParent( PresenceDataInput parent ) 
		{
			this.parent = parent;
		}

		/// <summary>
		/// Adds a presence data input to the subkeys.
		/// </summary>
		public void AddSubkey( PresenceDataInput input )
		{
			subkeys.Add( input );
			// Does not detach the input from an earlier parent's subkeys list.
			input.SetParent( this );
		}

		/// <summary>
		/// Removes a presence data input from the subkeys.
		/// </summary>
		public void RemoveSubkey( PresenceDataInput input )
		{
			subkeys.Remove( input );
			// Clears the parent only when it still points here, so an input that has since moved
			// to another parent keeps its link.
			if( input.Parent == this ) input.SetParent( null );
		}


		/// <summary>
		/// Handles an incoming change at the root level.
		/// </summary>
		internal void NotifyRoot( SubscriptionEventArgs e ) 
		{
			if( e.Value is Map )
				map = ( Map )e.Value;
			if( Notified != null ) Notified( this, e );
		}

		/// <summary>
		/// Hands notifications due to change in the shared shared dictionary.
		/// </summary>
		private void sub_Notified( object sender, SubscriptionEventArgs e ) 
		{
			Console.WriteLine( "{0}{1}: {2}", e.Reason, e.HasIndex ? " Index" : "", e.Path );

			// Index notifications are logged but never passed on to listeners.
			if( e.HasIndex ) return;

			foreach( PresenceDataInput pdi in subkeys ) 
			{
				// A path that exactly matches a child's root goes only to that child, and to the
				// first such child only; this input's map and listeners are left as they were.
				// Paths below a child's root are not matched here.
				if( e.Path.Equals( pdi.Root ) ) 
				{
					pdi.NotifyRoot( e );
					return;
				}
			}


			if( e.Path == root && e.Value is Map )
				map = ( Map )e.Value;
			if( Notified != null ) Notified( this, e );
		}
	}
}
