/*
 * Keeps an orbiting camera and draws shapes with immediate-mode OpenGL for code that renders
 * through IRenderMediator. The camera is a centre, an up vector, incline and azimuth angles, and a
 * zoom distance. Each change to the centre, angles or zoom recomputes the eye position inside a
 * lock on the instance and then raises PerspectiveChanged. Render raises PreRender, then applies
 * the view with gluLookAt and calls the overridable OnRender under that same lock, and finally
 * raises PostRender. The drawing helpers set GL state such as colour, line width, point size and
 * stipple, and that state stays set for later calls.
 */
namespace ProximityToolkit.Visualization
{
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;

    using CsGL.OpenGL;

    public class ViewRenderMediator : IRenderMediator
    {
        /// <summary>
        /// Default slices and stacks for the sphere overloads that do not take them.
        /// </summary>
        private const int SPHERE_SUBDIVS = 15;
        private const int CURVE_SUBDIVS = 72;

        public event RenderHandler PreRender;

        public event RenderHandler PostRender;

        public event RenderHandler PerspectiveChanged;

        private Vector3 centre = new Vector3(0, 0, 0);
        private Vector3 up = new Vector3(0, 1, 0);
        private Angle incline = new Angle(60, AngleUnit.Degrees);
        private Angle azimuth = new Angle(-45, AngleUnit.Degrees);
        private double zoomdist = 40.0;

        /// <summary>
        /// Derived from the centre, angles and zoom by CalculateEyePosition; every setter that
        /// changes those recomputes it, so it is current when Render uses it.
        /// </summary>
        private Vector3 eyepos = new Vector3(0, 0, 0);

        public ViewRenderMediator()
        {
            CalculateEyePosition();
        }

        /// <summary>
        /// Only the camera setup and OnRender run inside the lock. A setter called on another
        /// thread during a frame waits until drawing ends, so the frame never sees new angles with
        /// an old eye position.
        /// </summary>
        public void Render()
        {
            if (this.PreRender != null)
                this.PreRender(this);

            lock (this)
            {
                // gluLookAt multiplies the current matrix, so this relies on the modelview being
                // identity here, as ViewControl3D.glDraw leaves it.
                this.LookAt(this.eyepos, this.centre, this.up);
                this.OnRender();
            }

            if (this.PostRender != null)
                this.PostRender(this);
        }

        /// <summary>
        /// Override to draw the scene; it runs with the camera applied and the instance locked.
        /// </summary>
        protected virtual void OnRender()
        {
        }

        /// <summary>
        /// The point (zoomdist, 0, 0) is turned by incline about Z and then by azimuth about Y,
        /// which puts the eye zoomdist away from the centre.
        /// </summary>
        private void CalculateEyePosition()
        {
            // The eye orbits the centre, not the origin, because Render looks at the centre.
            this.eyepos = this.centre + (Matrix.RotateY(this.azimuth) *
                Matrix.RotateZ(this.incline) * new Vector3(this.zoomdist, 0, 0).ToMatrix()).ToVector3();
            return;
        }

        #region IRenderMediator Members

        public Vector3 Centre
        {
            get { return this.centre; }
            // Unlike the angle and zoom setters, this has no equality check, so every assignment
            // raises PerspectiveChanged.
            set
            {
                // The eye moves with the centre.
                lock (this)
                {
                    this.centre = value;
                    this.CalculateEyePosition();
                }
                if (this.PerspectiveChanged != null)
                    this.PerspectiveChanged(this);
            }
        }

        public Vector3 Up
        {
            get { return this.up; }
            // No lock and no event are needed because the eye position does not depend on up; the
            // new value takes effect from the next Render.
            set { this.up = value;  }
        }

        public Angle ViewIncline
        {
            get { return this.incline; }
            set
            {
                // The comparison is in degrees, so assigning an equal angle recomputes nothing and
                // raises no event.
                if (this.incline.GetValue(AngleUnit.Degrees) != value.GetValue(AngleUnit.Degrees))
                {
                    lock (this)
                    {
                        this.incline = value;
                        this.CalculateEyePosition();
                    }

                    // Raised after the lock is released, so handlers such as ViewControl3D's
                    // clipping-plane update run without holding it.
                    if (this.PerspectiveChanged != null)
                        this.PerspectiveChanged(this);
                }
            }
        }

