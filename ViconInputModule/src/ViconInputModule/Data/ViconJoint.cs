using System.ComponentModel;

using ProximityToolkit;
using ViconInputModule.Presence;

namespace ViconInputModule.Data {
  /// <summary>
  /// Represents a joint of segment A to segment B, or to the world when B is null. The tracker
  /// sends its rotation as an angle-axis vector, whose length is the angle in radians, on the
  /// channels labelled A-X, A-Y and A-Z, and its translation on T-X, T-Y and T-Z; a channel it
  /// does not send counts as 0. Channels named after a segment go to the segment's root joint.
  /// </summary>
  [Description("A joint in a Vicon skeleton.")]
  public class ViconJoint: ViconBase {
    internal VskJointDefinition vjd;
    internal ViconSegment segmenta, segmentb;

    private Angle angle = new Angle();
    private Vector3 axis = new Vector3(1, 0, 0);
    private Vector3 translation = new Vector3();

    /// <summary>Initializes a new instance of the <see cref="ViconJoint"/> class.</summary>
    internal ViconJoint(ViconSegment a, ViconSegment b, VskJointDefinition vjd): base(a) {
      this.segmenta = a;
      this.segmentb = b;
      this.vjd = vjd;
    }

    /// <summary>Returns the name of the joint.</summary>
    [Description("Gets the name of the joint, which uniquely identifies it within the subject.")]
    public string Name {
      get { return this.vjd.Name; }
    }

    [Description("Gets the segment that the joint moves.")]
    public ViconSegment SegmentA {
      get { return this.segmenta; }
    }

    [Description("Gets the segment that the joint hangs from, or null for the world.")]
    public ViconSegment SegmentB {
      get { return this.segmentb; }
    }

    [Description("Gets the type of the joint.")]
    public JointType JointType {
      get { return this.vjd.JointType; }
    }

    [Description("Gets the angle of rotation about the rotation axis.")]
    public Angle PrimaryAngle {
      get { return this.angle; }
    }

    [Description("Gets the second angle of the joint; an angle-axis rotation has none, so it is 0.")]
    public Angle SecondaryAngle {
      get { return new Angle(); }
    }

    [Description("Gets the unit axis of the rotation.")]
    public Vector3 RotationAxis {
      get { return this.axis; }
    }

    [Description("Gets the translation of the joint.")]
    public Vector3 Translation {
      get { return this.translation; }
    }

    /// <summary>Takes rotation and translation from the channels of this frame.</summary>
    protected override void OnEndUpdate() {
      Vector3 v = this.Channels("A");
      this.angle = new Angle(v.Magnitude, AngleUnit.Radians);
      // A zero rotation has no axis, so the last one stays.
      if (v.Magnitude > 0) this.axis = v / v.Magnitude;
      this.translation = this.Channels("T");
    }

    private Vector3 Channels(string prefix) {
      return new Vector3(this.Channel(prefix + "-X"), this.Channel(prefix + "-Y"), this.Channel(prefix + "-Z"));
    }

    private double Channel(string label) {
      return this.dTags.ContainsKey(label) ? this.dTags[label].Value : 0;
    }
  }
}
