using System.ComponentModel;

using ProximityToolkit;

namespace ViconInputModule.Data {
  /// <summary>
  /// Represents a marker of a segment. The tracker sends its location on the channels labelled
  /// P-X, P-Y and P-Z ("Subject:Marker &lt;P-X&gt;"), and NaN while it cannot see the marker.
  /// </summary>
  [Description("A marker in a Vicon skeleton.")]
  public class ViconMarker: ViconBase {
    internal VskMarkerDefinition vmd;

    private Vector3 location = new Vector3();

    /// <summary>Initializes a new instance of the <see cref="ViconMarker"/> class.</summary>
    internal ViconMarker(ViconSegment segment, VskMarkerDefinition vmd): base(segment) {
      this.vmd = vmd;
    }

    /// <summary>Returns the name of the marker.</summary>
    [Description("Gets the name of the marker, which uniquely identifies it within the subject.")]
    public string Name {
      get { return this.vmd.Name; }
    }

    /// <summary>Returns the location of the marker.</summary>
    [Description("Returns the last seen location of the marker, in tracker coordinates.")]
    public Vector3 Location {
      get { return this.location; }
    }

    /// <summary>Returns whether the segment is hidden while this marker is not seen.</summary>
    [Description("Gets whether the segment needs this marker to be seen.")]
    public bool IsRequired {
      get { return this.vmd.IsRequired; }
    }

    /// <summary>Takes the location from the position channels of this frame.</summary>
    protected override void OnEndUpdate() {
      this.isvisible = this.dTags.ContainsKey("P-X") && !double.IsNaN(this.dTags["P-X"].Value);
      if (this.isvisible) this.location = new Vector3(this.dTags["P-X"].Value, this.dTags["P-Y"].Value, this.dTags["P-Z"].Value);
    }
  }
}
