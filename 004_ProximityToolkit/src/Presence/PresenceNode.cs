using System;
using System.Collections.Generic;
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// The part that presences and decorators share: a named node in the presence tree with child
    /// nodes, a frame relative to its parent, and the update cycle. Between BeginUpdate and
    /// EndUpdate a node takes values from the source with the highest confidence.
    /// </summary>
    [Description("A named node in the presence tree with an update cycle.")]
    public abstract class PresenceNode : TransformNodeBase, IPresenceNode
    {
        public event PresenceNodeHandler NodeAdded;
        public event PresenceNodeHandler NodeRemoved;

        protected IPresenceNode parent;
        protected string name;
        protected bool isvisible = false;
        protected bool isproxy = false;
        private float confidence = 0;
        private bool isupdating = false;
        private bool isabsolute = true;
        private bool selected = false;
        private bool modified = false;
        private List<IPresenceNode> nodes = new List<IPresenceNode>();

        protected PresenceNode(IPresenceNode parent, string name, bool isproxy)
            : base(parent as ITransformNode)
        {
            this.parent = parent;
            this.name = name;
            this.isproxy = isproxy;
        }

        public string Name
        {
            get { return name; }
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public IPresenceNode Parent
        {
            get { return parent; }
        }

        public virtual string NodeType
        {
            get { return GetType().Name.ToLower(); }
        }

        public virtual object Value
        {
            get { return this; }
        }

        public bool IsProxy
        {
            get { return isproxy; }
        }

        public bool IsUpdating
        {
            get { return isupdating; }
        }

        public bool IsVisible
        {
            get { return isvisible; }
            set { isvisible = value; modified = true; }
        }

        /// <summary>
        /// The confidence of the source that last updated this node in the current cycle.
        /// </summary>
        public float Confidence
        {
            get { return confidence; }
            set { confidence = value; modified = true; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// True when this node or one of its ancestors is selected.
        /// </summary>
        public bool BranchSelected
        {
            get { return selected || (parent is PresenceNode && ((PresenceNode)parent).BranchSelected); }
        }

        /// <summary>
        /// True when this node or a node below it took a value in the last update.
        /// </summary>
        public bool IsBranchModified
        {
            get
            {
                if (modified) return true;
                lock (nodes)
                    foreach (IPresenceNode n in nodes)
                        if (n is PresenceNode && ((PresenceNode)n).IsBranchModified) return true;
                return false;
            }
        }

        public IEnumerable<IPresenceNode> Nodes
        {
            get { lock (nodes) return nodes.ToArray(); }
        }

        public bool HasNodes
        {
            get { lock (nodes) return nodes.Count > 0; }
        }

        public object GetNodeLock()
        {
            return nodes;
        }

        public void AddNode(IPresenceNode node)
        {
            lock (nodes) nodes.Add(node);
            if (NodeAdded != null) NodeAdded(this, node);
        }

        public void RemoveNode(IPresenceNode node)
        {
            bool removed;
            lock (nodes) removed = nodes.Remove(node);
            if (removed && NodeRemoved != null) NodeRemoved(this, node);
        }

        /// <summary>
        /// The child node with the name, in any case, or null.
        /// </summary>
        public IPresenceNode GetNode(string name)
        {
            lock (nodes)
                foreach (IPresenceNode n in nodes)
                    if (string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase)) return n;
            return null;
        }

        /// <summary>
        /// The nearest node of the type, this one or an ancestor, or null.
        /// </summary>
        public IPresenceNode GetNodeRoot(Type type)
        {
            IPresenceNode n = this;
            while (n != null && !type.IsInstanceOfType(n))
                n = n is PresenceNode ? ((PresenceNode)n).parent : null;
            return n;
        }

        /// <summary>
        /// Starts an update cycle on this node and every node below it: each forgets the confidence
        /// of the last cycle, so the first source of this cycle is taken.
        /// </summary>
        public void BeginUpdate()
        {
            isupdating = true;
            confidence = 0;
            modified = false;
            OnBeginUpdate();
            RaiseUpdating();
            foreach (IPresenceNode n in Nodes)
                if (n is PresenceNode) ((PresenceNode)n).BeginUpdate();
        }

        public void EndUpdate()
        {
            foreach (IPresenceNode n in Nodes)
                if (n is PresenceNode) ((PresenceNode)n).EndUpdate();
            OnEndUpdate();
            isupdating = false;
            RaiseUpdated();
        }

        /// <summary>
        /// Takes an update from a source: refused when a source of equal or higher confidence has
        /// already updated this node in the cycle; otherwise the visibility is stored and the
        /// caller stores the values.
        /// </summary>
        protected bool Accept(float confidence, bool visible, bool absolute)
        {
            if (this.confidence >= confidence) return false;
            this.confidence = confidence;
            isvisible = visible;
            modified = true;
            if (visible) SetAbsolute(absolute);
            return true;
        }

        /// <summary>
        /// Switches between absolute (world) and relative (parent frame) values; the values held so
        /// far are carried into the new frame.
        /// </summary>
        public void SetAbsolute(bool absolute)
        {
            if (absolute == isabsolute) return;
            isabsolute = absolute;
            OnAbsoluteChanged(absolute ? GlobalTransform : GlobalTransform.Inverse);
        }

        /// <summary>
        /// The path of this node in the shared dictionary.
        /// </summary>
        public virtual string DictionaryKey
        {
            get
            {
                string prefix = parent is PresenceNode ? ((PresenceNode)parent).DictionaryKey : "";
                return prefix + "/" + GetType().Name.ToLower() + "_" + name.ToLower();
            }
        }

        /// <summary>
        /// Routes a change of the shared dictionary to the node below this one whose key it falls
        /// under; what no child takes goes to OnDispatchUnhandled.
        /// </summary>
        public bool DispatchUpdate(string key, object value, bool removed)
        {
            foreach (IPresenceNode n in Nodes)
            {
                PresenceNode pn = n as PresenceNode;
                if (pn != null && (key == pn.DictionaryKey || key.StartsWith(pn.DictionaryKey + "/")))
                    return pn.DispatchUpdate(key, value, removed);
            }
            return OnDispatchUnhandled(key, value, removed);
        }

        protected virtual bool OnDispatchUnhandled(string key, object value, bool removed)
        {
            return false;
        }

        public void SetSmoothFilter(double[] filter)
        {
            OnSetSmoothFilter(filter);
        }

        /// <summary>
        /// Draws this node, then the nodes below it.
        /// </summary>
        public virtual void Render(IRenderMediator r)
        {
            RenderNode(r);
            foreach (IPresenceNode n in Nodes)
                if (n is PresenceNode) ((PresenceNode)n).Render(r);
        }

        protected abstract void RenderNode(IRenderMediator r);
        internal virtual void RaiseUpdating() { }
        internal virtual void RaiseUpdated() { }

        protected virtual void OnBeginUpdate() { }
        protected virtual void OnEndUpdate() { }
        protected virtual void OnSetSmoothFilter(double[] filter) { }
        protected virtual void OnAbsoluteChanged(Matrix trans) { }

        public override string ToString()
        {
            return name;
        }
    }
}
