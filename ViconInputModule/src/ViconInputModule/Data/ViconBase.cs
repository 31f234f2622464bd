/*
 * Base for nodes in a tree of Vicon data structures, where each node holds a parent link, a
 * visibility flag, a local transform and data tags keyed by label. GlobalTransform walks up the
 * parent chain recursively. An update cycle starts with BeginUpdate, which resets visibility and
 * then calls the subclass hook, and ends with EndUpdate, which calls its own hook.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProximityToolkit;
using Matrix = ProximityToolkit.Matrix;

namespace ViconInputModule.Data {

	[Description("Base class for Vicon data structures.")]
	public abstract class ViconBase : ITransformNode {

		protected ViconBase viconparent = null;
		
		protected bool isvisible = false;
		/// <summary>
		/// Keyed by label only, so two tags with the same label but different subjects or markers
		/// cannot both be stored in one node.
		/// </summary>
		protected Dictionary<string, DataTag> dTags = new Dictionary<string, DataTag>();
		protected Matrix localtransform = Matrix.Identity(4);

		public ViconBase(ViconBase parent) {
			this.viconparent = parent;
		}

		[Description("Gets the collection of Vicon data tags belonging to this object.")]
		public List<DataTag> Tags {
			get {
				// Returns a new list on each call, so changing it leaves the stored tags
				// untouched.
				List<DataTag> res = new List<DataTag>();
				res.AddRange(dTags.Values);
				return res;
			}
		}

		[Description("Gets whether the data structure has tags.")]
		public bool HasTags { get { return dTags.Count > 0; } }

		[Description("Gets whether this data structure contains active data.")]
		public bool IsVisible { get { return isvisible; } }

		[Description("Gets the relative transformation effect that this node has on child nodes.")]
		public Matrix LocalTransform { get { return localtransform; } }

		[Description("Gets the over all transformation effect that parent nodes have on this node.")]
		public Matrix GlobalTransform {
			get {
				// The node's own local transform is not included. For a root R and its child C,
				// C's global transform is Identity * R.Local, and C's child gets R.Local *
				// C.Local.
				if (viconparent != null) return viconparent.GlobalTransform * viconparent.LocalTransform;
				return Matrix.Identity(4);
			}
		}

		[Description("Gets the parent data structure.")]
		public ViconBase ViconParent { get { return viconparent; } }

		[Description("Gets the parent transformation node.")]
		public ITransformNode TransformParent { get { return viconparent; } }

		[Description("Adds a data tag used to update this object.")]
		internal void AddTag(DataTag tag) {
			// A tag whose label is already stored replaces the old one instead of throwing.
			if (dTags.ContainsKey(tag.Label)) dTags[tag.Label] = tag;
			else dTags.Add(tag.Label, tag);
		}

		[Description("Clears all data tags in this object.")]
		internal void ClearTags() {
			dTags.Clear();
		}

		[Description("Signals the start of an update cycle.")]
		internal void BeginUpdate() {
			// Visibility starts false in every cycle and stays false unless something sets it
			// before the cycle ends.
			isvisible = false;
			OnBeginUpdate();
		}
		[Description("Callback when BeginUpdate is called.")]
		protected virtual void OnBeginUpdate() { }

		[Description("Signals the end of an update cycle.")]
		internal void EndUpdate() {
			OnEndUpdate();
		}
		[Description("Callback when EndUpdate is called.")]
		protected virtual void OnEndUpdate() { }

	}

}
