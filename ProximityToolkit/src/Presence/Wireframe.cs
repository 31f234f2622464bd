/*
 * Stores a polygon model as a vertex list and polygons that refer to those vertices by index. One
 * lock object, also exposed as DataLock, guards both lists, and readers get array copies.
 * BeginDefining and EndDefining only set a flag, without taking the lock. RenderDefinition draws
 * just the vertices as large yellow points. Render draws each polygon as a filled fan when solid
 * or a closed outline otherwise, then draws every vertex.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// A polygon model: vertices and the polygons that join them by index. While it is being
    /// defined only its vertices are drawn.
    /// </summary>
    [Description("A polygon model of vertices and polygons.")]
    public class Wireframe
    {
        /// <summary>A polygon, as the indices of its corner vertices.</summary>
        public class Polygon
        {
            /// <summary>
            /// Each index must refer to a vertex that exists when Render runs, or the lookup there
            /// throws; the default three corners all point at vertex 0.
            /// </summary>
            public int[] Corners = new int[3];
        }

        private List<Vector3> vertices = new List<Vector3>();
        private List<Polygon> polygons = new List<Polygon>();
        private bool issolid = false;
        private bool isdefining = false;
        private object datalock = new object();

        public bool IsSolid
        {
            get { return issolid; }
            set { issolid = value; }
        }

        public bool IsDefining
        {
            get { return isdefining; }
        }

        /// <summary>
        /// Callers can lock this to make several edits appear to readers as one change.
        /// </summary>
        public object DataLock
        {
            get { return datalock; }
        }

        public Vector3[] Vertices
        {
            get { lock (datalock) return vertices.ToArray(); }
        }

        public IEnumerable<Polygon> Polygons
        {
            get { lock (datalock) return polygons.ToArray(); }
        }

        public int VertexCount
        {
            get { lock (datalock) return vertices.Count; }
        }

        /// <summary>The average of the vertices.</summary>
        public Vector3 Centroid
        {
            get
            {
                Vector3 sum = new Vector3();
                lock (datalock)
                {
                    foreach (Vector3 v in vertices) sum += v;
                    // An empty model gives the zero vector instead of dividing by zero; vertices
                    // (0,0,0) and (2,4,0) give (1,2,0).
                    return vertices.Count == 0 ? sum : sum / vertices.Count;
                }
            }
        }

        public void BeginDefining()
        {
            isdefining = true;
        }

        public void EndDefining()
        {
            isdefining = false;
        }

        public void Clear()
        {
            // Both lists are emptied under one lock, so a reader never sees polygons left over
            // without their vertices.
            lock (datalock)
            {
                vertices.Clear();
                polygons.Clear();
            }
        }

        public void AddVertex(Vector3 v)
        {
            lock (datalock) vertices.Add(v);
        }

        public void AddPolygon(Polygon p)
        {
            lock (datalock) polygons.Add(p);
        }

        public void ApplyTransform(Matrix m)
        {
            // Vertices are changed in place; polygons keep their indices, so their shape follows
            // the moved vertices.
            lock (datalock)
                for (int i = 0; i < vertices.Count; i++) vertices[i] = m.Apply(vertices[i]);
        }

        /// <summary>Draws the vertices defined so far.</summary>
        public void RenderDefinition(IRenderMediator r)
        {
            // Vertices takes a copy under the lock, so the drawing itself happens outside the
            // lock.
            r.DrawPoints(Vertices, 8f, Color.Yellow);
        }

        /// <summary>Draws each polygon, filled when the model is solid.</summary>
        public void Render(IRenderMediator r)
        {
            lock (datalock)
            {
                foreach (Polygon p in polygons)
                {
                    // Maps each corner index to its vertex; corners {0, 2, 3} give vertices 0, 2
                    // and 3 in that order.
                    Vector3[] corners = System.Array.ConvertAll(p.Corners, i => vertices[i]);
                    // A fan from the first corner fills the polygon; an outline is passed closed =
                    // true so the last corner joins the first.
                    if (issolid) r.DrawTriangleFan(corners);
                    else r.DrawLine(corners, true);
                }
                r.DrawPoints(vertices.ToArray());
            }
        }
    }
}