        public Angle ViewAzimuth
        {
            get { return this.azimuth; }
            set
            {
                if (this.azimuth.GetValue(AngleUnit.Degrees) != value.GetValue(AngleUnit.Degrees))
                {
                    lock (this)
                    {
                        this.azimuth = value;
                        this.CalculateEyePosition();
                    }

                    if (this.PerspectiveChanged != null)
                        this.PerspectiveChanged(this);
                }
            }
        }

        public double ZoomDistance
        {
            get { return this.zoomdist; }
            set
            {
                // Exact comparison with no lower bound here; the view's wheel handler keeps the
                // value at 0.1 or more.
                if (this.zoomdist != value)
                {
                    lock (this)
                    {
                        this.zoomdist = value;
                        this.CalculateEyePosition();
                    }

                    if (this.PerspectiveChanged != null)
                        this.PerspectiveChanged(this);
                }
            }
        }

        public double ScaleFactor
        {
            // Zoom divided by 1000; a zoom of 40 gives 0.04.
            get { return this.zoomdist / 1000.0; }
        }

        public void SetColor(Color color)
        {
            // The alpha of Color is dropped and glColor3ub sets full opacity. The colour stays
            // current for every later vertex until it is changed.
            OpenGL.glColor3ub(color.R, color.G, color.B);
        }

        public void SetPointSize(System.Single size)
        {
            OpenGL.glPointSize(size);
        }

        public void SetLineWidth(System.Single width)
        {
            OpenGL.glLineWidth(width);
        }

        public void SetSolidLine()
        {
            OpenGL.glDisable(OpenGL.GL_LINE_STIPPLE); //disable dashing
        }

        /// <summary>
        /// factor repeats each bit of the pattern: factor 1 gives 1-pixel dots and gaps, and factor
        /// 3 gives 3-pixel runs. Stippling stays on for later lines until SetSolidLine is called.
        /// </summary>
        public void SetDottedLine(int factor)
        {
            OpenGL.glEnable(OpenGL.GL_LINE_STIPPLE);
            OpenGL.glLineStipple(factor, 0xAAAA); //1010101010101010
        }

        /// <summary>
        /// Runs two bits long: factor 1 gives 2-pixel dashes and gaps, and factor 4 gives 8-pixel
        /// ones.
        /// </summary>
        public void SetDashedLine(int factor)
        {
            OpenGL.glEnable(OpenGL.GL_LINE_STIPPLE);
            OpenGL.glLineStipple(factor, 0xCCCC); //1100110011001100
        }

        public void DrawPoint(Vector3 point)
        {
            OpenGL.glBegin(OpenGL.GL_POINTS);
            OpenGL.glVertex3d(point.X, point.Y, point.Z);
            OpenGL.glEnd();
        }

        public void DrawPoints(Vector3[] points)
        {
            OpenGL.glBegin(OpenGL.GL_POINTS);
            foreach (Vector3 pt in points)
                OpenGL.glVertex3d(pt.X, pt.Y, pt.Z);
            OpenGL.glEnd();
        }

        public void DrawPoints(Vector3[] points, System.Single size, Color color)
        {
            // Returns before touching size or colour when there is nothing to draw; otherwise both
            // stay set after the call.
            if (points.Length == 0) return;
            this.SetPointSize(size);
            this.SetColor(color);
 
            this.DrawPoints(points);
        }

        public void DrawLine(Vector3[] points, bool closed)
        {
            // A loop also joins the last point back to the first.
            OpenGL.glBegin(closed ? OpenGL.GL_LINE_LOOP : OpenGL.GL_LINE_STRIP);
            foreach (Vector3 pt in points)
                OpenGL.glVertex3d(pt.X, pt.Y, pt.Z);
            OpenGL.glEnd();
        }

