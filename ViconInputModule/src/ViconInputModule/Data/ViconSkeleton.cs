using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

using ProximityToolkit;
using ViconInputModule.Presence;

namespace ViconInputModule.Data {
  /// <summary>
  /// Reads a subject's skeleton file (.vsk), a KinematicModel XML document:
  /// Parameters/Parameter (NAME, VALUE), whose 'NAME' may stand in any vector;
  /// Skeleton/Segment (NAME, optional MASS-CENTRE), each holding at most one joint element, named
  /// JointFree, JointBall, JointCylindrical or JointHinge (NAME), that joins it to the Segment it
  /// is nested in or else to the world, and any Pointer (NAME, POSITION, DIRECTION, TOUCHDISTANCE,
  /// RGB) and Display (NAME, TOPLEFT, TOPRIGHT, BOTTOMLEFT, BOTTOMRIGHT) elements;
  /// MarkerSet/Markers (NAME, SEGMENT, STATUS="required") and MarkerSet/Sticks (MARKER1,
  /// MARKER2, RGB). Vectors are three numbers separated by spaces. A missing file gives an empty
  /// skeleton.
  /// </summary>
  internal class ViconSkeleton {
    private List<VskSegmentDefinition> segments = new List<VskSegmentDefinition>();
    private List<VskMarkerDefinition> markers = new List<VskMarkerDefinition>();
    private List<VskJointDefinition> joints = new List<VskJointDefinition>();
    private List<VskBoneDefinition> sticks = new List<VskBoneDefinition>();
    private List<VskPointerDefinition> pointers = new List<VskPointerDefinition>();
    private List<VskDisplayDefinition> displays = new List<VskDisplayDefinition>();
    private Dictionary<string, string> parameters = new Dictionary<string, string>();

    public ViconSkeleton(FileInfo file) {
      if (!file.Exists) return;
      XmlDocument xdoc = new XmlDocument();
      xdoc.Load(file.FullName);

      foreach (XmlElement p in xdoc.SelectNodes("/KinematicModel/Parameters/Parameter"))
        this.parameters["'" + p.GetAttribute("NAME") + "'"] = p.GetAttribute("VALUE");

      foreach (XmlElement s in xdoc.SelectNodes("/KinematicModel/Skeleton//Segment")) {
        VskSegmentDefinition vsd = new VskSegmentDefinition { Name = s.GetAttribute("NAME"), CentreOfMass = this.Vector(s, "MASS-CENTRE") };
        XmlElement j = s.SelectSingleNode("*[starts-with(name(), 'Joint')]") as XmlElement;
        if (j != null) {
          vsd.RootJoint = new VskJointDefinition {
            Name = j.GetAttribute("NAME"), SegmentA = vsd.Name,
            SegmentB = (s.ParentNode.Name == "Segment")? ((XmlElement)s.ParentNode).GetAttribute("NAME"): "",
            JointType = (JointType)Enum.Parse(typeof(JointType), j.Name.Substring("Joint".Length))
          };
          this.joints.Add(vsd.RootJoint);
        }
        foreach (XmlElement p in s.SelectNodes("Pointer")) this.pointers.Add(new VskPointerDefinition {
          Name = p.GetAttribute("NAME"), Segment = vsd.Name, Origin = this.Vector(p, "POSITION"), Direction = this.Vector(p, "DIRECTION"),
          TouchDistance = double.Parse(p.GetAttribute("TOUCHDISTANCE"), CultureInfo.InvariantCulture), Color = this.RGB(p)
        });
        foreach (XmlElement d in s.SelectNodes("Display")) this.displays.Add(new VskDisplayDefinition {
          Name = d.GetAttribute("NAME"), TopLeft = this.Vector(d, "TOPLEFT"), TopRight = this.Vector(d, "TOPRIGHT"),
          BottomLeft = this.Vector(d, "BOTTOMLEFT"), BottomRight = this.Vector(d, "BOTTOMRIGHT")
        });
        this.segments.Add(vsd);
      }

      foreach (XmlElement m in xdoc.SelectNodes("/KinematicModel/MarkerSet/Markers/*")) this.markers.Add(new VskMarkerDefinition {
        Name = m.GetAttribute("NAME"), Segment = m.GetAttribute("SEGMENT"),
        IsRequired = m.GetAttribute("STATUS") == "required"
      });
      foreach (XmlElement b in xdoc.SelectNodes("/KinematicModel/MarkerSet/Sticks/*")) this.sticks.Add(new VskBoneDefinition {
        Marker1 = b.GetAttribute("MARKER1"), Marker2 = b.GetAttribute("MARKER2"), Color = this.RGB(b)
      });
    }

    public IEnumerable<VskSegmentDefinition> Segments { get { return this.segments; } }
    public IEnumerable<VskMarkerDefinition> Markers { get { return this.markers; } }
    public IEnumerable<VskJointDefinition> Joints { get { return this.joints; } }
    public IEnumerable<VskBoneDefinition> Sticks { get { return this.sticks; } }
    public IEnumerable<VskPointerDefinition> Pointers { get { return this.pointers; } }
    public IEnumerable<VskDisplayDefinition> Displays { get { return this.displays; } }

    public int DisplayCount {
      get { return this.displays.Count; }
    }

    /// <summary>Reads a vector attribute; an absent one is (0,0,0).</summary>
    private Vector3 Vector(XmlElement el, string attribute) {
      string s = el.GetAttribute(attribute);
      if (s == "") return new Vector3();
      foreach (KeyValuePair<string, string> p in this.parameters) s = s.Replace(p.Key, p.Value);
      string[] v = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      return new Vector3(double.Parse(v[0], CultureInfo.InvariantCulture), double.Parse(v[1], CultureInfo.InvariantCulture), double.Parse(v[2], CultureInfo.InvariantCulture));
    }

    private Color RGB(XmlElement el) {
      string[] v = el.GetAttribute("RGB").Split(' ');
      return Color.FromArgb(int.Parse(v[0]), int.Parse(v[1]), int.Parse(v[2]));
    }
  }
}
