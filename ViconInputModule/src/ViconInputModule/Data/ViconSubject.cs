using System;
using System.Collections.Generic;
using System.ComponentModel;

using ProximityToolkit;
using ProximityToolkit.Collision;
using ProximityToolkit.Visualization;
using ProximityToolkit.Presence;

using System.Drawing;
using System.Windows.Forms;

namespace ViconInputModule.Data {
  /// <summary>Represents a subject detected by the Vicon MX system.</summary>
  public class ViconSubject: ViconBase, ILocatable, IMovable, IVisible {
    /// <summary>Occurs when the ViconSubject has been updated.</summary>
    [Description("Occurs when the ViconSubject has been updated.")]
    public event EventHandler Updated;

    internal ViconDataProcessor processor;
    internal ViconSkeleton skeleton;

    internal ViconSegment rootseg;

    internal string name = "";

    private DataSet<ViconMarker> markers = new DataSet<ViconMarker>();
    private DataSet<ViconSegment> segments = new DataSet<ViconSegment>();
    private DataSet<ViconJoint> joints = new DataSet<ViconJoint>();

    internal List<ViconStick> sticks = new List<ViconStick>();

    /// <summary>Initializes a new instance of the <see cref="ViconSubject"/> class.</summary>
    internal ViconSubject(ViconDataProcessor parent, string name): base(null) {
      this.processor = parent;
      this.name = name;
      this.LoadSkeleton();
    }

    /// <summary>Gets the name of the subject represented by this objec.t</summary>
    [Description("Gets the name of the subject, which uniquely identifies it.")]
    public string Name {
      get { return this.name; }
    }

    /// <summary>Gets whether the specified subject name is currently being tracked.</summary>
    [Description("Gets whether the Nexus has received data for the subject.")]
    public bool IsPresent {
      get { return this.processor.HasSubject(this.Name); }
    }

    private float confidence;

    /// <summary>Returns a value between 0 and 1 on the data consistency of this object.</summary>
    [Description("Gets a data confidence value between 0 (uncertain) and 1 (certain).")]
    public float Confidence {
      get { return this.confidence; }
    }

    /// <summary>Gets a collection of markers grouped by segment. </summary>
    [Description("Gets a collection of ViconMarker objects which represent all markers within the subject.")]
    public DataSet<ViconMarker> Markers {
      get { return this.markers; }
    }

    /// <summary>Gets a list of segment names available in the skeleton.</summary>
    [Description("Gets a collection of ViconSegment objects which represents all segments within the subject.")]
    public DataSet<ViconSegment> Segments {
      get { return this.segments; }
    }

    /// <summary>Gets a list of joint names available in the skeleton.</summary>
    [Description("Gets a collection of ViconJoint objects which represents all joints within the subject.")]
    public DataSet<ViconJoint> Joints {
      get { return this.joints; }
    }

    /// <summary>Gets whether the subject has been bound to a skeleton definition.</summary>
    [Description("Gets whether the subject was properly bound to a Vicon Skeleton Definition, false if not.")]
    public bool IsBound {
      get { return this.skeleton != null; }
    }

    /// <summary>Returns the skeleton definition.</summary>
    [Description("Gets the Vicon Skeleton definition for this subject.")]
    internal ViconSkeleton Skeleton {
      get { return this.skeleton; }
    }

    /// <summary>Returns the list of named marker pairs that indicate sticks.</summary>
    [Description("Gets a list of start and end markers that connect the subject markers together into a visible structure.")]
    public List<ViconStick> Struts {
      // A copy is returned, so callers cannot add or remove sticks from the subject.
      get { return new List<ViconStick>(this.sticks); }
    }

    /// <summary>Returns the location of the root segment.</summary>
    [Description("The location of the subject, based on the root segment.")]
    public Vector3 Location {
      // The root segment is null when no segment has a root joint, in which case these properties
      // throw.
      get { return this.rootseg.Location; }
    }

    /// <summary>Returns the velocity of the root segment.</summary>
    [Description("The velocity of the subject, based on the root segment.")]
    public Vector3 Velocity {
      get { return this.rootseg.Velocity; }
    }

    /// <summary>Returns the acceleration of the root segment.</summary>
    [Description("The acceleration of the subject, based on the root segment.")]
    public Vector3 Acceleration {
      get { return this.rootseg.Acceleration; }
    }

    /// <summary>Returns the skeleton's world segment.</summary>
    [Description("The root segment whose position and orientation is relative to the world.")]
    public ViconSegment RootSegment {
      get { return this.rootseg; }
    }

    //*****************************
    // Skeleton instantiation
    //*****************************