        public void DrawLine(Vector3[] points, System.Single width, Color color, bool closed)
        {
            if (points.Length == 0) return;
            OpenGL.glLineWidth(width);
            this.SetColor(color);

            this.DrawLine(points, closed);
        }
        
        public void DrawLine(Vector3[] points, System.Single width, Color color)
        {
            if (points.Length == 0) return;
            OpenGL.glLineWidth(width);
            this.SetColor(color);

            this.DrawLine(points, false);
        }

        public void DrawTriangles(Vector3[] points)
        {
            this.DrawTriangles(points, new Color[0]);
        }

        /// <summary>
        /// Vertices take colour[i] while colours last and keep the last colour set after that; for
        /// example, six points with three colours draw vertices 3 to 5 in colour[2]. With no
        /// colours the current colour is used. Each group of three vertices makes one triangle.
        /// </summary>
        public void DrawTriangles(Vector3[] points, Color[] color)
        {
            if (points.Length == 0) return;

            OpenGL.glBegin(OpenGL.GL_TRIANGLES);

            for (int i = 0; i < points.Length; i++)
            {
                if (color.Length > i) this.SetColor(color[i]);
                Vector3 pt = points[i];
                OpenGL.glVertex3d(pt.X, pt.Y, pt.Z);
            }

            OpenGL.glEnd();
        }

        public void DrawTriangleStrip(Vector3[] points)
        {
            this.DrawTriangleStrip(points, new Color[0]);
        }

        /// <summary>
        /// Same colour rule as DrawTriangles; n points make n - 2 triangles, each sharing an edge
        /// with the one before.
        /// </summary>
        public void DrawTriangleStrip(Vector3[] points, Color[] color)
        {
            if (points.Length == 0) return;

            OpenGL.glBegin(OpenGL.GL_TRIANGLE_STRIP);

            for (int i = 0; i < points.Length; i++)
            {
                if (color.Length > i) this.SetColor(color[i]);
                Vector3 pt = points[i];
                OpenGL.glVertex3d(pt.X, pt.Y, pt.Z);
            }

            OpenGL.glEnd();
        }

        public void DrawTriangleFan(Vector3[] points)
        {
            this.DrawTriangleFan(points, new Color[0]);
        }

        /// <summary>
        /// Same colour rule; the first point is the shared hub, and each further pair of
        /// consecutive points closes a triangle with it.
        /// </summary>
        public void DrawTriangleFan(Vector3[] points, Color[] color)
        {
            if (points.Length == 0) return;

            OpenGL.glBegin(OpenGL.GL_TRIANGLE_FAN);

            for (int i = 0; i < points.Length; i++)
            {
                if (color.Length > i) this.SetColor(color[i]);
                Vector3 pt = points[i];
                OpenGL.glVertex3d(pt.X, pt.Y, pt.Z);
            }

            OpenGL.glEnd();
        }

        /// <summary>
        /// Draws in the local XY plane at z = 0 around the origin. Since x uses sin and y uses cos,
        /// the rim starts at (0, radius) and reaches (radius, 0) at 90°. From a start of 0°, the 5°
        /// steps give 72 vertices, 0 to 355, and the loop closes the gap back to the start.
        /// </summary>
        public void DrawCircle(System.Single radius)
        {
            OpenGL.glBegin(OpenGL.GL_LINE_LOOP);

            Angle a = new Angle();
            while (a.Degrees < 360)
            {
                OpenGL.glVertex2d(Math.Sin(a.Radians) * radius, Math.Cos(a.Radians) * radius);
                a.Degrees += 5;
            }

            OpenGL.glEnd();
        }

        public void DrawCircle(System.Single radius, System.Single width, Color color, Vector3 centre)
        {
            // The normal points from the centre towards the eye, so the circle faces the camera.
            Vector3 normal = (this.eyepos - centre).Normalized;
            this.DrawCircle(radius, width, color, centre, normal);
        }

