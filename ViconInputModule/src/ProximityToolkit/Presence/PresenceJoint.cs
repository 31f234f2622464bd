using System.ComponentModel;

using ProximityToolkit;

namespace ProximityToolkit.Presence {
  /// <summary>Represents a joint of a kinematic model within a presence.</summary>
  [Description("Represents a joint in a kinematic model.")]
  public class PresenceJoint: PresenceBase, IJoint {
    private Angle angle = new Angle();
    private Angle secondaryangle = new Angle();
    private Vector3 axis = new Vector3(1, 0, 0);
    private Vector3 translation = new Vector3();

    /// <summary>Initializes a new instance of the <see cref="PresenceJoint"/> class.</summary>
    public PresenceJoint(IPresenceNode parent, string name): base(parent, name, parent.IsProxy) {
    }

    [Description("Gets the primary angle of the joint.")]
    public Angle Angle {
      get { return this.angle; }
    }

    [Description("Gets the secondary angle of the joint.")]
    public Angle SecondaryAngle {
      get { return this.secondaryangle; }
    }

    [Description("Gets the primary axis of rotation.")]
    public Vector3 Axis {
      get { return this.axis; }
    }

    [Description("Gets the translation of the joint.")]
    public Vector3 Translation {
      get { return this.translation; }
    }

    /// <summary>Returns a string representing the object.</summary>
    public override string ToString() {
      return "Joint: " + this.Name;
    }

    /// <summary>Updates the presence from a data source.</summary>
    [Description("Updates the joint.")]
    public bool Update(float confidence, bool visible, bool absolute, Angle prim, Angle sec, Vector3 axis, Vector3 trans) {
      if (!this.Accept(confidence, visible, absolute)) return false;
      if (visible) {
        this.angle = prim;
        this.secondaryangle = sec;
        this.axis = axis;
        this.translation = trans;
      }
      return true;
    }

    /// <summary>Initializes the nodes available to interface for this presence.</summary>
    protected override void InitProperties() {
      base.InitProperties();
      this.AddNode(new PresenceProperty(this, this, "Angle"));
      this.AddNode(new PresenceProperty(this, this, "Axis"));
      this.AddNode(new PresenceProperty(this, this, "Translation"));
    }

    [Description("Gets the node type for this presence.")]
    public override string NodeType {
      get { return "joint"; }
    }
  }
}
