using System;
using System.Collections.Generic;
using System.ComponentModel;

using ProximityToolkit;
using ProximityToolkit.Presence;

namespace ViconInputModule.Data {
  /// <summary>Represents a segment within a Vicon subject.</summary>
  [Description("A segment in a Vicon skeleton.")]
  public class ViconSegment: ViconBase, ILocatable, IRotatable, IMovable, IVisible {
    internal ViconSubject subject;
    internal ViconJoint rootjoint;
    internal VskSegmentDefinition vsd;

    /// <summary>Initializes a new instance of the <see cref="ViconSegment"/> class.</summary>
    public ViconSegment(ViconSubject parent, VskSegmentDefinition vsd): base(parent) {
      this.subject = parent;
      this.vsd = vsd;
    }

    /// <summary>Returns the name of the segment.</summary>
    [Description("Gets the name of the segment, which uniquely identifies it within the subject.")]
    public string Name {
      get { return this.vsd.Name; }
    }

    private float confidence;

    /// <summary>Returns a value between 0 and 1 on the data consistency of this object.</summary>
    [Description("A data confidence value between 0 (uncertain) and 1 (certain).")]
    public float Confidence {
      get { return this.confidence; }
    }

    private AngleHistoryProperty incline = new AngleHistoryProperty();
    private AngleHistoryProperty azimuth = new AngleHistoryProperty();
    private AngleHistoryProperty roll = new AngleHistoryProperty();

    /// <summary>Returns the angle of the subject object.</summary>
    [Description("The angle of the segment, relative to the Angle Axis.")]
    public Angle Angle {
      get { return (rootjoint != null)? rootjoint.PrimaryAngle: new Angle(); }
    }

    /// <summary>Returns the rotation axis of the segment.</summary>
    [Description("Returns a normalized vector representing the axis of the angle.")]
    public Vector3 Axis {
      get { return (rootjoint != null)? rootjoint.RotationAxis: new Vector3(1, 0, 0); }
    }

    /// <summary>Returns the angle between the subject and the ground.</summary>
    [Description("The angle between the segment and the ground (XY) plane).")]
    public Angle InclineAngle {
      get { return this.incline.Value; }
    }

    /// <summary>Returns the angle of the subject around the Z axis.</summary>
    [Description("The angle of the segment about the Z axis, where 0 is the +X direction, 90 is the +Y direction, 180 is the -X direction, and 270 is the -Y direction (relative to World Coordinates).")]
    public Angle AzimuthAngle {
      get { return this.azimuth.Value; }
    }

    /// <summary>Returns the angle of the subject around its left/right axis.</summary>
    [Description("The angle of rotation of the segment about its forward direction.")]
    public Angle RollAngle {
      get { return roll.Value; }
    }

    /// <summary>Returns the subject object (same as Parent).</summary>
    [Description("Returns the parent ViconSubject object.")]
    public ViconSubject Parent {
      get { return this.subject; }
    }

    internal DataSet<ViconMarker> markers = new DataSet<ViconMarker>();

    /// <summary>Returns the collection of markers that compose the segment.</summary>
    [Description("Returns the list of ViconMarkers that belong to this segment.")]
    public DataSet<ViconMarker> Markers {
      get { return this.markers; }
    }

    internal DataSet<ViconPointer> pointers = new DataSet<ViconPointer>();

    /// <summary>Returns the ViconPointer collection belonging to this subject.</summary>
    [Description("Returns a collection of ViconPointer objects which represents all pointers within the subject.")]
    public DataSet<ViconPointer> Pointers {
      get { return this.pointers; }
    }

    /// <summary>Gets the model centre of the segment, where the centre of mass is (0,0,0).</summary>
    [Description("Returns the point designated as the centre of mass of the segment, in Skeleton coordinates.")]
    public Vector3 ModelCentre {
      get { return this.vsd.CentreOfMass; }
    }

    internal Vector3HistoryProperty location = new Vector3HistoryProperty();

    /// <summary>Gets the location vector of the subject.</summary>
    [Description("Returns the centre of mass of the segment.")]
    public Vector3 Location {
      get { return this.location.Value; }
    }

    internal Vector3HistoryProperty velocity = new Vector3HistoryProperty();

    /// <summary>Gets the velocity vector of the subject.</summary>
    [Description("Returns the velocity of the centre of mass of the segment.")]
    public Vector3 Velocity {
      get { return this.velocity.Value; }
    }

    internal Vector3HistoryProperty acceleration = new Vector3HistoryProperty();

    /// <summary>Gets the acceleration vector of the subject.</summary>
    [Description("Returns the acceleration of the centre of mass of the segment.")]
    public Vector3 Acceleration {
      get { return this.acceleration.Value; }
    }

    /// <summary>Gets the root joint object, or null if none exists.</summary>
    [Description("Gets the world joint object, if it exists.")]
    public ViconJoint RootJoint {
      get { return this.rootjoint; }
    }

