using System.Drawing;
using System.Windows.Forms;

namespace ProximityServer
{
    /// <summary>Takes pictures of the screens.</summary>
    public static class ScreenCapture
    {
        /// <summary>The whole desktop, every screen, as one image.</summary>
        public static Image GetDesktopImage()
        {
            Rectangle all = SystemInformation.VirtualScreen;
            Bitmap image = new Bitmap(all.Width, all.Height);
            using (Graphics g = Graphics.FromImage(image))
                g.CopyFromScreen(all.Location, Point.Empty, all.Size);
            return image;
        }
    }
}
