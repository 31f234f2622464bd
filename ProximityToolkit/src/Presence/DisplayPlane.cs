/*
 * Represents a flat display in the space. It is kept as a Square built from three corners,
 * together with an optional Windows screen and its pixel bounds. Every path that moves the display
 * goes through SetCorners: the constructor, a data-source update, a network receipt and XML
 * loading. SetCorners rebuilds the square, so the location, normal and collision shape always
 * follow the latest corners. The display reports no motion and takes part in collision tests
 * through its square. XML stores the origin, the two edges, the pixel bounds and the screen's
 * device name, which is matched against the attached screens on load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using ProximityToolkit.Collision;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// A display surface in the space: a square whose origin is the top left corner of the screen,
    /// with its X edge along the top and its Y edge down the left side, mapped to a screen's pixels.
    /// </summary>
    [Description("A display surface in the space.")]
    public class DisplayPlane : PresenceBase, IFixed, ICollidible
    {
        private Square plane = new Square(null);
        /// <summary>
        /// The corners are kept beside the square so that OnReceive can rebuild it; the bottom
        /// right corner is never stored.
        /// </summary>
        private Vector3 topleft, topright, bottomleft;
        private Screen screen = null;
        /// <summary>
        /// Stays empty until a screen, the setter or an XML load supplies bounds.
        /// </summary>
        private Rectangle bounds = Rectangle.Empty;

        public DisplayPlane(IPresenceNode parent, string name)
            : base(parent, name, parent.IsProxy)
        {
            // Default is a 1000 by 1000 square whose top edge runs along +X from the origin and
            // whose left edge runs down to (0, -1000, 0).
            SetCorners(new Vector3(), new Vector3(1000, 0, 0), new Vector3(0, -1000, 0));
            isvisible = true;
        }

        [Description("Gets the surface of the display.")]
        public Square Plane
        {
            get { return plane; }
        }

        [Description("Gets the unit normal of the display surface.")]
        public Vector3 Normal
        {
            get { return plane.Normal; }
        }

        [Description("Gets the centre of the display.")]
        public Vector3 Location
        {
            get { return plane.Center; }
        }

        public Vector3 Velocity
        {
            get { return new Vector3(); }
        }

        public Vector3 Acceleration
        {
            get { return new Vector3(); }
        }

        [Description("Gets or sets the screen that the display shows, or null.")]
        public Screen DisplayScreen
        {
            get { return screen; }
            set
            {
                screen = value;
                // Setting a screen copies its current Bounds; setting null keeps the last bounds.
                if (screen != null) bounds = screen.Bounds;
            }
        }

        [Description("Gets or sets the pixel bounds of the display.")]
        public Rectangle DisplayBounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        [Description("Gets whether the display is bound to a screen.")]
        public bool IsMapped
        {
            get { return screen != null; }
        }

        [Description("Places the display by its corners: top left, top right and bottom left.")]
        public void SetCorners(Vector3 topleft, Vector3 topright, Vector3 bottomleft)
        {
            this.topleft = topleft;
            this.topright = topright;
            this.bottomleft = bottomleft;
            // The square gets the origin and two edge vectors. For example, corners (0,0,0),
            // (1000,0,0) and (0,-1000,0) give the edges (1000,0,0) and (0,-1000,0).
            plane.Set(topleft, topright - topleft, bottomleft - topleft);
        }

        protected override void OnReceive(GroupLab.Networking.Map m)
        {
            // Rebuilds the square from the stored corners whenever a network update arrives.
            SetCorners(topleft, topright, bottomleft);
        }

        [Description("Updates the display from a data source, by its corners: top left, top right, bottom left and bottom right.")]
        public bool Update(float confidence, bool visible, bool absolute, Vector3[] corners)
        {
            // An update rejected by the confidence gate changes nothing and returns false.
            if (!Accept(confidence, visible, absolute)) return false;
            if (visible)
            {
                // Relative corners are carried into room coordinates by the global transform. At
                // least three corners must be supplied.
                if (!absolute) corners = GlobalTransform.Apply(corners);
                SetCorners(corners[0], corners[1], corners[2]);
            }
            return true;
        }

        #region ICollidible Members
        public ICollidible CollisionObject
        {
            get { return plane; }
        }

        public Type CollisionType
        {
            get { return plane.CollisionType; }
        }

        public CollisionDetails CollidesWith(ICollidible obj)
        {
            // The details are computed by CollisionDetails from the pair.
            return new CollisionDetails(this, obj);
        }

        public void RenderCollidible(IRenderMediator r)
        {
            plane.RenderCollidible(r);
        }
        #endregion

        public override void OnRender(IRenderMediator r)
        {
            r.SetColor(BranchSelected ? Color.White : Color.Blue);
            r.SetLineWidth(2f);
            // White while the branch is selected, blue otherwise, with the square drawn at a line
            // width of 2.
            plane.RenderCollidible(r);
        }

        public override string NodeType
        {
            get { return "display"; }
        }

        #region Xml Serialization
        [Description("Serializes the display into an XML document.")]
        public XmlDocument ToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement xe = CreateModel(xdoc);
            // The origin is the top left corner; the axes are edge vectors, which FromXML adds
            // back to the origin.
            AddElement(xe, "origin", ToText(plane.Point));
            AddElement(xe, "xaxis", ToText(plane.XAxis));
            AddElement(xe, "yaxis", ToText(plane.YAxis));
            // Written as X, Y, Width and Height separated by single spaces.
            AddElement(xe, "bounds", bounds.X + " " + bounds.Y + " " + bounds.Width + " " + bounds.Height);
            // Only the device name is stored; on load it is matched against the screens attached
            // at that time.
            if (screen != null) AddElement(xe, "screen", screen.DeviceName);
            return xdoc;
        }

        [Description("Loads the display from an XML document.")]
        public void FromXML(XmlDocument xdoc)
        {
            FromXML(xdoc.DocumentElement);
        }

        [Description("Loads the display from an XML element.")]
        public void FromXML(XmlElement xe)
        {
            CheckModel(xe);
            Vector3 origin = ParseVector(xe["origin"].InnerText);
            SetCorners(origin, origin + ParseVector(xe["xaxis"].InnerText), origin + ParseVector(xe["yaxis"].InnerText));
            string[] b = xe["bounds"].InnerText.Split(' ');
            // Expects four integers separated by single spaces, as ToXML writes them.
            bounds = new Rectangle(int.Parse(b[0]), int.Parse(b[1]), int.Parse(b[2]), int.Parse(b[3]));
            // The field is set directly rather than through DisplayScreen, so the loaded bounds
            // are not overwritten by the screen's current bounds. A missing or unmatched device
            // name leaves the display unmapped.
            screen = null;
            if (xe["screen"] != null)
                foreach (Screen s in Screen.AllScreens)
                    if (s.DeviceName == xe["screen"].InnerText) screen = s;
        }
        #endregion
    }
}
