using System;
using System.ComponentModel;

using ProximityToolkit;
using ProximityToolkit.Visualization;
using ProximityToolkit.Collision;

using System.Drawing;

namespace ProximityToolkit.Presence {
  /// <summary>Represents a bone or stick element within a presence.</summary>
  [Description("Represents a stick or bone in a kinematic model.")]
  public class PresenceStick: PresenceBase, ICollidible {
    #region Object instantiation

    /// <summary>Initializes a new instance of the <see cref="PresenceStick"/> class.</summary>
    public PresenceStick(IPresenceNode parent, string name): base(parent, name, parent.IsProxy) {
      this.line = new LineSegment(parent as ITransformNode);
    }

    protected LineSegment line;

    /// <summary>Gets or sets the first point in the stick.</summary>
    [Description("Returns the first point of the stick.")]
    public Vector3 PointA {
      get { return this.line.Location; }
      // The points may change only inside an update cycle; the Set method bypasses this check.
      set { if (!this.IsUpdating) throw new Exception("Cannot modify value outside of update mode.");
        this.line.Set(value, this.line.End);
      }
    }

    /// <summary>Gets or sets the second point in the stick.</summary>
    [Description("Returns the second point of the stick.")]
    public Vector3 PointB {
      get { return this.line.End; }
      set { if (!this.IsUpdating) throw new Exception("Cannot modify value outside of update mode.");
        this.line.Set(this.line.Location, value);
      }
    }

    /// <summary>Returns a string representing the object.</summary>
    public override string ToString() {
      return "Stick: " + this.Name;
    }
    #endregion
    #region Update methods

    /// <summary>Sets the values of the presence object without the update layer.</summary>
    [Description("Sets the properties of the stick.")]
    public void Set(Vector3 pointa, Vector3 pointb) {
      this.line.Set(pointa, pointb);
    }


    /// <summary>Updates the presence from a data source.</summary>
    [Description("Updates the stick.")]
    public bool Update(float confidence, bool visible, bool absolute, Vector3 pointa, Vector3 pointb) {
      // A source is accepted only when its confidence is strictly higher than the value already
      // held for this cycle; an equal or lower one returns false and changes nothing.
      if (this.Confidence >= confidence) return false;
      this.Confidence = confidence;
      // This is an assignment, not a comparison: visibility is always stored, but the points and
      // absolute flag change only when the stick is visible.
      if (this.isvisible = visible) {
        //Update this instance's local and transform matrices
        this.SetAbsolute(absolute);
        this.Set(pointa, pointb);
      }
      return true;
    }

    /// <summary>Renders this object.</summary>
    [Description("Renders the presence.")]
    public override void OnRender(IRenderMediator r) {
      // Selection draws in a brighter colour and a wider line; hidden sticks use darker colours.
      if (this.IsVisible) r.SetColor((this.BranchSelected)? Color.White: Color.Orange);
      else r.SetColor((this.BranchSelected)? Color.Gray: Color.SaddleBrown);
      r.SetLineWidth((this.BranchSelected)? 3.0f: 2.0f);
      this.RenderCollidible(r);
    }

    #endregion

    #region Property initialization
    /// <summary>Initializes the nodes available to interface for this presence.</summary>
    [Description("Initializes any node properties that cannot be detected automatically.")]
    protected override void InitProperties() {
      base.InitProperties();
      this.AddNode(new PresenceProperty(this, this, "PointA"));
      this.AddNode(new PresenceProperty(this, this, "PointB"));
    }
    #endregion

    #region ICollidible implementation
    [Description("Gets the collidible object for this presence.")]
    public ICollidible CollisionObject {
      // The line segment itself serves as the collision volume, so collisions and rendering follow
      // the stick's points.
      get { return this.line; }
    }

    [Description("Gets the collidible type for this presence.")]
    public Type CollisionType {
      get { return this.CollisionObject.CollisionType; }
    }

    [Description("Gets the collision details between this and another collidible object.")]
    public CollisionDetails CollidesWith(ICollidible obj) {
      return this.line.CollidesWith(obj);
    }

    [Description("Renders the collision volume.")]
    public void RenderCollidible(IRenderMediator r) {
      this.line.RenderCollidible(r);
    }

    [Description("Gets the node type for this presence.")]
    public override string NodeType {
      get { return "stick"; }
    }
    #endregion
  }
}
