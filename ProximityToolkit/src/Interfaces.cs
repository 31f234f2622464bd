using System;

using ProximityToolkit.Collision;
using ProximityToolkit.Visualization;

namespace ProximityToolkit
{
    /// <summary>
    /// A node in a tree of reference frames.
    /// </summary>
    public interface ITransformNode
    {
        Matrix GlobalTransform { get; }
        Matrix LocalTransform { get; }
        ITransformNode TransformParent { get; }
    }

    /// <summary>
    /// An object that can be tested for collision with another.
    /// </summary>
    public interface ICollidible
    {
        ICollidible CollisionObject { get; }
        Type CollisionType { get; }
        CollisionDetails CollidesWith(ICollidible obj);
        void RenderCollidible(IRenderMediator r);
    }

    /// <summary>
    /// A value whose history can be smoothed by a weighted filter.
    /// </summary>
    public interface ISmoothable
    {
        bool Smooth { get; set; }
        int Depth { get; set; }
        void SetSmoothFilter(double[] filtervector);
    }
}
