namespace ProximityToolkit.Visualization
{
    using System.Drawing;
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

        /// <summary>
        /// Order matters: the base clears the buffers and loads identity before the renderer
        /// applies its camera and draws.
        /// </summary>
        protected override void glDraw()
        {
            base.glDraw();

            if (base.Renderer != null)
                base.Renderer.Render();
        }

        public void LoadTexture(Bitmap texture)
        {
            uint[] texarr2, texarr = new uint[1];
            texarr[0] = (uint)texture.GetHbitmap().ToInt32();
            texarr2 = texarr;
            GL.glGenTextures(1, texarr2);
            OpenGL.glBindTexture(OpenGL.GL_TEXTURE_2D, (uint)texarr2[0]);

            return;
        }
    }
}
