using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
	/// <summary>
	/// Decorator to represent a collection of pointers associated with a presence.
	/// </summary>
    [Description("Decorator to represent a collection of pointers associated with a presence.")]
    public class PointerDecorator : DecoratorBase, IPointerCollection
    {
		/// <summary>
		/// internal storage for all pointers
		/// </summary>
		private DataSet<IPointer> pointers = new DataSet<IPointer>();


		/// <summary>
		/// Initializes a new instance of the <see cref="PointerDecorator"/> class.
		/// </summary>
		/// <param name="parent">The parent node.</param>
        public PointerDecorator(IPresenceNode parent) : base(parent, "Pointers") { }


		/// <summary>
		/// Occurs when a pointer is added.
		/// </summary>
        [Description("Occurs when a pointer is added.")]
        public event PresencePointerHandler PointerAdded;

		/// <summary>
		/// Gets the collection of pointers.
		/// </summary>
		[Description("Gets the collection of pointers.")]
        public IEnumerable<IPointer> Pointers
        {
            get { return pointers; }
        }

		/// <summary>
		/// Gets a new or existing instance of the requested pointer.
		/// </summary>
		[Description("Gets a new or existing instance of the requested pointer.")]
        public IPointer GetPointer(string name)
        {
            // Pointer names are matched case-insensitively by lower-casing the key.
            if(pointers.ContainsKey(name.ToLower()))
                return pointers[name.ToLower()];

            // Unknown names create a pointer, which is only allowed during an update; lookups of
            // existing pointers work at any time.
            if (!IsUpdating)
                throw new Exception("Cannot modify value outside of update mode.");

            PresencePointer newpointer = new PresencePointer(this, name);
            pointers.AddItem(newpointer.Name.ToLower(), newpointer);
            AddNode(newpointer);
            // Always true here, because the check above threw otherwise; it brings the new pointer
            // into the parent's update cycle.
            if (IsUpdating) newpointer.BeginUpdate();
            if (PointerAdded != null) PointerAdded(newpointer);
            return newpointer;
        }

		/// <summary>
		/// Updates a specific pointer.
		/// </summary>
        [Description("Updates a specific pointer.")]
        public bool Update(DecoratorUpdateArgs args, string pointername, Vector3 newloc, Vector3 newdir)
        {
            // May create the pointer, so this throws outside update mode when the name is new.
            PresencePointer p = (PresencePointer)GetPointer(pointername);
            return p.Update(args.Confidence, args.IsVisible, args.IsAbsolute, newloc, newdir);
        }

		/// <summary>
		/// Updates all pointers with a new transformation.
		/// </summary>
		[Description("Updates all pointers with a new transformation.")]
        public void Update(IEnumerable<IPointer> pointers, Matrix transform)
        {
            foreach (var pointer in pointers)
            {
                // The parameter hides the field, so this loops over the incoming pointers and
                // merges each into the matching local pointer.
                var p = (PresencePointer)GetPointer(pointer.Name.ToLower());
                p.MergeUpdate(pointer, transform);
            }
        }

        #region Overrides

            public override string ToString()
            {
                return Name;
            }
        #region Network
        protected override bool OnDispatchUnhandled(string key, object value, bool removed)
        {
            if (base.OnDispatchUnhandled(key, value, removed))
                return true;

            // Strips this decorator's key prefix; the first path segment is expected to be
            // "<typename>_<pointername>" in lower case.
            string subkey = key.Replace(DictionaryKey, "");
            var parts = subkey.Trim('/').Split(new char[] { '/' }, 2);
            if (parts.Length >= 1)
                {
                    var name = parts[0].Split(new char[] { '_' }, 2);
                    // Only "presencepointer_..." segments are routed to a pointer; any other
                    // segment is reported as unhandled.
                    if(name.Length == 2 && name[0].Equals(typeof(PresencePointer).Name.ToLower()))
                        {
                            return ((PresencePointer)GetPointer(name[1])).DispatchUpdate(key, value, removed);
                        }
                }

            return false;
        }
        #endregion

        protected override void OnRender(IRenderMediator r)
        {
        }
        #endregion
    }
}
