using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

using GroupLab.Networking;
using ProximityToolkit.Networking;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// The part that presences and decorators share: a named node in the presence tree with child
    /// nodes, a frame relative to its parent, and the update cycle. Between BeginUpdate and
    /// EndUpdate a node takes values from the source with the highest confidence. Over the shared
    /// dictionary a node is one Map at its DictionaryKey: the server's nodes write theirs, and a
    /// client's mirror nodes take them in.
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

        public virtual void SetName(string name)
        {
            this.name = name;
            if (output != null)
            {
                // The node is published under its name, so it is written again under the new one.
                PresenceDataOutput parentoutput = output.Parent;
                DictionaryManager dm = output.DictionaryManager;
                Detach();
                Attach(parentoutput, dm);
            }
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
            if (output != null && node is PresenceNode) ((PresenceNode)node).Attach(output);
            if (NodeAdded != null) NodeAdded(this, node);
        }

        public void RemoveNode(IPresenceNode node)
        {
            bool removed;
            lock (nodes) removed = nodes.Remove(node);
            if (removed && node is PresenceNode) ((PresenceNode)node).Detach();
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

        #region Shared dictionary
        private PresenceDataOutput output = null;
        private static Dictionary<string, Type> nodetypes = new Dictionary<string, Type>();

        /// <summary>
        /// The path of this node in the shared dictionary: its parent's, then its type name in
        /// lower case and its name.
        /// </summary>
        public string DictionaryKey
        {
            get
            {
                string prefix = parent is PresenceNode ? ((PresenceNode)parent).DictionaryKey : "";
                return prefix + "/" + KeySegment;
            }
        }

        private string KeySegment
        {
            get { return GetType().Name.ToLower() + "_" + name; }
        }

        /// <summary>
        /// Starts writing this node, and the nodes below it, under the given output, or, for the
        /// root of the tree, through the given dictionary manager.
        /// </summary>
        internal void Attach(PresenceDataOutput parentoutput, DictionaryManager dm = null)
        {
            output = new PresenceDataOutput(GetType(), KeySegment, Fill);
            if (parentoutput != null) parentoutput.AddSubkey(output);
            else output.DictionaryManager = dm;
            foreach (IPresenceNode n in Nodes)
                if (n is PresenceNode) ((PresenceNode)n).Attach(output);
        }

        /// <summary>
        /// Stops writing this node, and takes its keys out of the dictionary.
        /// </summary>
        internal void Detach()
        {
            if (output == null) return;
            if (output.Parent != null) output.Parent.RemoveSubkey(output);
            else output.Dispose();
            output = null;
        }

        /// <summary>
        /// Writes the changed values of the tree from this node down.
        /// </summary>
        protected void Flush()
        {
            if (output == null) return;
            output.Fill();
            output.Flush();
        }

        /// <summary>
        /// The fields that carry a node's state: its visibility, confidence and local transform,
        /// and the fields of plain values or value histories that its own class declares below
        /// PresenceBase or DecoratorBase.
        /// </summary>
        private IEnumerable<FieldInfo> PublishedFields()
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            yield return typeof(PresenceNode).GetField("isvisible", flags);
            yield return typeof(PresenceNode).GetField("confidence", flags);
            yield return typeof(TransformNodeBase).GetField("localtransform", flags);
            for (Type t = GetType(); t != typeof(PresenceBase) && t != typeof(DecoratorBase); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    Type ft = f.FieldType;
                    if (ft.IsPrimitive || ft == typeof(string) || ft == typeof(Vector3) || ft == typeof(Vector3[]) || ft == typeof(Angle)
                        || ft == typeof(Matrix) || ft == typeof(Rectangle) || ft == typeof(Vector3HistoryProperty) || ft == typeof(AngleHistoryProperty))
                        yield return f;
                }
        }

        private void Fill(PresenceDataOutput o)
        {
            foreach (FieldInfo f in PublishedFields())
            {
                object v = f.GetValue(this);
                if (v is Vector3HistoryProperty) v = ((Vector3HistoryProperty)v).Value;
                else if (v is AngleHistoryProperty) v = ((AngleHistoryProperty)v).Value;
                o[f.Name.ToLower()] = v;
            }
            OnFill(o);
        }

        /// <summary>
        /// Takes the values of a Map written by the server's node of the same key.
        /// </summary>
        private void Receive(Map m)
        {
            foreach (FieldInfo f in PublishedFields())
            {
                string k = f.Name.ToLower();
                if (!m.ContainsKey(k)) continue;
                object v = f.GetValue(this);
                if (v is Vector3HistoryProperty) ((Vector3HistoryProperty)v).Value = (Vector3)m[k];
                else if (v is AngleHistoryProperty) ((AngleHistoryProperty)v).Value = (Angle)m[k];
                else f.SetValue(this, m[k]);
            }
            modified = true;
            OnReceive(m);
            Received();
        }

        /// <summary>
        /// Routes a change of the shared dictionary: a change of this node's own key is taken in (a
        /// removal takes the node out of the tree); one below it goes to the child it falls under,
        /// and what no child takes goes to OnDispatchUnhandled.
        /// </summary>
        public virtual bool DispatchUpdate(string key, object value, bool removed)
        {
            string own = DictionaryKey;
            if (!(key + "/").StartsWith(own + "/", StringComparison.OrdinalIgnoreCase)) return false;
            if (key.Length == own.Length)
            {
                if (removed) OnDispatchRemoved();
                else if (value is Map) Receive((Map)value);
                return true;
            }
            foreach (IPresenceNode n in Nodes)
            {
                PresenceNode pn = n as PresenceNode;
                if (pn != null && (key + "/").StartsWith(pn.DictionaryKey + "/", StringComparison.OrdinalIgnoreCase))
                    return pn.DispatchUpdate(key, value, removed);
            }
            return OnDispatchUnhandled(key, value, removed);
        }

        protected virtual bool OnDispatchUnhandled(string key, object value, bool removed)
        {
            return false;
        }

        protected virtual void OnDispatchRemoved()
        {
            if (parent is PresenceNode) ((PresenceNode)parent).RemoveChild(this);
        }

        internal virtual void RemoveChild(PresenceNode child)
        {
            RemoveNode(child);
        }

        /// <summary>
        /// The node type and name of the first segment of a key below this node.
        /// </summary>
        protected void GetChildSegment(string key, out Type type, out string childname)
        {
            string segment = key.Substring(DictionaryKey.Length).Trim('/').Split('/')[0];
            string[] parts = segment.Split(new char[] { '_' }, 2);
            childname = parts.Length == 2 ? parts[1] : segment;
            type = FindNodeType(parts[0]);
        }

        /// <summary>
        /// The node class whose name, in lower case, is given, among the loaded assemblies; null
        /// when none is loaded (a module's own decorator on a client, say).
        /// </summary>
        private static Type FindNodeType(string lowername)
        {
            lock (nodetypes)
            {
                Type found;
                if (nodetypes.TryGetValue(lowername, out found)) return found;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                        if (t != null && t.IsSubclassOf(typeof(PresenceNode)) && !t.IsAbstract && t.Name.ToLower() == lowername) found = t;
                }
                nodetypes[lowername] = found;
                return found;
            }
        }

        protected virtual void OnFill(PresenceDataOutput o) { }
        protected virtual void OnReceive(Map m) { }
        internal virtual void Received() { }
        #endregion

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
