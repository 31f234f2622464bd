using System;
using System.Drawing;
using System.ComponentModel;

using ProximityToolkit.Collision;
using ProximityToolkit.Visualization;
using ProximityToolkit.Presence;
using Point = System.Drawing.Point;

namespace ProximityToolkit
{
  /// <summary>
  /// Argument information about a single item in the pointer collection.
  /// </summary>
  [Description("Pointing attributes for a particular pointer.")]
  public class PointerArgs
  {
    #region Constructors
    
    /// <summary>
    /// Initializes a new instance of the PointerArgs class.
    /// </summary>
    /// <param name="di">IDirectable entity to use for the pointer.</param>
    /// <param name="co">ICollidible entity to use for the pointer.</param>
    public PointerArgs(IDirectable di, ICollidible co)
    {
      // p2 is always the collidible target and p1 always the pointer, whatever order the
      // relation's presences came in.
      p1 = di;
      p2 = co;

      // Setup a semi-ray to compare agains the collidible
      Ray ray = new Ray(null, di.Location, di.Direction);
      // The ray starts at the pointer's location and runs along its direction, so for a plane the
      // collision's Distance is measured along the pointing direction and can be negative when
      // the target lies behind.
      coldet = new CollisionDetails(ray, co);
      // On a NaN distance every other field keeps its default: PointsAt, IsTouching,
      // DisplayCoordinates and LocalCoordinates stay false or null, and Distance itself stays NaN.
      if (double.IsNaN(coldet.Distance))
      {
        //Assume uninitialized and return
        return;
      }
      
      // For a sphere the collision gives the gap to its surface (0 on a hit), so the distance is
      // measured along the pointer to the surface point nearest it, negative behind.
      distance = co.CollisionObject is Sphere ? (coldet.NearestPoint - ray.Location).DotProduct(ray.Direction.Normalized) : coldet.Distance;

      // Touching if it points at the presence and is within the touch distance
      collides = coldet.Collides;
      istouching = PointsAt && distance <= di.TouchDistance;

      // If we're dealing with a display plane that collides
      if (co is DisplayPlane && coldet.Collides)
      {
        // Calculate the intersection angle
        DisplayPlane plane = (DisplayPlane)co;
        // dir runs from the ray origin to the hit point on the plane.
        Vector3 dir = coldet.IntersectPoint - ray.Location;
        
        // Normalize the intersection end and the position it intersects
        Vector3 diri, diris;
        diri = dir.Normalized;
        // Removing the normal component projects the unit direction onto the plane; the angle
        // between the direction and that projection is the tilt away from the surface, 0 when
        // grazing and pi/2 when hitting head on.
        diris = diri - diri.DotProduct(plane.Normal) * plane.Normal;
        
        // The dot product is not clamped before Acos, so rounding that pushes it slightly above 1
        // gives NaN.
        angle = new Angle(Math.Acos(diris.Normalized.DotProduct(diri)), AngleUnit.Radians);

        // Calculate the screen-relative coordinates
        this.localcoords = plane.Plane.ToPlane(coldet.NearestPoint);

        // Determines if the coordinates actually collided within the canvas
        this.collides = ((localcoords.Value.X >= 0 && localcoords.Value.X <= 1) &&
          (localcoords.Value.Y >= 0 && localcoords.Value.Y <= 1));

        // If it points toward the plane, calculate the screen coordinates
        if (coldet.Distance < 0)
        {
          // When the plane lies behind the pointer there are no screen coordinates, though
          // LocalCoordinates and PointsAt keep the values just computed.
          this.screencoords = null;
        }
        else
        {
          // Local coordinates run from 0 to 1 across the plane and are scaled to the display's
          // pixels, truncating toward zero; for example 0.5 on a 1920 px wide display at x = 0
          // gives x = 960.
          this.screencoords = new Point(
            plane.DisplayBounds.X + (int)(this.localcoords.Value.X * plane.DisplayBounds.Width),
            plane.DisplayBounds.Y + (int)(this.localcoords.Value.Y * plane.DisplayBounds.Height));
        }
      }
    }
    
    #endregion

    #region Public Properties

    /// <summary>Gets the directable presence.</summary>
    [Description("The directable presence.")]
    public IDirectable PresenceA { get { return p1; } }

    /// <summary>Gets the collidible presence.</summary>
    [Description("The collidible presence.")]
    public ICollidible PresenceB { get { return p2; } }

    /// <summary>
    /// Gets whether presence A points at presence B.
    /// </summary>
    [Description("Gets whether Presence A points at Presence B.")]
    public bool PointsAt { get { return collides; } }

    /// <summary>
    /// Gets whether presence A is pointing in the general direction of
    /// presence B.
    /// </summary>
    [Description("Gets whether Presence A is pointing in the general direction of Presence B.")]
    public bool PointsToward { get { return distance >= 0; } }

    /// <summary>
    /// Gets the pointing distance, if applicable,
    /// between PresenceA and PresenceB.
    /// </summary>
    [Description("Gets the pointing distance, if applicable, between PresenceA and PresenceB.")]
    public double Distance { get { return distance; } }
    
    /// <summary>
    /// Gets if that distance is close enough to be considered a touch.
    /// </summary>
    [Description("Gets whether the distance is close enough to be considered a touch.")]
    public bool IsTouching { get { return istouching; } }

    /// <summary>Gets the coordinates on PresenceB where PresenceA is pointing.</summary>
    [Description("Gets the coordinates on PresenceB where PresenceA is pointing.")]
    public Vector3 Intersection { get { return coldet.IntersectPoint; } }

    /// <summary>
    /// Assuming Presence B is a DisplayPlane, gets the angle of intersection
    /// of PresenceA pointing at Presence B.
    /// </summary>
    [Description("Assuming Presence B is a DisplayPlane, gets the angle of intersection of PresenceA pointing at Presence B.")]
    public Angle IntersectAngle { get { return angle; } }

    /// <summary>        
    /// Assuming Presence B is a DisplayPlane, gets the screen
    /// coordinate that PresenceA is pointing at on
    /// Presence B.
    /// </summary>
    [Description("Assuming Presence B is a DisplayPlane, gets the screen coordinate that PresenceA is pointing at on Presence B.")]
    public Point? DisplayCoordinates { get { return screencoords; } }

    /// <summary>        
    /// Assuming Presence B is a DisplayPlane, gets the plane
    /// coordinate that PresenceA is pointing at on
    /// Presence B.
    /// </summary>
    [Description("Assuming Presence B is a DisplayPlane, gets the plane coordinate that PresenceA is pointing at on Presence B.")]
    public Vector3? LocalCoordinates { get { return localcoords; } }
    
    #endregion
    
    #region Private Variables
    
    /// <summary>The first presence.</summary>
    private IDirectable p1;
    
    /// <summary>The second presence.</summary>
    private ICollidible p2;

    /// <summary>The collision details.</summary>
    internal CollisionDetails coldet;

    /// <summary>The local coordinates.</summary>
    private Vector3? localcoords = null;

    /// <summary>The screen coordinates.</summary>
    private Point? screencoords = null;
    
    /// <summary>The pointing distance.</summary>
    private double distance = double.NaN;

    /// <summary>Whether the presence is touching.</summary>
    private bool istouching;
    
    /// <summary>The intersection angle.</summary>
    private Angle angle;
    
    /// <summary>The collision value.</summary>
    private bool collides;
    
    #endregion
  }
}
