using System;
using System.ComponentModel;


using ProximityToolkit;
using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;

using System.Drawing;

namespace ViconInputModule.Data {
  /// <summary>Allows the additition of linear markers that aren't a part of the subject object, such as sticks.</summary>
  [Description("A bone structure bridging two markers.")]
  public class ViconStick {
    /// <summary>Occurs when the schema has changed and the current marker information is no longer valid.</summary>
    [Description("Occurs when the schema has changed and the current marker information is no longer valid.")]
    public event EventHandler Invalidated;

    /// <summary>Gets the name of the stick.</summary>
    [Description("Gets the name of the stick.")]
    public string Name {
      get { return this.name; }
    }

    protected string name = "";

    private Color color = Color.Red;

    protected bool isvisible = false;
    internal bool isvalid = true;

    /// <summary>Gets whether the stick was detected.</summary>
    [Description("Gets whether the stick was detected.")]
    public bool IsVisible {
      get { return this.isvisible; }
    }

    /// <summary>Gets the color of the stick.</summary>
    [Description("Gets the suggested color of the stick.")]
    public Color Color {
      get { return this.color; }
    }

    private ViconMarker m1, m2;


    /// <summary>Gets the first marker.</summary>
    [Description("Gets the marker on one end of the stick.")]
    public ViconMarker MarkerA {
      get { return this.m1; }
    }

    /// <summary>Gets the second marker.</summary>
    [Description("Gets the marker on the other end of the stick.")]
    public ViconMarker MarkerB {
      get { return this.m2; }
    }

    /// <summary>Initializes a new instance of the <see cref="ViconStick"/> class.</summary>
    public ViconStick(ITransformNode parent, ViconMarker m1, ViconMarker m2, Color color) {
      this.color = color;
      // The name is built from the marker names, e.g. "A to B", so two sticks between the same
      // markers share a name.
      this.name = m1.Name + " to " + m2.Name;
      this.m1 = m1;
      this.m2 = m2;
    }

    /// <summary>Complete the update cycle.</summary>
    [Description("Complete the update cycle.")]
    internal void FinishUpdate() {
      // A stick counts as visible only when both end markers are visible in the same cycle.
      this.isvisible = this.m1.IsVisible && this.m2.IsVisible;
      this.isvalid = true;
    }

    /// <summary>Invalidates the marker data.</summary>
    [Description("Flags the stick data as being no longer valid.")]
    internal void Invalidate() {
      this.isvalid = false;
      // Invalidate clears the valid flag; the next FinishUpdate sets it again.
      if (this.Invalidated != null) this.Invalidated(this, new EventArgs());
    }

  }
}
