// Stand-in for CsGL's control and context types, written from the calls that
// ProximityToolkitVisualization makes. It creates no OpenGL context and draws nothing: the
// control shows its background, and a derived glDraw runs each time it paints.
using System;
using System.Windows.Forms;

namespace CsGL.OpenGL
{
    [Flags]
    public enum DisplayFlags
    {
        DOUBLEBUFFER = 0x1,
        DRAW_TO_WINDOW = 0x4,
        SUPPORT_OPENGL = 0x20
    }

    /// <summary>The pixel format asked for: bits of colour, depth, stencil and accumulation.</summary>
    public class DisplayType
    {
        public byte colorBits, depthBits, stencilBits, accumBits;
        public DisplayFlags flags = DisplayFlags.DOUBLEBUFFER | DisplayFlags.DRAW_TO_WINDOW | DisplayFlags.SUPPORT_OPENGL;

        public DisplayType(byte colorBits, byte depthBits, byte stencilBits, byte accumBits)
        {
            this.colorBits = colorBits;
            this.depthBits = depthBits;
            this.stencilBits = stencilBits;
            this.accumBits = accumBits;
        }
    }

    public abstract class OpenGLContext
    {
    }

    /// <summary>A context for a control's window; Create makes none.</summary>
    public class ControlGLContext : OpenGLContext
    {
        public ControlGLContext(Control control)
        {
        }

        public void Create(DisplayType displayType, OpenGLContext shareWith)
        {
        }
    }

    /// <summary>
    /// Creates its context and runs InitGLContext once its window exists, sets the viewport on a
    /// resize before a derived OnSizeChanged goes on, and calls glDraw when it paints.
    /// </summary>
    public class OpenGLControl : UserControl
    {
        private OpenGLContext context;

        public virtual void glDraw()
        {
        }

        protected virtual OpenGLContext CreateContext()
        {
            ControlGLContext c = new ControlGLContext(this);
            c.Create(new DisplayType(32, 16, 0, 0), null);
            return c;
        }

        protected virtual void InitGLContext()
        {
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (context == null)
            {
                context = CreateContext();
                InitGLContext();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            OpenGL.glViewport(0, 0, Width, Height);
            base.OnSizeChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            glDraw();
        }
    }
}
