/*
 * Hosts an OpenGL view inside a WinForms user control and turns mouse input into camera changes on
 * an IRenderMediator. A private GLViewControl, docked to fill, owns the GL context and the
 * projection, and it forwards each paint to the outer control's virtual glDraw, which subclasses
 * override to draw. A timer repaints the control, but only RefreshInterval starts it. Left-drag
 * changes incline and azimuth, right-click resets them, and the wheel zooms; zoom changes set the
 * far clipping plane to three times the zoom distance. When the host is devenv.exe, the GL view,
 * the mouse wiring and the timer start are all skipped.
 */
namespace ProximityToolkit.Visualization
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using CsGL.OpenGL;
    
    public abstract class ViewControl3D : UserControl
    {
        /// <summary>
        /// The inner GL surface: it creates the context, rebuilds the projection on resize, and
        /// raises Drawing in place of its own clear when a handler is attached.
        /// </summary>
        private class GLViewControl : OpenGLControl
        {
            /// <summary>
            /// Hides the base class's event with a parameterless handler, and glDraw raises this
            /// one.
            /// </summary>
            public new event DrawHandler Drawing;

            /// <summary>
            /// Clipping planes for gluPerspective. OnSizeChanged reuses them, so a far plane set
            /// through SetNearFar survives a later resize.
            /// </summary>
            float near = 0.1f;
            float far = 100.0f;
            
            public GLViewControl()
                : base()
            {                
            }

            public override void glDraw()
            {
                if (Drawing != null)
                    Drawing();
                else
                {
                    // With no Drawing handler, the frame is just cleared and the modelview reset.
                    OpenGL.glClear(OpenGL.GL_COLOR_BUFFER_BIT|OpenGL.GL_DEPTH_BUFFER_BIT);
                    OpenGL.glLoadIdentity();
                }
            }

            /// <summary>
            /// Requests a double-buffered context that draws to this window.
            /// </summary>
            protected override OpenGLContext CreateContext()
            {
                ControlGLContext context = new ControlGLContext(this);
                DisplayType displayType = new DisplayType(24, 16, 0, 0);
                displayType.flags = DisplayFlags.DOUBLEBUFFER | DisplayFlags.DRAW_TO_WINDOW;
                context.Create(displayType, null);                

                return context;
            }

            protected override void InitGLContext()
            {                
                OpenGL.glShadeModel(OpenGL.GL_SMOOTH);
                // The docked view takes its back colour from the outer control.
                OpenGL.glClearColor(this.BackColor.R / 255f, this.BackColor.G / 255f, this.BackColor.B / 255f, 0.5f);
                OpenGL.glClearDepth(1.0);
                OpenGL.glEnable(OpenGL.GL_DEPTH_TEST);
                // GL_LEQUAL lets a fragment at exactly the stored depth pass, so geometry drawn
                // again at the same depth still shows.
                OpenGL.glDepthFunc(OpenGL.GL_LEQUAL);
                OpenGL.glHint(OpenGL.GL_PERSPECTIVE_CORRECTION_HINT, OpenGL.GL_NICEST);

                return;
            }

            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);

                Size size = this.Size;
                // Height is floored at 1 so that a collapsed control cannot divide by zero; for
                // example, 800×0 gives aspect 800 and 800×600 gives 1.333.
                double aspectRatio = (double)size.Width / (double)Math.Max(1, size.Height);

                OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
                OpenGL.glLoadIdentity();
                // 45° vertical field of view. After the projection is rebuilt, the matrix mode
                // returns to modelview, where the drawing code works.
                GLU.gluPerspective(45, aspectRatio, near, far);
                OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
                OpenGL.glLoadIdentity();
            }

            /// <summary>
            /// Stores new clipping planes and rebuilds the projection at once with the current
            /// aspect, so they take effect on the next frame without waiting for a resize.
            /// </summary>
            public void SetNearFar(float near, float far)
            {
                this.near = near;
                this.far = far;

                Size size = this.Size;
                double aspectRatio = (double)size.Width / (double)Math.Max(1, size.Height);

                OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
                OpenGL.glLoadIdentity();
                GLU.gluPerspective(45, aspectRatio, near, far);
                OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
                OpenGL.glLoadIdentity();
            }
        }
        
        private delegate void DrawHandler();

        /// <summary>
        /// Repaint timer. It is built with a 100 ms interval but does not start until
        /// RefreshInterval is given a positive value.
        /// </summary>
        private Timer tmrRefresh = null;
        private GLViewControl view = null;
        /// <summary>
        /// The mediator whose camera the mouse drives and whose PerspectiveChanged event updates
        /// the clipping planes.
        /// </summary>
        private IRenderMediator renderer = null;

        private bool isdragging = false;
        private Point clickpt;

        /// <summary>
        /// Angles captured at the press, so that MouseMove depends only on the total offset since
        /// then, not on earlier moves.
        /// </summary>
        private Angle oincline;
        private Angle oazimuth;

        private System.ComponentModel.IContainer components = null;

        #region Constructor/Destructor

        public ViewControl3D()
        {
            this.InitializeComponent();
            this.tmrRefresh = new Timer();
            this.tmrRefresh.Interval = 100;
            this.tmrRefresh.Tick += new EventHandler(tmrRefresh_Tick);

            // When the host executable is devenv.exe, the control is in the designer, so no GL
            // view or mouse handlers are created; the later devenv checks keep code that needs
            // them from running.
            if (!Application.ExecutablePath.EndsWith("devenv.exe"))
            {
                this.view = new GLViewControl();
                this.view.Dock = DockStyle.Fill;
                this.Controls.Add(this.view);
                // Each paint of the GL view calls the virtual glDraw, which is how subclasses get
                // to draw.
                this.view.Drawing += new DrawHandler(glDraw);

                OpenGL.glClearColor(0, 0, 0, 0.5f);

                this.view.MouseDown += new MouseEventHandler(view_MouseDown);
                this.view.MouseUp += new MouseEventHandler(view_MouseUp);
                this.view.MouseMove += new MouseEventHandler(view_MouseMove);
                this.view.MouseWheel += new MouseEventHandler(view_MouseWheel);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (this.components != null)
                    this.components.Dispose();

            base.Dispose(disposing);

            this.tmrRefresh.Stop();
            this.tmrRefresh.Dispose();

            if (!Application.ExecutablePath.EndsWith("devenv.exe"))
            {
                // The view exists only outside the designer, so only then is it detached and
                // disposed; -= with a new delegate removes the earlier one because delegates with
                // the same target and method compare equal.
                this.view.Drawing -= new DrawHandler(glDraw);
                this.view.Dispose();
            }
        }

        #endregion

        #region Events

        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            // true invalidates the children too, so the docked GL view, which paints the frame,
            // is redrawn.
            this.Invalidate(true);
            // Update paints the invalidated area at once instead of waiting for the message queue.
            this.Update();
        }

        /// <summary>
        /// Default frame setup: clears colour and depth and resets the modelview; overrides that
        /// call it first start from that state.
        /// </summary>
        protected virtual void glDraw()
        {
            OpenGL.glClear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
            OpenGL.glLoadIdentity();
        }

        private void renderer_PerspectiveChanged(IRenderMediator r)
        {
            // Near stays at 0.1 and far follows the zoom. At zoom 40 the far plane is 120, and
            // with the eye 40 from the centre, points up to 80 beyond the centre along the view
            // stay visible.
            this.view.SetNearFar(0.1f, (float)r.ZoomDistance * 3.0f);
            return;
        }

        private void ViewControl3D_BackColorChanged(object sender, EventArgs e)
        {
            if (!Application.ExecutablePath.EndsWith("devenv.exe"))
            {
                // The clear alpha stays 0.5 whatever alpha BackColor has.
                OpenGL.glClearColor(this.BackColor.R / 255f, this.BackColor.G / 255f, this.BackColor.B / 255f, 0.5f);
            }
        }
        
        private void view_MouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();

            if (e.Button == MouseButtons.Left)
            {
                // The press point and current angles are saved so that each MouseMove works from
                // the totals since the press.
                this.clickpt = e.Location;

                if (this.renderer != null)
                {
                    this.oincline = this.renderer.ViewIncline;
                    this.oazimuth = this.renderer.ViewAzimuth;
                }

                this.isdragging = true;
            }
            else if (e.Button == MouseButtons.Right && this.renderer != null)
            {
                // Right click restores the angles ViewRenderMediator starts with and leaves zoom
                // and centre alone.
                this.renderer.ViewAzimuth = new Angle(-45.0, AngleUnit.Degrees);
                this.renderer.ViewIncline = new Angle(60.0, AngleUnit.Degrees);
            }

            return;
        }
        
        private void view_MouseUp(object sender, MouseEventArgs e)
        {
            this.isdragging = false;
            return;
        }
        
        private void view_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isdragging && this.renderer != null)
            {
                // One pixel of movement is one degree. Incline is clamped to [-89, 89] and azimuth
                // is unbounded. Example: starting at 60°, dragging 40 px down gives 89, not 100.
                // At ±90° the eye would look along the up vector, which leaves gluLookAt without a
                // sideways direction and the view flips or vanishes.
                this.renderer.ViewIncline = new Angle(Math.Min(89.0, Math.Max(-89.0,
                    this.oincline.GetValue(AngleUnit.Degrees) + (e.Location.Y - this.clickpt.Y))), AngleUnit.Degrees);
                // Dragging right lowers the azimuth: from -45°, 30 px to the right gives -75° and
                // 30 px to the left gives -15°.
                this.renderer.ViewAzimuth = new Angle(
                    this.oazimuth.GetValue(AngleUnit.Degrees) - (e.Location.X - this.clickpt.X), AngleUnit.Degrees);
            }

            return;
        }

        private void view_MouseWheel(object sender, MouseEventArgs e)
        {
            if (this.renderer == null)
                return;

            double step = this.renderer.ZoomDistance / 20.0;
            
            // Delta is 120 per notch, so each notch moves 1/20 of the current distance: at 40, one
            // notch forward gives 38 and one back gives 42. The zoom is floored at 0.1.
            this.renderer.ZoomDistance = Math.Max(0.1, this.renderer.ZoomDistance - step * e.Delta / 120.0);

            // This runs even when the distance did not change, such as when it is already 0.1 and
            // the renderer raises no PerspectiveChanged.
            this.view.SetNearFar(0.1f, (float)this.renderer.ZoomDistance * 3.0f);

            return;
        }
        #endregion
        #region Code generated by the Windows Form Designer
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ViewControl3D
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "ViewControl3D";
            this.BackColorChanged += new System.EventHandler(this.ViewControl3D_BackColorChanged);
            this.ResumeLayout(false);
        }
        #endregion
        #region Properties

        public int RefreshInterval
        {
            get { return this.tmrRefresh.Interval; }
            set
            {
                // A non-positive value stops redraws. The interval goes back to 100 because a
                // WinForms Timer rejects values below 1, so the getter then reports 100 while the
                // timer is stopped.
                if (value <= 0)
                {
                    if (!Application.ExecutablePath.EndsWith("devenv.exe")) this.tmrRefresh.Stop();
                    this.tmrRefresh.Interval = 100;
                }
                else
                {
                    this.tmrRefresh.Interval = value;
                    // A positive value starts the timer if it is not already running; in the
                    // designer the timer stays stopped.
                    if (!Application.ExecutablePath.EndsWith("devenv.exe") && !this.tmrRefresh.Enabled) this.tmrRefresh.Start();
                }
            }
        }

        public IRenderMediator Renderer
        {
            get { return this.renderer; }
            set
            {
                if (this.renderer != null)
                {
                    // The old renderer is detached first so that it no longer moves this view's
                    // clipping planes.
                    this.renderer.PerspectiveChanged -= new RenderHandler(this.renderer_PerspectiveChanged);
                }

                // Assigning a renderer does not update the clipping planes by itself; they follow
                // its zoom only after its next PerspectiveChanged or a wheel turn.
                this.renderer = value;

                if (this.renderer != null)
                {
                    this.renderer.PerspectiveChanged += new RenderHandler(this.renderer_PerspectiveChanged);
                }
            }
        }

        #endregion
    }
}
