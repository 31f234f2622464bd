/*
 * Models a tracked presence: the input modules that feed it, a collision model, and decorators
 * created on demand. GetDecorator returns the child node of exactly the requested type, or builds
 * one with Activator, adds it as a node and starts its update if the presence is updating. The
 * collision model is kept in the presence's own frame, and CollisionObject places a fresh clone
 * with GlobalTransform on every read. OnDispatchUnhandled sends a key that no child took to the
 * decorator type the key names, creating that decorator through GetDecorator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ProximityToolkit.Collision;
using ProximityToolkit.Module;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// A person or object that input modules track. Its attributes are decorators, created the
    /// first time a module asks for them.
    /// </summary>
    [Description("A presence tracked by input modules.")]
    public class TrackedPresence : PresenceBase, ICollidible
    {
        /// <summary>
        /// Guarded by locking the list itself; Sources hands out an array copy so callers can
        /// iterate while modules are added.
        /// </summary>
        private List<ProximityInputModule> sources = new List<ProximityInputModule>();
        private CollisionBase model = null;

        public TrackedPresence(IPresenceNode parent, string name)
            : base(parent, name, parent.IsProxy)
        {
        }

        [Description("The input modules that update this presence.")]
        public IEnumerable<ProximityInputModule> Sources
        {
            get { lock (sources) return sources.ToArray(); }
        }

        [Description("Adds an input module to the sources of this presence.")]
        public void AddSource(ProximityInputModule source)
        {
            // A module already in the list is not added again.
            lock (sources)
                if (!sources.Contains(source)) sources.Add(source);
        }

        [Description("Gets the decorator of the type, creating it when the presence has none yet.")]
        public object GetDecorator(Type type)
        {
            // The type must match exactly, so a subclass of the requested type is not returned.
            foreach (IPresenceNode n in Nodes)
                if (n.GetType() == type) return n;
            // The type needs a constructor taking this presence and must derive from PresenceNode,
            // or the call or the cast throws.
            PresenceNode decorator = (PresenceNode)Activator.CreateInstance(type, this);
            AddNode(decorator);
            // A decorator created while the presence is updating begins its own update, so it
            // takes part in the one already under way.
            if (IsUpdating) decorator.BeginUpdate();
            return decorator;
        }

        [Description("Gets or sets the collision volume of the presence, in its own frame.")]
        public CollisionBase ModelCollisionVolume
        {
            get { return model; }
            set { model = value; }
        }

        [Description("Gets the collision volume placed where the presence is.")]
        public ICollidible CollisionObject
        {
            // Returns null when there is no model; otherwise each read makes a new clone, so
            // repeated reads return different objects.
            get { return model == null ? null : model.Clone(GlobalTransform); }
        }

        public Type CollisionType
        {
            get { return model == null ? null : model.CollisionType; }
        }

        public CollisionDetails CollidesWith(ICollidible obj)
        {
            return new CollisionDetails(this, obj);
        }

        public void RenderCollidible(IRenderMediator r)
        {
            ICollidible c = CollisionObject;
            if (c != null) c.RenderCollidible(r);
        }

        public override string NodeType
        {
            get { return "presence"; }
        }

        /// <summary>
        /// On a client, a key below the presence that no decorator holds yet brings the decorator.
        /// </summary>
        protected override bool OnDispatchUnhandled(string key, object value, bool removed)
        {
            Type type;
            string childname;
            GetChildSegment(key, out type, out childname);
            // A removal, a key that names no type, or a type not derived from DecoratorBase is
            // reported as unhandled, so a removal never creates a decorator.
            if (removed || type == null || !type.IsSubclassOf(typeof(DecoratorBase))) return false;
            return ((PresenceNode)GetDecorator(type)).DispatchUpdate(key, value, removed);
        }
    }
}
