using System.Drawing;

using ProximityToolkit;
using ViconInputModule.Presence;

namespace ViconInputModule.Data {
  /// <summary>A segment of a skeleton file; RootJoint is null when it has no joint.</summary>
  public class VskSegmentDefinition {
    public string Name { get; internal set; }
    public VskJointDefinition RootJoint { get; internal set; }
    public Vector3 CentreOfMass { get; internal set; }
  }

  /// <summary>A marker of a skeleton file, on the segment of the given name.</summary>
  public class VskMarkerDefinition {
    public string Name { get; internal set; }
    public string Segment { get; internal set; }
    public bool IsRequired { get; internal set; }
  }

  /// <summary>A joint of segment A to segment B; SegmentB is "" for the world.</summary>
  public class VskJointDefinition {
    public string Name { get; internal set; }
    public string SegmentA { get; internal set; }
    public string SegmentB { get; internal set; }
    public JointType JointType { get; internal set; }
  }

  /// <summary>A pointer of a skeleton file, in the coordinates of its segment.</summary>
  public class VskPointerDefinition {
    public string Name { get; internal set; }
    public string Segment { get; internal set; }
    public Vector3 Origin { get; internal set; }
    public Vector3 Direction { get; internal set; }
    public double TouchDistance { get; set; }
    public Color Color { get; internal set; }
  }

  /// <summary>A stick of a skeleton file, drawn between two markers.</summary>
  public class VskBoneDefinition {
    public string Marker1 { get; internal set; }
    public string Marker2 { get; internal set; }
    public Color Color { get; internal set; }
  }

  /// <summary>A display of a skeleton file: its corners in the coordinates of the root segment.</summary>
  public class VskDisplayDefinition {
    public string Name { get; internal set; }
    public Vector3 TopLeft { get; internal set; }
    public Vector3 TopRight { get; internal set; }
    public Vector3 BottomLeft { get; internal set; }
    public Vector3 BottomRight { get; internal set; }
  }
}
