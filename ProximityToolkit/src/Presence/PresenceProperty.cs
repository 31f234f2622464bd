using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// A value of a presence shown as a node of the tree: the named property of its target.
    /// </summary>
    [Description("A property of a presence, shown as a node.")]
    public class PresenceProperty : IPresenceNode
    {
        public event PresenceNodeHandler NodeAdded;
        public event PresenceNodeHandler NodeRemoved;

        private IPresenceNode owner;
        private object target;
        private PropertyInfo property;

        public PresenceProperty(IPresenceNode owner, object target, string propertyName)
        {
            this.owner = owner;
            this.target = target;
            this.property = target.GetType().GetProperty(propertyName);
        }

        public string Name
        {
            get { return property.Name; }
        }

        public string NodeType
        {
            get { return "data"; }
        }

        [Description("Gets the current value of the property.")]
        public object Value
        {
            get { return property.GetValue(target, null); }
        }

        public IEnumerable<IPresenceNode> Nodes
        {
            get { return new IPresenceNode[0]; }
        }

        public bool HasNodes
        {
            get { return false; }
        }

        public object GetNodeLock()
        {
            return this;
        }

        public bool Selected { get; set; }

        public bool IsProxy
        {
            get { return owner.IsProxy; }
        }

        private static IPresenceNode ParentOf(IPresenceNode node)
        {
            if (node is PresenceProperty) return ((PresenceProperty)node).owner;
            if (node is PresenceNode) return ((PresenceNode)node).Parent;
            return null;
        }

        /// <summary>
        /// The names from the presence down to the node, joined with dots.
        /// </summary>
        public static string GetInputPath(IPresenceNode node)
        {
            string path = "";
            for (IPresenceNode n = node; n != null && !(n is ProximitySpace); n = ParentOf(n))
                path = path.Length == 0 ? n.Name : n.Name + "." + path;
            return path;
        }

        /// <summary>
        /// The presence right below the space that the node belongs to; the space for the space
        /// itself, and null for null.
        /// </summary>
        public static PresenceBase GetPresenceRoot(IPresenceNode node)
        {
            PresenceBase root = null;
            for (IPresenceNode n = node; n != null; n = ParentOf(n))
            {
                if (n is PresenceBase) root = (PresenceBase)n;
                if (ParentOf(n) is ProximitySpace) break;
            }
            return root;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
