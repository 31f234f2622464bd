using System.Collections.Generic;
using System.Drawing;

using ProximityToolkit.Collision;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    // The relation interfaces are found by their simple names (IRelatable.GetRelationInterface),
    // so these names must stay as they are.

    public interface ILocatable
    {
        Vector3 Location { get; }
    }

    public interface IMovable : ILocatable
    {
        Vector3 Velocity { get; }
        Vector3 Acceleration { get; }
    }

    public interface IVisible
    {
        bool IsVisible { get; }
    }

    /// <summary>A presence that stays where it is placed, such as a display, volume or device.</summary>
    public interface IFixed : IMovable
    {
    }

    public interface IRotatable
    {
        Angle Angle { get; }
        Vector3 Axis { get; }
    }

    public interface IOrientable
    {
        Angle InclineAngle { get; }
        Angle AzimuthAngle { get; }
        Angle RollAngle { get; }
    }

    public interface IDirectable : ILocatable
    {
        string Name { get; }
        Vector3 Direction { get; }
        double TouchDistance { get; }
    }

    public interface IPointer : IDirectable, IVisible
    {
        Angle InclineAngle { get; }
        Angle AzimuthAngle { get; }
    }

    public interface IMarker : ILocatable, IVisible
    {
        string Name { get; }
    }

    public interface IMarkerCollection
    {
        IEnumerable<IMarker> Markers { get; }
    }

    public interface IPointerCollection
    {
        IEnumerable<IPointer> Pointers { get; }
    }

    public interface IRelatable
    {
        object GetRelationInterface(string name);
        object[] GetRelationInterfaces(string name);
        bool IsVisible { get; }
    }

    /// <summary>Two presences whose relations are looked at together.</summary>
    public class RelationPair
    {
        private IRelatable a, b;

        public RelationPair(IRelatable a, IRelatable b)
        {
            this.a = a;
            this.b = b;
        }

        public IRelatable A
        {
            get { return a; }
        }

        public IRelatable B
        {
            get { return b; }
        }
    }

    /// <summary>Where a pointer of one presence points on another.</summary>
    public class PointingEventArgs : PointerArgs
    {
        public PointingEventArgs(IDirectable pointer, ICollidible target)
            : base(pointer, target)
        {
        }

        public void Render(IRenderMediator r)
        {
            r.SetColor(Color.Cyan);
            r.DrawPoints(PresenceA.Location);
            if (PointsAt) r.DrawLine(new Vector3[] { PresenceA.Location, Intersection });
        }
    }

    /// <summary>Whether and where two presences collide.</summary>
    public class CollisionEventArgs : CollisionRelationEventArgs
    {
        public CollisionEventArgs(ICollidible a, ICollidible b)
            : base(a, b)
        {
        }
    }
}
