using System;
using System.Drawing;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace ProximityToolkit.Presence
{
    /// <summary>Represents a 3D volume.</summary>
    [System.ComponentModel.Description("Represents a complex 3D volume composed of polygons.")]
    public class Volume : PresenceBase, IFixed, ILocatable, IMovable, IVisible
    {
        #region Variables

        /// <summary>
        /// Holds all vertices and polygons, the solid flag, the defining state and the data lock,
        /// so the properties below only forward to it.
        /// </summary>
        private Wireframe wireframe = new Wireframe();

        #endregion

        #region Constructor

        /// <summary>Constructs a new Volume presence.</summary>
        /// <param name="parent">The owner of this presence.</param>
        /// <param name="name">The presence name.</param>
        public Volume(IPresenceNode parent, string name)
            : base(parent, name, parent.IsProxy)
        {
            this.isvisible = true;
            this.icon = ProximityToolkit.Properties.Resources._static;
            // Runs after each render, so the in-progress definition is drawn on top of the
            // finished wireframe.
            this.PostRender += new ProximityToolkit.Visualization.RenderHandler(Volume_PostRender);
        }

        private void Volume_PostRender(ProximityToolkit.Visualization.IRenderMediator r)
        {
            // Resets the icon on every post-render, so anything that changed it meanwhile is
            // overwritten each frame.
            this.icon = ProximityToolkit.Properties.Resources._static;

            if (wireframe.IsDefining)
                wireframe.RenderDefinition(r);
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets whether the volume is solid or hollow.</summary>
        [System.ComponentModel.Description("Gets or sets whether the volume is solid or hollow.")]
        public bool IsSolid
        {
            get { return wireframe.IsSolid; }
            set { wireframe.IsSolid = value; }
        }

        /// <summary>Gets whether this object is in defining mode.</summary>
        [System.ComponentModel.Description("Gets whether this object is in defining mode.")]
        public bool IsDefining
        {
            get { return wireframe.IsDefining; }
        }

        /// <summary>Gets the data locking object.</summary>
        [System.ComponentModel.Description("Gets the data locking object.")]
        public object DataLock
        {
            get { return wireframe.DataLock; }
        }

        /// <summary>Gets the underlying Wireframe model.</summary>
        [System.ComponentModel.Description("Gets the underlying Wireframe model.")]
        public Wireframe Wireframe
        {
            get { return wireframe; }
        }

        #endregion

        #region Methods

        /// <summary>Puts the Presence into definition mode.</summary>
        [System.ComponentModel.Description("Puts the Presence into definition mode.")]
        public void BeginDefining()
        {
            wireframe.BeginDefining();
        }

        /// <summary>Takes the Presence out of definition mode.</summary>
        [System.ComponentModel.Description("Takes the Presence out of definition mode.")]
        public void EndDefining()
        {
            wireframe.EndDefining();
        }

        /// <summary>Applies the local transformation to all vertices, then clears it.</summary>
        [System.ComponentModel.Description("Applies the local transformation to all vertices, then clears it.")]
        public void ApplyTransform()
        {
            // The local transform is baked into the vertices and then reset to a 4x4 identity, so
            // it is never applied twice. Reversing these two steps would bake in the identity and
            // lose the transform.
            wireframe.ApplyTransform(LocalTransform);
            LocalTransform = Matrix.Identity(4);
        }

        /// <summary>Applies a transformation to all vertices.</summary>
        [System.ComponentModel.Description("Applies a transformation to all vertices.")]
        public void ApplyTransform(Matrix m)
        {
            // Unlike the parameterless overload, this leaves LocalTransform unchanged.
            wireframe.ApplyTransform(m);
        }

        #endregion

        #region Event Handlers

        /// <summary>Called when a series of updates to the Presence begins.</summary>
        protected override void OnBeginUpdate()
        {
            //If we're the proxy, we have to enter define mode to prevent the display
            //thread from messing up the set.
            if (IsProxy)
                wireframe.BeginDefining();
        }

        /// <summary>Called when a series of updates to the Presence ends.</summary>
        protected override void OnEndUpdate()
        {
            //Wireframe will update the centroid value, so we have to take ourselves
            //out of defining mode here.
            if (IsProxy)
                wireframe.EndDefining();
        }

        /// <summary>Publishes the wireframe's vertices, and its polygons as their corner indices.</summary>
        protected override void OnFill(ProximityToolkit.Networking.PresenceDataOutput o)
        {
            o["vertices"] = wireframe.Vertices;
            o["polygons"] = wireframe.Polygons.Select(p => p.Corners).ToArray();
        }

        /// <summary>Takes the server's vertices and polygons into a client's copy.</summary>
        protected override void OnReceive(GroupLab.Networking.Map m)
        {
            lock (DataLock)
            {
                wireframe.Clear();
                foreach (Vector3 v in (Vector3[])m["vertices"]) wireframe.AddVertex(v);
                foreach (int[] c in (int[][])m["polygons"]) wireframe.AddPolygon(new Wireframe.Polygon { Corners = c });
            }
        }

        /// <summary>Renders the Presence.</summary>
        /// <param name="r">The IRenderMediator to use.</param>
        [System.ComponentModel.Description("Renders the volume.")]
        public override void OnRender(ProximityToolkit.Visualization.IRenderMediator r)
        {
            // Selection takes precedence over defining mode, so a selected volume shows white even
            // while it is being defined.
            if (BranchSelected)
                r.SetColor(Color.White);
            else if (IsDefining)
                r.SetColor(Color.Yellow);
            else
                r.SetColor(Color.Cyan);
            // Sizes are set before the wireframe draws, because the mediator keeps whatever state
            // was set last.
            r.SetPointSize(5f);
            r.SetLineWidth(2f);
            
            wireframe.Render(r);
        }

        #endregion

        #region IFixed Members

        /// <summary>Gets the point from with the shadow (the distance of this object from the table) should be calculated.</summary>
        [System.ComponentModel.Description("Gets or sets the location point representative of the presence.")]
        public Vector3 Location
        {
            // The location follows the wireframe centroid, so it moves whenever the vertices
            // change.
            get { return wireframe.Centroid; }
        }

        /// <summary>Gets the current velocity of the Presence.</summary>
        [System.ComponentModel.Description("Since Volumes are fixed objects, Velocity always returns a 0 vector.")]
        public Vector3 Velocity
        {
            // Returns a new zero vector on every call, so changing the result has no effect on the
            // volume.
            get { return new Vector3(); }
        }

        /// <summary>Gets the current acceleration of the Presence.</summary>
        [System.ComponentModel.Description("Since Volumes are fixed objects, Acceleration always returns a 0 vector.")]
        public Vector3 Acceleration
        {
            get { return new Vector3(); }
        }

        #endregion

        #region Xml Serialization

        /// <summary>Initializes any node properties that cannot be detected automatically.</summary>
        [System.ComponentModel.Description("Initializes any node properties that cannot be detected automatically.")]
        protected override void InitProperties()
        {
            base.InitProperties();
            // Vertices and Polygons are registered as properties by name, so renaming those
            // Wireframe members breaks this.
            this.AddNode(new ProximityToolkit.Presence.PresenceProperty(this, wireframe, "Vertices"));
            this.AddNode(new ProximityToolkit.Presence.PresenceProperty(this, wireframe, "Polygons"));
        }

        /// <summary>Serializes the data from this presence into an XML document.</summary>
        [System.ComponentModel.Description("Serializes the data from this presence into an XML document.")]
        public System.Xml.XmlDocument ToXML()
        {
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement xeRoot = null;

            //<?xml version="1.0" encoding="utf-8" ?> 
            xdoc.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.XmlDeclaration, "", ""));

            // The root element is always "model", and the overload below attaches its attributes
            // to it.
            xeRoot = xdoc.CreateElement("model");
            xdoc.AppendChild(xeRoot);

            ToXML(xdoc, xeRoot);

            return xdoc;
        }

        /// <summary>Appends the data from this presence onto an XML element.</summary>
        [System.ComponentModel.Description("Appends the data from this presence onto an XML element.")]
        public void ToXML(System.Xml.XmlDocument xdoc, System.Xml.XmlElement xeRoot)
        {
            System.Xml.XmlElement xeSubElement = null;
            System.Xml.XmlAttribute xaSubAttribute = null;

            // Holding the lock keeps the vertex and polygon lists consistent with each other while
            // they are written.
            lock (DataLock)
            {
                //<model type="" name="">
                xaSubAttribute = xdoc.CreateAttribute("name");
                xeRoot.Attributes.Append(xaSubAttribute);
                xaSubAttribute.InnerText = Name;

                xaSubAttribute = xdoc.CreateAttribute("type");
                xeRoot.Attributes.Append(xaSubAttribute);
                // FromXML compares this full type name exactly, so renaming or moving the class
                // makes files saved earlier impossible to load.
                xaSubAttribute.InnerText = this.GetType().ToString();

                xeSubElement = xdoc.CreateElement("vertices");
                xeRoot.AppendChild(xeSubElement);
                // Writes one line per vertex as "X Y Z" in the current culture's number format.
                // Each += rebuilds the text, so large models cost quadratic time.
                foreach (Vector3 val in wireframe.Vertices)
                    xeSubElement.InnerText += val.X + " " + val.Y + " " + val.Z + "\n";

                xeSubElement = xdoc.CreateElement("polygons");
                xeRoot.AppendChild(xeSubElement);
                // Only the first three corners are written, so a polygon is saved as a triangle of
                // vertex indices.
                foreach (Wireframe.Polygon val in wireframe.Polygons)
                    xeSubElement.InnerText += val.Corners[0] + " " + val.Corners[1] + " " + val.Corners[2] + "\n";
            }
        }

        /// <summary>Loads data into this presence from an XML document.</summary>
        [System.ComponentModel.Description("Loads data into this presence from an XML document.")]
        public void FromXML(System.Xml.XmlDocument xdoc)
        {
            FromXML(xdoc.DocumentElement);
        }

        /// <summary>Load data into this presence from an XML element.</summary>
        [System.ComponentModel.Description("Load data into this presence from an XML element.")]
        public void FromXML(System.Xml.XmlElement xe)
        {
            // A missing or different type attribute throws before anything is cleared, so the
            // current model survives a rejected document.
            if (xe.Attributes["type"] == null || xe.Attributes["type"].InnerText != this.GetType().ToString())
                throw new Exception("The 3ML document type does not match the target object.");

            lock (DataLock)
            {
                // The file is read into a new model first, so an exception partway through, such as
                // a line with fewer than three numbers, leaves the current model as it was.
                Wireframe loaded = new Wireframe();

                // Every "vertices" element anywhere below the node is read and appended in
                // document order. Polygon indices refer to this combined list.
                foreach (System.Xml.XmlNode xn in xe.GetElementsByTagName("vertices"))
                {
                    string[] vertices = xn.InnerText.Trim().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sp in vertices)
                    {
                        string[] coords = sp.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        Vector3 vertex = new Vector3();
                        // Parses with the current culture, so the file must use the same decimal
                        // separator it was written with.
                        vertex.X = double.Parse(coords[0]);
                        vertex.Y = double.Parse(coords[1]);
                        vertex.Z = double.Parse(coords[2]);

                        loaded.AddVertex(vertex);
                    }
                }

                // Polygons are read after all vertices, so the index range check below sees the
                // full vertex count.
                foreach (System.Xml.XmlNode xn in xe.GetElementsByTagName("polygons"))
                {
                    string[] polygons = xn.InnerText.Trim().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sp in polygons)
                    {
                        string[] indices = sp.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        Wireframe.Polygon poly = new Wireframe.Polygon();
                        poly.Corners[0] = int.Parse(indices[0]);
                        poly.Corners[1] = int.Parse(indices[1]);
                        poly.Corners[2] = int.Parse(indices[2]);

                        // Any index outside 0..VertexCount-1 causes the polygon to be skipped with
                        // a console message, and loading continues.
                        foreach (int val in poly.Corners)
                            if (val < 0 || val >= loaded.VertexCount)
                            {
                                System.Console.WriteLine("Invalid vertex entry for polygon.");
                                poly = null;
                                break;
                            }

                        if (poly != null)
                            loaded.AddPolygon(poly);
                    }
                }

                wireframe.Clear();
                foreach (Vector3 v in loaded.Vertices) wireframe.AddVertex(v);
                foreach (Wireframe.Polygon polygon in loaded.Polygons) wireframe.AddPolygon(polygon);
            }
        }

        /// <summary>Gets the node type for this presence.</summary>
        [System.ComponentModel.Description("Gets the node type for this presence.")]
        public override string NodeType
        {
            // This node type string identifies volumes, so changing it changes how saved data is
            // matched.
            get { return "volume"; }
        }

        #endregion
    }
}
