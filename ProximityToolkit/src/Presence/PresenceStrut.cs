using System;
using System.ComponentModel;


using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using ProximityToolkit.Collision;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Represents a strut or line that is between a person's reference points.
    /// </summary>
    public class PresenceStrut : TransformNodeBase, ICollidible
    {
        protected string name = "";
        /// <summary>
        /// Struts start hidden, and no member of this type changes the flag.
        /// </summary>
        protected bool isvisible = false;

        private Vector3 pointa, pointb;

        protected LineSegment line = null;

        public PresenceStrut(string name, ITransformNode parent)
            : base(parent)
        {
            this.name = name;
            line = new LineSegment(parent);
        }

        public PresenceStrut(string name, ITransformNode parent, Vector3 pointa, Vector3 pointb)
            : base(parent)
        {
            this.name = name;
            line = new LineSegment(parent);

            this.pointa = pointa;
            this.pointb = pointb;
        }

        public PresenceStrut(ITransformNode parent, PresenceMarker pointa, PresenceMarker pointb)
            : base(parent)
        {
            // A marker pair named "Head" and "Neck" gives the strut the name "Head to Neck".
            this.name = pointa.Name + " to " + pointb.Name;
            line = new LineSegment(parent);

            // Marker locations are read once here; later marker movement is not seen until Set is
            // called.
            this.pointa = pointa.Location;
            this.pointb = pointb.Location;
        }

        /// <summary>
        /// Gets the name of the strut.
        /// </summary>
        [Description("Gets the name of the strut.")]
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// If set to true, then the strut will be rendered or updated
        /// by the UI or 3d modeller, otherwise it will remain hidden.
        /// </summary>
        public bool IsVisible
        {
            get { return isvisible; }
        }

        /// <summary>
        /// Returns the first point of the strut.
        /// </summary>
        [Description("Returns the first point of the strut.")]
        public Vector3 PointA
        {
            get { return pointa; }
        }

        /// <summary>
        /// Returns the second point of the strut.
        /// </summary>
        [Description("Returns the second point of the strut.")]
        public Vector3 PointB
        {
            get { return pointb; }
        }

        public override string ToString()
        {
            return "Strut: " + name;
        }

        public void Set(Vector3 pointa, Vector3 pointb)
        {
            this.pointa = pointa;
            this.pointb = pointb;
        }

        #region ICollidible Members

        /// <summary>
        /// Callers get the shared segment itself, whose points reflect the last CollidesWith call,
        /// not necessarily the latest Set.
        /// </summary>
        public ICollidible CollisionObject
        {
            get
            {
                return line;
            }
        }

        public Type CollisionType
        {
            get
            {
                // Delegates to the segment, so the strut reports the line segment's collision type
                // rather than its own.
                return CollisionObject.CollisionType;
            }
        }

        public CollisionDetails CollidesWith(ICollidible obj)
        {
            // The cached segment is refreshed from the current end points on every test, because
            // Set on the strut only stores the points and does not update it.
            line.Set(pointa, pointb);
            return line.CollidesWith(obj);
        }

        public void RenderCollidible(IRenderMediator r)
        {
            // Draws straight from the stored points, so rendering reflects Set immediately even
            // before any collision test.
            r.DrawLine(new Vector3[] { pointa, pointb }, false);
        }
        #endregion
    }
}
