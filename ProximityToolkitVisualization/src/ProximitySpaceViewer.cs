/*
 * Draws an assigned renderer's scene into the GL view supplied by ViewControl3D, and can upload a
 * Bitmap as an OpenGL texture. On each frame the base class's GL view calls glDraw, which clears
 * the buffers through the base implementation and then hands control to the renderer's Render.
 */
namespace ProximityToolkit.Visualization
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.ComponentModel;
    using System.Windows.Forms;
    using CsGL.OpenGL;

    public class ProximitySpaceViewer : ViewControl3D
    {
        public ProximitySpaceViewer()
            : base()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
        
        #endregion

        private System.ComponentModel.IContainer components = null;

        protected override void glDraw()
        {
            // base.glDraw clears colour and depth and loads the identity, so the gluLookAt inside
            // Render starts from a clean modelview on every frame.
            base.glDraw();

            // With no renderer set, the frame shows only the clear colour.
            if (base.Renderer != null)
                base.Renderer.Render();
        }

        /// <summary>
        /// Uploads the bitmap into a newly generated texture object on the GL context that is
        /// current on the calling thread, and leaves that texture bound to GL_TEXTURE_2D.
        /// </summary>
        public void LoadTexture(Bitmap texture)
        {
            uint[] texarr = new uint[1];
            GL.glGenTextures(1, texarr);
            OpenGL.glBindTexture(OpenGL.GL_TEXTURE_2D, texarr[0]);
            // 32bpp ARGB lies in memory as B, G, R, A with no row padding.
            BitmapData data = texture.LockBits(new Rectangle(0, 0, texture.Width, texture.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            OpenGL.glTexImage2D(OpenGL.GL_TEXTURE_2D, 0, (int)OpenGL.GL_RGBA, data.Width, data.Height, 0,
                OpenGL.GL_BGRA_EXT, OpenGL.GL_UNSIGNED_BYTE, data.Scan0);
            // Unlocking comes only after glTexImage2D because that call reads the pixels through
            // Scan0 before it returns.
            texture.UnlockBits(data);
            // Without mipmaps the default minifying filter leaves the texture incomplete.
            OpenGL.glTexParameteri(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MIN_FILTER, (int)OpenGL.GL_LINEAR);

            return;
        }
    }
}