        public void DrawCircle(System.Single radius, System.Single width, Color color, Vector3 centre, Vector3 normal)
        {
            // v is normal with its components rotated. Crossing v with normal gives t, a unit
            // vector perpendicular to normal, and b = t × normal completes the frame.
            Vector3 v = new Vector3(normal.Y, normal.Z, normal.X);
            Vector3 t = v.CrossProduct(normal).Normalized;
            Vector3 b = t.CrossProduct(normal);

            // The Basis built from t, b, normal and centre places the local XY circle; the push
            // and pop keep the caller's matrix.
            Matrix m = Matrix.Basis(t, b, normal, centre);
            this.PushMatrix();
            this.MultMatrix(m);
            this.DrawCircle(radius, width, color);
            this.PopMatrix();

            return;
        }

        private void DrawCircle(System.Single radius, System.Single width, Color color)
        {
            OpenGL.glLineWidth(width);
            this.SetColor(color);
            this.DrawCircle(radius);
        }

        public void FillCircle(System.Single radius)
        {
            OpenGL.glBegin(OpenGL.GL_TRIANGLE_FAN);

            OpenGL.glVertex2d(0, 0);

            Angle a = new Angle();
            // The rim runs from 0° to 360° inclusive, 73 vertices from a start of 0°. The last
            // vertex repeats the first, so the fan closes with no missing wedge between 355° and
            // 0°.
            while (a.Degrees < 365)
            {
                OpenGL.glVertex2d(Math.Sin(a.Radians) * radius, Math.Cos(a.Radians) * radius);
                a.Degrees += 5;
            }

            OpenGL.glEnd();
        }

        public void FillCircle(System.Single radius, System.Single width, Color color, Vector3 centre)
        {
            Vector3 normal = (this.eyepos - centre).Normalized;
            this.FillCircle(radius, width, color, centre, normal);
        }

        public void FillCircle(System.Single radius, System.Single width, Color color, Vector3 centre, Vector3 normal)
        {
            Vector3 v = new Vector3(normal.Y, normal.Z, normal.X);
            // Crossed in the opposite order from DrawCircle, which negates both t and b; that only
            // turns the disc 180° about the normal.
            Vector3 t = normal.CrossProduct(v).Normalized;
            Vector3 b = t.CrossProduct(normal);

            Matrix m = Matrix.Basis(t, b, normal, centre);
            this.PushMatrix();
            this.MultMatrix(m);
            this.FillCircle(radius, width, color);
            this.PopMatrix();

            return;
        }

        private void FillCircle(System.Single radius, System.Single width, Color color)
        {
            this.SetColor(color);
            this.FillCircle(radius);
        }

        public void SketchSphere(System.Single radius, Vector3 centre)
        {
            PushMatrix();
            // The three circles share this translation. Each rotation has its own push and pop so
            // the rotations do not compound: first XY, then turned about Y into YZ, then turned
            // about X into XZ.
            this.Translate(centre);
            this.DrawCircle(radius);
            this.PushMatrix();
            this.Rotate(90, 0, 1, 0);
            this.DrawCircle(radius);
            this.PopMatrix();
            this.PushMatrix();
            this.Rotate(90, 1, 0, 0);
            this.DrawCircle(radius);
            this.PopMatrix();
            this.PopMatrix();
        }

        public void SketchSphere(System.Single radius, System.Single width, Color color, Vector3 centre)
        {
            PushMatrix();
            this.Translate(centre);
            this.DrawCircle(radius, width, color);
            this.PushMatrix();
            this.Rotate(90, 0, 1, 0);
            this.DrawCircle(radius, width, color);
            this.PopMatrix();
            this.PushMatrix();
            this.Rotate(90, 1, 0, 0);
            this.DrawCircle(radius, width, color);
            this.PopMatrix();
            this.PopMatrix();
        }

        public void DrawSphere(System.Single radius, System.Single width, Color color, Vector3 centre, int slices, int stacks)
        {
            PushMatrix();
            this.Translate(centre);
            this.SetColor(color);
            OpenGL.glLineWidth(width);
            // glutWireSphere draws around the current origin, hence the translation first; the
            // line width applies to its wires.
            GLUT.glutWireSphere(radius, slices, stacks);
            this.PopMatrix();
        }