    /// <summary>Gets or creates a new marker object given its definition.</summary>
    [Description("Gets a new or existing marker from its definition, with this segment as its parent.")]
    internal ViconMarker GetMarker(VskMarkerDefinition vmd) {
      // Marker keys are lowercased so lookups ignore case; the same lowercased name is used when
      // the subject registers the marker in its own set.
      if (this.markers.ContainsKey(vmd.Name.ToLower())) return this.markers[vmd.Name.ToLower()];
      ViconMarker m = new ViconMarker(this, vmd);
      this.markers.AddItem(vmd.Name.ToLower(), m);
      return m;
    }

    /// <summary>Notify and perform calculations for the end of an update cycle.</summary>
    protected override void OnEndUpdate() {
      //Update the visibility and confidence
      this.isvisible = true;
      // Visibility starts true and is cleared by any required marker that is not seen; markers
      // that are not required never hide the segment.
      int markerstrength = 0;
      foreach (ViconMarker m in this.Markers) {
        this.isvisible = this.isvisible && (!m.IsRequired || (m.IsRequired && m.IsVisible));
        if (m.IsVisible) markerstrength++;
      }
      // Confidence is the share of markers seen, e.g. 3 of 4 visible gives 0.75; with no markers
      // it is 0.
      this.confidence = (this.markers.Count > 0)? (float)markerstrength / this.markers.Count: 0;

      //Update the transform matrix
      if (rootjoint != null) {
        // The joint must finish its own update before its angle, axis and translation are read
        // below.
        rootjoint.EndUpdate();
        switch (rootjoint.JointType) {
          case Presence.JointType.Free:
            // Only a free joint carries a translation, so only it adds one to the transform; ball,
            // cylindrical and hinge joints contribute rotation alone.
            this.localtransform = Matrix.AxisRotation(rootjoint.PrimaryAngle, rootjoint.RotationAxis) * Matrix.Translation((-1.0) * rootjoint.Translation);
            break;
          case Presence.JointType.Ball:
            this.localtransform = Matrix.AxisRotation(rootjoint.PrimaryAngle, rootjoint.RotationAxis);
            break;
          case Presence.JointType.Cylindrical:
            this.localtransform = Matrix.AxisRotation(rootjoint.PrimaryAngle, rootjoint.RotationAxis);
            break;
          case Presence.JointType.Hinge:
            this.localtransform = Matrix.AxisRotation(rootjoint.PrimaryAngle, rootjoint.RotationAxis);
            break;
          default:
            // Unrecognised joint types leave the segment untransformed.
            this.localtransform = Matrix.Identity(4);
            break;
        }

        // Orientation and location need the first three markers by insertion order. When the
        // segment has fewer, or any of them is unseen, angles, location and pointers keep their
        // previous values.
        if (this.markers.Count >= 3 && this.markers[0].IsVisible && this.markers[1].IsVisible && this.markers[2].IsVisible) {
          //Update the tait-bryan angles using a directional unit vector
          Angle theincline, theazimuth, theroll;
          // Two vectors from marker 0 to markers 1 and 2 fix a plane, from which incline, azimuth
          // and roll are taken against the world axes.
          Vector3.GetInclineAzimuthRoll(
            ViconDataProcessor.WorldFront, ViconDataProcessor.WorldUp, ViconDataProcessor.WorldLeft,
            (this.markers[1].Location - this.markers[0].Location),
            (this.markers[2].Location - this.markers[0].Location),
            out theincline, out theazimuth, out theroll
          );
          this.incline.Value = theincline;
          this.azimuth.Value = theazimuth;
          this.roll.Value = theroll;

          //Update the global location
          this.location.Value = localtransform.Inverse.Apply(this.ModelCentre);
          // Velocity is taken from the location history and acceleration from the velocity
          // history, so location must be set first in each cycle.
          this.velocity.Value = this.location.Derivative();
          this.acceleration.Value = this.velocity.Derivative();

          //Update any pointers
          foreach (ViconPointer p in this.Pointers) {
            p.Set(
              localtransform.Inverse.Apply(p.ModelOrigin), 
              localtransform.Inverse.Apply(p.ModelDirection, true, false)
            );
            p.FinishUpdate();
          }
        } else {
          foreach (ViconPointer p in this.Pointers) p.FinishUpdate();
        }
      } else {
        this.localtransform = Matrix.Identity(4);
        // Without a root joint, pointers are still finished so their update cycle closes, but they
        // get no new values.
        foreach (ViconPointer p in this.Pointers) p.FinishUpdate();
      }
    }

    /// <summary>Gets the list of contained pointers.</summary>
    [Description("Gets the list of pointers from this segment, as IPointer interfaces.")]
    public List<ViconPointer> GetBasePointers() {
      List<ViconPointer> list = new List<ViconPointer>();
      foreach (ViconPointer p in this.pointers) list.Add(p);
      return list;
    }

    /// <summary>Associates the object with its corresponding joint, now that all joints exist.</summary>
    [Description("Stores reference to root joint object.")]
    internal void BindToRootJoint() {
      // Joints are looked up through the subject, so this must run only after every joint has been
      // created.
      if (this.vsd.RootJoint != null) this.rootjoint = this.subject.GetJoint(this.vsd.RootJoint);
    }

  }
}
