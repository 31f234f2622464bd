/*
 * Base of a presence's decorators. Each decorator is a named node that takes its proxy flag from
 * its parent. Every update passes through Accept with the update's confidence, visibility and
 * absolute flag, and a subclass stores its values only when Update returns true, as
 * LocationDecorator does.
 */
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Base of the decorators that give a tracked presence its attributes (location, motion,
    /// orientation, markers, pointers and the like).
    /// </summary>
    [Description("Base class of the decorators of a presence.")]
    public abstract class DecoratorBase : PresenceNode
    {
        public DecoratorBase(IPresenceNode parent, string name)
            : base(parent, name, parent.IsProxy)
        {
        }

        public override string NodeType
        {
            get { return "decorator"; }
        }

        [Description("Takes the common values of an update; false when a source of higher confidence already updated this decorator.")]
        public bool Update(DecoratorUpdateArgs args)
        {
            return Accept(args.Confidence, args.IsVisible, args.IsAbsolute);
        }

        protected override void RenderNode(IRenderMediator r)
        {
            // Tree rendering is routed to OnRender, so subclasses override only that hook.
            OnRender(r);
        }

        [Description("Callback that renders a visualization of this decorator's attributes.")]
        protected virtual void OnRender(IRenderMediator r)
        {
        }
    }
}
