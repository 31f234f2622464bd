using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Base of every presence: the space, tracked presences, displays, volumes, devices and the
    /// values that decorators hold. Its relations are found by interface name on it or on the
    /// nodes below it.
    /// </summary>
    [Description("Base class of every presence.")]
    public abstract class PresenceBase : PresenceNode, IRelatable, IDisposable
    {
        public event RenderHandler PostRender;
        public event PresenceHandler DataUpdating;
        public event PresenceHandler DataUpdated;
        public event PresenceHandler EmbodimentChanged;

        protected Image icon = null;
        private bool renderenabled = true;
        private bool isembodied = false;

        public PresenceBase(IPresenceNode parent, string name, bool isProxy)
            : base(parent, name, isProxy)
        {
            InitProperties();
        }

        [Description("Gets or sets whether the presence is drawn.")]
        public bool RenderEnabled
        {
            get { return renderenabled; }
            set { renderenabled = value; }
        }

        [Description("Gets whether the presence holds data from the shared dictionary, on a client.")]
        public bool IsEmbodied
        {
            get { return isembodied; }
        }

        internal override void Received()
        {
            SetEmbodied(true);
        }

        /// <summary>
        /// A presence that the server removed leaves the client's space, no longer embodied.
        /// </summary>
        protected override void OnDispatchRemoved()
        {
            base.OnDispatchRemoved();
            SetEmbodied(false);
        }

        protected void SetEmbodied(bool embodied)
        {
            if (isembodied == embodied) return;
            isembodied = embodied;
            if (EmbodimentChanged != null) EmbodimentChanged(this);
        }

        [Description("Gets the object implementing the named relation interface: this presence or the nearest node below it.")]
        public object GetRelationInterface(string name)
        {
            object[] all = GetRelationInterfaces(name);
            return all.Length > 0 ? all[0] : null;
        }

        [Description("Gets every object implementing the named relation interface, nearest first.")]
        public object[] GetRelationInterfaces(string name)
        {
            List<object> found = new List<object>();
            Queue<IPresenceNode> queue = new Queue<IPresenceNode>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                IPresenceNode n = queue.Dequeue();
                if (n.GetType().GetInterface(name) != null) found.Add(n);
                foreach (IPresenceNode child in n.Nodes) queue.Enqueue(child);
            }
            return found.ToArray();
        }

        public override void Render(IRenderMediator r)
        {
            if (!renderenabled) return;
            base.Render(r);
            if (PostRender != null) PostRender(r);
        }

        protected override void RenderNode(IRenderMediator r)
        {
            OnRender(r);
        }

        [Description("Callback that renders a visualization of this presence.")]
        public virtual void OnRender(IRenderMediator r)
        {
        }

        [Description("Initializes any node properties that cannot be detected automatically.")]
        protected virtual void InitProperties()
        {
        }

        internal override void RaiseUpdating()
        {
            if (DataUpdating != null) DataUpdating(this);
        }

        /// <summary>
        /// A client's mirror tells of an update only where a value came in.
        /// </summary>
        internal override void RaiseUpdated()
        {
            if (DataUpdated != null && (!IsProxy || IsBranchModified)) DataUpdated(this);
        }

        /// <summary>
        /// Takes the presence out of the tree it hangs in.
        /// </summary>
        public virtual void Dispose()
        {
            if (parent is PresenceNode) ((PresenceNode)parent).RemoveNode(this);
            else Detach();
        }

        /// <summary>
        /// Starts the XML of a presence as Volume writes it: a "model" element that names the
        /// presence and its type.
        /// </summary>
        protected XmlElement CreateModel(XmlDocument xdoc)
        {
            XmlElement xe = xdoc.CreateElement("model");
            xdoc.AppendChild(xe);
            xe.SetAttribute("name", Name);
            xe.SetAttribute("type", GetType().ToString());
            return xe;
        }

        /// <summary>
        /// Throws unless the element is the XML of a presence of this type.
        /// </summary>
        protected void CheckModel(XmlElement xe)
        {
            if (xe.Attributes["type"] == null || xe.Attributes["type"].InnerText != GetType().ToString())
                throw new Exception("The document type does not match the target object.");
        }

        protected static void AddElement(XmlElement parent, string name, string text)
        {
            parent.AppendChild(parent.OwnerDocument.CreateElement(name)).InnerText = text;
        }

        /// <summary>
        /// A vector as the text "X Y Z", as Volume writes its vertices.
        /// </summary>
        protected static string ToText(Vector3 v)
        {
            return v.X + " " + v.Y + " " + v.Z;
        }

        protected static Vector3 ParseVector(string text)
        {
            string[] c = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(double.Parse(c[0]), double.Parse(c[1]), double.Parse(c[2]));
        }
    }
}
