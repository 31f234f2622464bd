/*
 * Declares the surface and camera that toolkit objects draw through. Rendering is bracketed by
 * PreRender and PostRender events, and PerspectiveChanged is raised for camera changes. The camera
 * is set through Centre, Up, incline, azimuth and zoom properties or all at once with
 * SetPerspective. Drawing comes in two styles: Set* calls followed by bare draw overloads, or
 * overloads that take size, width and colour with the call. Matrix methods move, turn and scale
 * what is drawn next.
 */
using System.Drawing;

namespace ProximityToolkit.Visualization
{
    /// <summary>
    /// One signature for all three events, so a handler gets the mediator and can draw through it.
    /// </summary>
    public delegate void RenderHandler(IRenderMediator r);

    /// <summary>
    /// The drawing surface and camera that the toolkit's objects render themselves through.
    /// </summary>
    public interface IRenderMediator
    {
        event RenderHandler PreRender;
        event RenderHandler PostRender;
        event RenderHandler PerspectiveChanged;

        void Render();
        /// <summary>
        /// Centre, Up and the view angles and zoom describe the camera.
        /// </summary>
        Vector3 Centre { get; set; }
        Vector3 Up { get; set; }
        Angle ViewIncline { get; set; }
        Angle ViewAzimuth { get; set; }
        double ZoomDistance { get; set; }
        /// <summary>
        /// Read-only, unlike the camera properties above it.
        /// </summary>
        double ScaleFactor { get; }

        void SetColor(Color color);
        void SetPointSize(float size);
        void SetLineWidth(float width);
        void SetSolidLine();
        void SetDottedLine(int factor);
        void SetDashedLine(int factor);

        void DrawPoint(Vector3 point);
        /// <summary>
        /// params lets callers pass single points as well as an array; Wireframe passes its whole
        /// vertex array.
        /// </summary>
        void DrawPoints(params Vector3[] points);
        void DrawPoints(Vector3[] points, float size, Color color);
        /// <summary>
        /// closed defaults to false; Wireframe passes true to join the last point to the first.
        /// </summary>
        void DrawLine(Vector3[] points, bool closed = false);
        void DrawLine(Vector3[] points, float width, Color color, bool closed);
        void DrawLine(Vector3[] points, float width, Color color);
        void DrawTriangles(Vector3[] points);
        void DrawTriangles(Vector3[] points, Color[] color);
        void DrawTriangleStrip(Vector3[] points);
        void DrawTriangleStrip(Vector3[] points, Color[] color);
        /// <summary>
        /// Wireframe fills solid polygons with this, passing their corners in order.
        /// </summary>
        void DrawTriangleFan(Vector3[] points);
        void DrawTriangleFan(Vector3[] points, Color[] color);
        void DrawCircle(float radius);
        void DrawCircle(float radius, float width, Color color, Vector3 centre);
        void DrawCircle(float radius, float width, Color color, Vector3 centre, Vector3 normal);
        void FillCircle(float radius);
        void FillCircle(float radius, float width, Color color, Vector3 centre);
        void FillCircle(float radius, float width, Color color, Vector3 centre, Vector3 normal);
        void SketchSphere(float radius, Vector3 centre);
        void SketchSphere(float radius, float width, Color color, Vector3 centre);
        void DrawSphere(float radius, int slices, int stacks);
        void DrawSphere(float radius, float width, Color color, Vector3 centre, int slices, int stacks);
        void DrawSphere(float radius, float width, Color color, Vector3 centre);
        void FillSphere(float radius, float width, Color color, Vector3 centre, int slices, int stacks);
        void FillSphere(float radius, float width, Color color, Vector3 centre);

        /// <summary>
        /// Sets incline, azimuth and zoom in one call; it takes Angle values, while Rotate takes a
        /// double.
        /// </summary>
        void SetPerspective(Angle incline, Angle azimuth, double zoomdist);
        void Translate(double x, double y, double z);
        void Translate(Vector3 distance);
        void Rotate(double angle, double axisX, double axisY, double axisZ);
        void Rotate(double angle, Vector3 axis);
        void Scale(double x, double y, double z);
        void Scale(Vector3 factor);
        /// <summary>
        /// Declared as a pair around Translate, Rotate, Scale, LoadMatrix and MultMatrix calls.
        /// </summary>
        void PushMatrix();
        void PopMatrix();
        void LoadMatrix(Matrix m);
        void MultMatrix(Matrix m);
        void LookAt(Vector3 eye, Vector3 center, Vector3 up);
        void DrawAxes(float length);
    }
}