    /// <summary>Creates all defined objects from the skeleton definition.</summary>
    [Description("Instantiates definitions from the skeleton.")]
    internal void LoadSkeleton() {
      // A reload starts from an empty skeleton.
      this.markers.Clear(); this.segments.Clear(); this.joints.Clear(); this.sticks.Clear(); this.rootseg = null;
      //Retrieve clean name
      string name = this.Name;
      // These characters are stripped from the subject name to form the skeleton file name, e.g.
      // "My Subject.1" becomes "MySubject1.vsk".
      string illegalchars = " ~`!@#$%^&*()+=\\|{}[]<>,.:;\"'";
      foreach (char c in illegalchars.ToCharArray()) name = name.Replace(c.ToString(), "");

      //Load skeleton name from file system
      string path = processor.Module.Settings["vskpath"];
      System.IO.FileInfo fso = new System.IO.FileInfo(System.IO.Path.Combine(path, name + ".vsk"));
      this.skeleton = new ViconSkeleton(fso);

      //Instantiate segments
      foreach (VskSegmentDefinition vsd in this.skeleton.Segments) this.GetSegment(vsd);

      //Instantiate markers
      foreach (VskMarkerDefinition vmd in this.skeleton.Markers) {
        // Segments must already exist here, since a marker on an unknown segment makes GetSegment
        // return null.
        ViconMarker vm = this.GetSegment(vmd.Segment).GetMarker(vmd);
        this.markers.AddItem(vm.Name.ToLower(), vm);
      }

      //Instantiate joints
      foreach (VskJointDefinition vjd in this.skeleton.Joints) this.GetJoint(vjd);
      // Segments are bound only after every joint exists; the first segment, in load order, that
      // has a root joint becomes the root segment.
      foreach (ViconSegment seg in this.segments) { 
        seg.BindToRootJoint();
        if (this.rootseg == null && seg.rootjoint != null) this.rootseg = seg;
      }

      //Instantiate sticks
      foreach (VskBoneDefinition binfo in this.skeleton.Sticks) sticks.Add(new ViconStick(this,
        this.Markers[binfo.Marker1.ToLower()],
        this.Markers[binfo.Marker2.ToLower()],
        binfo.Color
      ));

      //Instantiate pointers
      foreach (VskPointerDefinition vpd in this.skeleton.Pointers) {
        ViconSegment seg = this.GetSegment(vpd.Segment);
        // Pointer keys are not lowercased, unlike markers, segments and joints.
        seg.Pointers.AddItem(vpd.Name, new ViconPointer(seg, vpd));
      }
    }

    /// <summary>Gets a segment with the given definition, or null.</summary>
    [Description("Creates or returns an existing segment from the definition.")]
    internal ViconSegment GetSegment(VskSegmentDefinition vsd) {
      if (this.segments.ContainsKey(vsd.Name.ToLower())) return this.segments[vsd.Name.ToLower()];
      ViconSegment vs = new ViconSegment(this, vsd);
      this.segments.AddItem(vsd.Name.ToLower(), vs);
      return vs;
    }

    /// <summary>Gets a segment by the given name, or null if none exists.</summary>
    [Description("Creates or returns an existing segment from the name.")]
    internal ViconSegment GetSegment(string name) {
      return (this.segments.ContainsKey(name.ToLower()))? this.segments[name.ToLower()]: null;
    }

    /// <summary>Gets or creates a new joint with the given definition.</summary>
    [Description("Creates or returns an existing joint from the segments and definition.")]
    internal ViconJoint GetJoint(VskJointDefinition vjd) {
      if (this.joints.ContainsKey(vjd.Name.ToLower())) return this.joints[vjd.Name.ToLower()];
      // A joint whose segment names are unknown receives null for that segment.
      ViconJoint vj = new ViconJoint(this.GetSegment(vjd.SegmentA), this.GetSegment(vjd.SegmentB), vjd);
      this.joints.AddItem(vjd.Name.ToLower(), vj);
      return vj;
    }

    /// <summary>Goes through each item and alerts about the beginning of an update cycle.</summary>
    protected override void OnBeginUpdate() {
      //Update contained items
      foreach (ViconSegment s in this.segments) s.BeginUpdate();
      // Segments, joints and markers each begin their own update; the order of these three loops
      // carries no dependency in this method.
      foreach (ViconJoint j in this.joints) j.BeginUpdate();
      foreach (ViconMarker m in this.markers) m.BeginUpdate();
    }

    /// <summary>Goes through each item and does calculations.</summary>
    protected override void OnEndUpdate() {
      //Update markers
      bool visible = false;

      // The subject is visible if any marker is visible, unlike a segment, which needs all of its
      // required markers.
      int markerstrength = 0;
      foreach (ViconMarker m in this.Markers) {
        // Markers end their update first because segment visibility, confidence and orientation
        // read marker state.
        m.EndUpdate();
        visible = visible || m.IsVisible;
        if (m.IsVisible) markerstrength++;
      }
      this.confidence = (this.markers.Count > 0)? (float)markerstrength / this.markers.Count: 0;
      this.SetVisible(visible);
      //Update segments
      foreach (ViconSegment s in this.Segments) { 
        s.EndUpdate();
      }
      // Sticks finish last, after markers have their final visibility for the cycle.
      foreach (ViconStick s in this.Struts) {
        s.FinishUpdate();
      }
    }

    /// <summary>Manually invokes the Updated event.</summary>
    [Description("Manually invoke an update notification.")]
    internal void NotifyUpdate() {
      if (this.Updated != null) this.Updated(this, new EventArgs());
    }

    /// <summary>Gets the list of contained markers.</summary>
    [Description("Gets the markers that form a basis for this subject.")]
    public List<ViconMarker> GetBaseMarkers() {
      List<ViconMarker> list = new List<ViconMarker>();
      foreach (ViconMarker m in this.markers) list.Add(m);
      return list;
    }


    /// <summary>Invokes an event when the IsVisible property changes.</summary>
    [Description("Occurs when the IsVisible property changes.")]
    public event EventHandler VisibleChanged;

    /// <summary>Sets the visible status.</summary>
    private void SetVisible(bool value) {
      // The event fires only on an actual change of visibility.
      if (this.isvisible == value) return;
      this.isvisible = value;
      if (this.VisibleChanged != null) this.VisibleChanged(this, new EventArgs());
    }

  }


}