        // The bare wire sphere of IRenderMediator: it keeps the colour and matrix the caller set.
        public void DrawSphere(float radius, int slices, int stacks)
        {
            GLUT.glutWireSphere(radius, slices, stacks);
        }

        public void DrawSphere(System.Single radius, System.Single width, Color color, Vector3 centre)
        {
            this.DrawSphere(radius, width, color, centre, SPHERE_SUBDIVS, SPHERE_SUBDIVS);
        }
        
        public void FillSphere(System.Single radius, System.Single width, Color color, Vector3 centre, int slices, int stacks)
        {
            PushMatrix();
            this.Translate(centre);
            this.SetColor(color);
            // Solid sphere at the current origin, placed by the translation above.
            GLUT.glutSolidSphere(radius, slices, stacks);
            PopMatrix();
        }

        public void FillSphere(System.Single radius, System.Single width, Color color, Vector3 centre)
        {
            this.FillSphere(radius, width, color, centre, SPHERE_SUBDIVS, SPHERE_SUBDIVS);
        }

        /// <summary>
        /// Sets all three values with a single recompute under one lock, and raises
        /// PerspectiveChanged once even if nothing changed.
        /// </summary>
        public void SetPerspective(Angle incline, Angle azimuth, double zoomdist)
        {
            lock (this)
            {
                this.incline = incline;
                this.azimuth = azimuth;
                this.zoomdist = zoomdist;
                this.CalculateEyePosition();
            }

            if (this.PerspectiveChanged != null)
                this.PerspectiveChanged(this);
        }

        /// <summary>
        /// Translate, Rotate and Scale multiply the current GL matrix, which is usually the
        /// modelview set up by Render, so wrapping them in PushMatrix and PopMatrix keeps the
        /// change local.
        /// </summary>
        public void Translate(double x, double y, double z)
        {
            OpenGL.glTranslated(x, y, z);
        }

        public void Translate(Vector3 distance)
        {
            OpenGL.glTranslated(distance.X, distance.Y, distance.Z);
        }

        public void Rotate(double angle, double axisX, double axisY, double axisZ)
        {
            // angle is in degrees.
            OpenGL.glRotated(angle, axisX, axisY, axisZ);
        }

        public void Rotate(double angle, Vector3 axis)
        {
            OpenGL.glRotated(angle, axis.X, axis.Y, axis.Z);
        }

        public void Scale(double x, double y, double z)
        {
            OpenGL.glScaled(x, y, z);
        }

        public void Scale(Vector3 factor)
        {
            OpenGL.glScaled(factor.X, factor.Y, factor.Z);
        }

        public void PushMatrix()
        {
            OpenGL.glPushMatrix();
        }

        public void PopMatrix()
        {
            OpenGL.glPopMatrix();
        }

        public void LoadMatrix(Matrix m)
        {
            // glLoadMatrixd reads 16 values in column-major order, so the layout that ToArray
            // returns decides how m is read. This replaces the current matrix, while MultMatrix
            // multiplies it.
            GL.glLoadMatrixd(m.ToArray());
        }

        public void MultMatrix(Matrix m)
        {
            GL.glMultMatrixd(m.ToArray());
        }

        public void LookAt(Vector3 eye, Vector3 center, Vector3 up)
        {
            GLU.gluLookAt(eye.X, eye.Y, eye.Z, center.X, center.Y, center.Z, up.X, up.Y, up.Z);
        }

        public void DrawAxes(System.Single length)
        {
            // One array is reused by changing its end point. Each DrawLine sends its vertices at
            // once, so later changes to the array do not affect lines already drawn.
            Vector3[] axes = new Vector3[2];
            axes[0] = new Vector3(0f, 0f, 0f);

            axes[1] = new Vector3(length, 0f, 0f);
            this.DrawLine(axes, 2f, Color.Red);
            axes[1] = new Vector3(0f, length, 0f);
            this.DrawLine(axes, 2f, Color.Green);
            axes[1] = new Vector3(0f, 0f, length);
            // Leaves line width 2 and blue as the current state.
            this.DrawLine(axes, 2f, Color.Blue);
        }
        #endregion
    }
}
