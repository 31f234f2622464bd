using System;
using System.ComponentModel;

using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;

namespace ProximityToolkit
{
  /// <summary>
  /// Event arguments passed when a motion relation event happens between two presences.
  /// </summary>
  [Description("A collection of Motion-related attributes.")]
  public class MotionRelationEventArgs
  {
    #region Constructors
    
    /// <summary>Initializes a new instance of the MotionRelationEventArgs class.</summary>
    /// <param name="p1">IMovable to use in the relation.</param>
    /// <param name="p2">IMovable to use in the relation.</param>
    public MotionRelationEventArgs(IMovable p1, IMovable p2)
    {
      // Both presences are kept by reference, so PresenceA and PresenceB return the live objects,
      // while every derived value below is fixed when the constructor runs.
      this.p1 = p1;
      this.p2 = p2;

      // Magnitude of the velocity
      double a, b;
      // Only speeds are compared here, not directions: a presence at (3,0,0) and one at (-3,0,0)
      // both have magnitude 3, so VelocityDifference is 0 even though they move apart.
      a = p1.Velocity.Magnitude;
      b = p2.Velocity.Magnitude;

      // Calculate, if either entry has velocity higher than the MotionThreshold
      velocdiff = Math.Abs(a - b);
      // The comparison is strict and MotionThreshold is static and public, so a speed of exactly
      // 1.0 counts as not moving, and changing the threshold affects every instance built
      // afterwards.
      amoving = a > MotionThreshold;
      bmoving = b > MotionThreshold;

      // Magnitude of the acceleration
      a = p1.Acceleration.Magnitude;
      // a and b are reused for acceleration, so the velocity magnitudes must already be used up
      // before this line overwrites them.
      b = p2.Acceleration.Magnitude;

      // Difference of acceleration
      acceldiff = Math.Abs(a - b);

      // Calculate the directional relation
      xvelocagrees = Math.Sign(p1.Velocity.X) == Math.Sign(p2.Velocity.X);
      // Math.Sign gives -1, 0 or 1, so an axis where both components are 0 counts as agreeing,
      // while 0 against any nonzero value does not.
      yvelocagrees = Math.Sign(p1.Velocity.Y) == Math.Sign(p2.Velocity.Y);
      zvelocagrees = Math.Sign(p1.Velocity.Z) == Math.Sign(p2.Velocity.Z);

      // Same sign rule as for velocity, applied to acceleration; two presences with no
      // acceleration on an axis agree on that axis.
      xaccelagrees = Math.Sign(p1.Acceleration.X) == Math.Sign(p2.Acceleration.X);
      yaccelagrees = Math.Sign(p1.Acceleration.Y) == Math.Sign(p2.Acceleration.Y);
      zaccelagrees = Math.Sign(p1.Acceleration.Z) == Math.Sign(p2.Acceleration.Z);
    }
    
    #endregion

    #region Public Properites

    /// <summary>Gets the first presence in the relation.</summary>
    [Description("The first presence in the relation.")]
    public IMovable PresenceA { get { return p1; } }

    /// <summary>Gets the second presence in the relation.</summary>
    [Description("The second presence in the relation.")]
    public IMovable PresenceB { get { return p2; } }

    /// <summary>
    /// Gets if PresenceA is moving, above the MotionThreshold.
    /// </summary>
    [Description("True if PresenceA is detected to be moving, according to the MotionThreshold.")]
    public bool IsAMoving { get { return amoving; } }

    /// <summary>
    /// Gets if PresenceB is moving, above the MotionThreshold.
    /// </summary>
    [Description("True if PresenceB is detected to be moving, according to the MotionThreshold.")]
    public bool IsBMoving { get { return bmoving; } }

    /// <summary>True if x velocities are momving in the same general direction.</summary>
    [Description("True if the X velocity is in the same relative direction.")]
    public bool XVelocityAgrees { get { return xvelocagrees; } }

    /// <summary>True if y velocities are momving in the same general direction.</summary>
    [Description("True if the Y velocity is in the same relative direction.")]
    public bool YVelocAgrees { get { return yvelocagrees; } }

    /// <summary>True if z velocities are momving in the same general direction.</summary>
    [Description("True if the Z velocity is in the same relative direction.")]
    public bool ZVelocAgrees { get { return zvelocagrees; } }

    /// <summary>
    /// Gets the absolute difference between the over all
    /// velocity of the two presences.
    /// </summary>
    [Description("Gets the absolute difference between the over all velocity of the two presences.")]
    public double VelocityDifference { get { return velocdiff; } }

    /// <summary>True if x accelerations are momving in the same general direction.</summary>
    [Description("True if the X acceleration is in the same relative direction.")]
    public bool XAccelerationAgrees { get { return xaccelagrees; } }

    /// <summary>True if y accelerations are momving in the same general direction.</summary>
    [Description("True if the Y acceleration is in the same relative direction.")]
    public bool YAccelerationAgrees { get { return yaccelagrees; } }

    /// <summary>True if z accelerations are momving in the same general direction.</summary>
    [Description("True if the Z acceleration is in the same relative direction.")]
    public bool ZAccelerationAgrees { get { return zaccelagrees; } }

    /// <summary>
    /// Gets the absolute difference between the over all
    /// acceleration of the two presences.
    /// </summary>
    [Description("Gets the absolute difference between the over all acceleration of the two presences.")]
    public double AccelerationDifference { get { return acceldiff; } }

    #endregion

    #region Render
    
    /// <summary>
    /// Renders a visualization of the motion attributes.
    /// </summary>
    /// <param name="r">RenderMediator to use to render the visualization.</param>
    [Description("Renders a visualization of the motion attributes.")]
    public void Render(IRenderMediator r)
    {
    }
    
    #endregion
    
    #region Private Variables
    
    /// <summary>The first presence.</summary>
    private IMovable p1;
    
    /// <summary>The second presence.</summary>
    private IMovable p2;
    
    /// <summary>If moving is above the threshold.</summary>
    private bool amoving;
    
    /// <summary>If moving is above the threahold.</summary>
    private bool bmoving;
    
    /// <summary>If the directional relation is the same.</summary>
    private bool xvelocagrees;
    
    /// <summary>If the directional relation is the same.</summary>
    private bool yvelocagrees;
    
    /// <summary>If the directional relation is the same.</summary>
    private bool zvelocagrees;

    /// <summary>If the directional relation is the same.</summary>
    private bool xaccelagrees;

    /// <summary>If the directional relation is the same.</summary>
    private bool yaccelagrees;

    /// <summary>If the directional relation is the same.</summary>
    private bool zaccelagrees;

    /// <summary>The velocity difference.</summary>
    private double velocdiff;

    /// <summary>The acceleration difference.</summary>
    private double acceldiff;

    /// <summary>Minimum motion threshold.</summary>
    public static double MotionThreshold = 1.0;
    
    #endregion
  }
}
