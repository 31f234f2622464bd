/*
 * Models a fixed capture device whose whole state is its local transform. Its location is read
 * from the global transform, its velocity and acceleration are always zero, and it draws as a set
 * of axes. Its transform is written to and read from XML as sixteen numbers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// A capture device placed in the space, such as a camera; its pose is its local transform.
    /// </summary>
    [Description("A capture device placed in the space.")]
    public class CaptureDevice : PresenceBase, IFixed
    {
        /// <summary>
        /// The proxy flag comes from the parent, so a device created under a client's mirror space
        /// is itself a proxy.
        /// </summary>
        public CaptureDevice(IPresenceNode parent, string name)
            : base(parent, name, parent.IsProxy)
        {
            isvisible = true;
        }

        [Description("Gets the location of the device.")]
        public Vector3 Location
        {
            get { return Matrix.GetTranslation(GlobalTransform); }
        }

        public Vector3 Velocity
        {
            get { return new Vector3(); }
        }

        public Vector3 Acceleration
        {
            get { return new Vector3(); }
        }

        public override void OnRender(IRenderMediator r)
        {
            r.SetColor(BranchSelected ? Color.White : Color.Orange);
            r.PushMatrix();
            r.MultMatrix(GlobalTransform);
            // The axes grow with the view: at a ScaleFactor of 1 they are 50 units long, and at 2
            // they are 100.
            r.DrawAxes((float)(r.ScaleFactor * 50));
            r.PopMatrix();
        }

        public override string NodeType
        {
            get { return "device"; }
        }

        [Description("Serializes the device into an XML document.")]
        public XmlDocument ToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            // The sixteen values are joined by single spaces in the order ToArray returns them;
            // FromXML reads them back in the same column order.
            AddElement(CreateModel(xdoc), "transform", string.Join(" ", Array.ConvertAll(LocalTransform.ToArray(), v => v.ToString())));
            return xdoc;
        }

        [Description("Loads the device from an XML document.")]
        public void FromXML(XmlDocument xdoc)
        {
            FromXML(xdoc.DocumentElement);
        }

        [Description("Loads the device from an XML element.")]
        public void FromXML(XmlElement xe)
        {
            CheckModel(xe);
            // Repeated spaces are tolerated because empty entries are dropped. ToString and
            // double.Parse both use the current culture.
            double[] v = Array.ConvertAll(xe["transform"].InnerText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), double.Parse);
            double[,] m = new double[4, 4];
            // The values are stored column by column, as Matrix.ToArray gives them.
            for (int i = 0; i < 16; i++) m[i % 4, i / 4] = v[i];
            // For example, the fifth value (i = 4) lands at row 0, column 1. Fewer than sixteen
            // values throws IndexOutOfRangeException; extra values are ignored.
            LocalTransform = new Matrix(m);
        }
    }
}
