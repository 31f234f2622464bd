using System.ComponentModel;
using System.Drawing;

using ProximityToolkit.Collision;
using ProximityToolkit.Visualization;

namespace ProximityToolkit
{
  /// <summary>
  /// Event arguments passed when a collision relation event happens between two presences.
  /// </summary>
  [Description("A collection of Collision-related attributes.")]
  public class CollisionRelationEventArgs
  {
    #region Constructors
    
    /// <summary>Initializes a new instance of the CollisionRelationEventArgs class.</summary>
    /// <param name="p1">ICollidible presence.</param>
    /// <param name="p2">ICollidible presence.</param>
    public CollisionRelationEventArgs(ICollidible p1, ICollidible p2)
    {
      // The pair's details are computed once here; the properties return the stored results, not a
      // fresh test.
      this.p1 = p1;
      this.p2 = p2;

      // Determine the collision details
      coldet = new CollisionDetails(p1, p2);
    }
    
    #endregion

    #region Public Properties
    
    /// <summary>
    /// Gets whether the two presences collide.
    /// </summary>
    [Description("Gets whether the two presences collide.")]
    public bool Collides { get { return coldet.Collides; } }

    /// <summary>
    /// Gets whether or not one presence is completely contained by
    /// another.
    /// </summary>
    [Description("Gets whether or not one presence completely contains the other.")]
    public bool Contains { get { return coldet.Contains; } }

    /// <summary>
    /// Gets the distance between the two presences, even if
    /// not collision is detected.
    /// </summary>
    [Description("Gets the distance between the two presences, even if no collision is detected.")]
    public double Distance { get { return coldet.Distance; } }

    /// <summary>
    /// Gets the coordinate of intersection between
    /// presence A and B.
    /// </summary>
    [Description("Gets the coordinate of intersection between the two presences.")]
    public Vector3 Intersection
    {
      get { return coldet.IntersectPoint; }
    }

    /// <summary>
    /// Gets the point nearest to intersection if
    /// no collision occurred.
    /// </summary>
    [Description("Gets the point nearest to intersection if no collision occurred.")]
    public Vector3 Nearest { get { return coldet.NearestPoint; } }
    
    #endregion

    #region Render
    
    /// <summary>
    /// Renders a visualization of the Collision attribtues.
    /// </summary>
    /// <param name="r">RenderMediator to use to render the visualization.</param>
    [Description("Renders a visualization of the Collision attribtues.")]
    public void Render(IRenderMediator r)
    {
      r.SetPointSize(10f);

      // Differing points mean a nearest point apart from any contact is drawn red; only when they
      // match and the shapes collide is the contact point drawn green.
      if (coldet.NearestPoint != coldet.IntersectPoint)
      {
        r.SetColor(Color.Red);
        r.DrawPoints(coldet.NearestPoint);
      }
      else if (coldet.Collides)
      {
        r.SetColor(Color.Green);
        r.DrawPoints(coldet.IntersectPoint);
      }

      // Both outlines are drawn yellow when colliding and cyan otherwise.
      r.SetColor(coldet.Collides ? Color.Yellow : Color.Cyan);
      r.SetLineWidth(1f);
      p1.RenderCollidible(r);
      p2.RenderCollidible(r);
    }
    
    #endregion
    
    #region Private Variables
    
    /// <summary>The first presence.</summary>
    private ICollidible p1;
    
    /// <summary>The second presence.</summary>
    private ICollidible p2;
    
    /// <summary>The collision details.</summary>
    private CollisionDetails coldet;
    
    #endregion
  }
}
