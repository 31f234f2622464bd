/*
 * Computes the relations requested for one pair of presences and bundles the results together with
 * drawing code. ProximityEventArgs tests each RelationType flag in turn and asks both sides of the
 * pair for the matching interface by name through GetRelationInterface. It builds the matching
 * sub-result only when both sides return one, and records each built flag in Relation. Each
 * sub-result does its arithmetic in its own constructor, so its angles, flags and speeds are fixed
 * at construction, while its Render reads the presences' current locations and vectors at draw
 * time. Render on the bundle forwards the IRenderMediator to every sub-result that was built.
 */
using System;
using System.Linq;
using ProximityToolkit.Visualization;
using System.ComponentModel;
using ProximityToolkit.Collision;
using System.Drawing;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Bundles the relations computed for one pair; each sub-result stays null unless it was
    /// requested and both sides expose the needed interface.
    /// </summary>
    public class ProximityEventArgs
    {
        /// <summary>
        /// The flags passed to the constructor, unchanged; they are returned by RequestedRelation.
        /// </summary>
        private RelationType reqrel;
        /// <summary>
        /// Starts at the enum's zero value and gains one flag for each sub-result actually built.
        /// Every flag is set inside a check that first tests rel, so this is always a subset of
        /// reqrel.
        /// </summary>
        private RelationType delrel;
        /// <summary>
        /// Must not be null whenever any flag is requested, because each check reads pair.A and
        /// pair.B, and the A and B properties read through it as well.
        /// </summary>
        private RelationPair pair = null;

        private DirectionEventArgs direction = null;
        private LocationEventArgs location = null;
        private OrientationEventArgs orientation = null;
        private RotationEventArgs rotation = null;
        private MotionEventArgs motion = null;
        private PointingEventArgs pointing = null;
        private CollisionEventArgs collision = null;

        /// <summary>
        /// The seven checks are independent, and none reads another's result, so their order does
        /// not change the outcome. Example: rel is Location and Pointing, A exposes ILocatable and
        /// IDirectable, and B exposes only ILocatable. Location is built. Pointing fails both
        /// branches because B is not collidible and A is not collidible, so Relation holds Location
        /// alone.
        /// </summary>
        public ProximityEventArgs(RelationPair pair, RelationType rel)
        {
            this.pair = pair;
            // Relation records what was actually computed and may hold fewer flags than
            // RequestedRelation when a side lacks an interface.
            this.reqrel = rel;

            // Both locals are reused by every check. Because && short-circuits, ob is assigned
            // only once oa is non-null, and each check reassigns both before casting, so no value
            // carries over from an earlier check.
            Object oa, ob;

            // The object returned for the name is cast straight to the interface, so a side that
            // returns a non-null object not implementing it raises InvalidCastException here
            // rather than being skipped.
            if ((rel & RelationType.Location) == RelationType.Location &&
                (oa = pair.A.GetRelationInterface("ILocatable")) != null &&
                (ob = pair.B.GetRelationInterface("ILocatable")) != null)
            {
                location = new LocationEventArgs((ILocatable)oa, (ILocatable)ob);
                delrel |= RelationType.Location;
            }

            if ((rel & RelationType.Direction) == RelationType.Direction &&
                (oa = pair.A.GetRelationInterface("IDirectable")) != null &&
                (ob = pair.B.GetRelationInterface("IDirectable")) != null)
            {
                direction = new DirectionEventArgs((IDirectable)oa, (IDirectable)ob);
                delrel |= RelationType.Direction;
            }

            if ((rel & RelationType.Orientation) == RelationType.Orientation &&
                (oa = pair.A.GetRelationInterface("IOrientable")) != null &&
                (ob = pair.B.GetRelationInterface("IOrientable")) != null)
            {
                orientation = new OrientationEventArgs((IOrientable)oa, (IOrientable)ob);
                delrel |= RelationType.Orientation;
            }

            if ((rel & RelationType.Rotation) == RelationType.Rotation &&
                (oa = pair.A.GetRelationInterface("IRotatable")) != null &&
                (ob = pair.B.GetRelationInterface("IRotatable")) != null)
            {
                rotation = new RotationEventArgs((IRotatable)oa, (IRotatable)ob);
                delrel |= RelationType.Rotation;
            }

            if ((rel & RelationType.Motion) == RelationType.Motion &&
                (oa = pair.A.GetRelationInterface("IMovable")) != null &&
                (ob = pair.B.GetRelationInterface("IMovable")) != null)
            {
                motion = new MotionEventArgs((IMovable)oa, (IMovable)ob);
                delrel |= RelationType.Motion;
            }

            // Pointing needs a directable, non-fixed pointer on one side and a collidible target
            // on the other; A is tried as pointer first, so when both orders qualify, B is never
            // the pointer.
            if ((rel & RelationType.Pointing) == RelationType.Pointing)
            {
                // First branch: A is the pointer. IFixed is tested on the presence itself, not on
                // the object returned by GetRelationInterface.
                if ((oa = pair.A.GetRelationInterface("IDirectable")) != null &&
                    !(pair.A is IFixed) &&
                    (ob = pair.B.GetRelationInterface("ICollidible")) != null)
                {
                    pointing = new PointingEventArgs((IDirectable)oa, (ICollidible)ob);
                    delrel |= RelationType.Pointing;
                }
                else if ((oa = pair.A.GetRelationInterface("ICollidible")) != null &&
                    (ob = pair.B.GetRelationInterface("IDirectable")) != null &&
                    !(pair.B is IFixed))
                {
                    pointing = new PointingEventArgs((IDirectable)ob, (ICollidible)oa);
                    delrel |= RelationType.Pointing;
                }
            }

            // Unlike pointing, collision has no IFixed check, so two fixed collidible presences
            // still get a CollisionEventArgs.
            if ((rel & RelationType.Collision) == RelationType.Collision &&
                (oa = pair.A.GetRelationInterface("ICollidible")) != null &&
                (ob = pair.B.GetRelationInterface("ICollidible")) != null)
            {
                collision = new CollisionEventArgs((ICollidible)oa, (ICollidible)ob);
                delrel |= RelationType.Collision;
            }
        }

        /// <summary>
        /// A and B return the live presences from the pair, not copies of their state at
        /// construction.
        /// </summary>
        public IRelatable A
        {
            get { return pair.A; }
        }

        public IRelatable B
        {
            get { return pair.B; }
        }

        /// <summary>
        /// Masking this value with the complement of Relation yields the flags that were asked for
        /// but dropped because a side lacked the interface.
        /// </summary>
        public RelationType RequestedRelation
        {
            get { return reqrel; }
        }

        public RelationType Relation
        {
            get { return delrel; }
        }

        public DirectionEventArgs Direction
        {
            get { return direction; }
        }

        public LocationEventArgs Location
        {
            get { return location; }
        }
        
        public OrientationEventArgs Orientation
        {
            get { return orientation; }
        }

        public RotationEventArgs Rotation
        {
            get { return rotation; }
        }

        public MotionEventArgs Motion
        {
            get { return motion; }
        }

        public PointingEventArgs Pointing
        {
            get { return pointing; }
        }

        public CollisionEventArgs Collision
        {
            get { return collision; }
        }

        /// <summary>
        /// The result is typed as object, so the caller casts it to the sub-result class that
        /// matches the flag. An unbuilt relation also returns null.
        /// </summary>
        public object GetRelationArgs(RelationType type)
        {
            // Only a single flag matches a case; combined flags or unknown values return null.
            switch (type)
            {
                case RelationType.Collision: return collision;
                case RelationType.Direction: return direction;
                case RelationType.Location: return location;
                case RelationType.Motion: return motion;
                case RelationType.Orientation: return orientation;
                case RelationType.Pointing: return pointing;
                case RelationType.Rotation: return rotation;
            }

            return null;
        }

        /// <summary>
        /// Draws only the relations that were computed, in a fixed order, so later ones are drawn
        /// over earlier ones.
        /// </summary>
        public void Render(IRenderMediator r)
        {
            if (location != null)
                location.Render(r);

            if (direction != null)
                direction.Render(r);

            if (motion != null)
                motion.Render(r);

            if (orientation != null)
                orientation.Render(r);

            if (rotation != null)
                rotation.Render(r);

            if (collision != null)
                collision.Render(r);

            if (pointing != null)
                pointing.Render(r);
        }
    }

    /// <summary>
    /// Facing relations between two directable presences, each true within ParallelThreshold of 0,
    /// 90 or 180 degrees.
    /// </summary>
    public class DirectionEventArgs
    {
        /// <summary>
        /// Static and shared by every instance; changing it affects only objects constructed
        /// afterwards, since all flags are set in the constructor.
        /// </summary>
        public static Angle ParallelThreshold = new Angle(30, AngleUnit.Degrees);

        /// <summary>
        /// The presences are kept so that Render can read their current Location and Direction at
        /// draw time, while the angles and flags below keep the values computed in the constructor.
        /// </summary>
        private IDirectable p1 = null;
        private IDirectable p2 = null;
        private Angle angleab = new Angle();
        private Angle angleba = new Angle();
        private Angle angle = new Angle();
        private Angle angleXZ = new Angle();
        /// <summary>
        /// With the default threshold of 30 degrees, the towards, tangent and away ranges do not
        /// overlap. An angle of 45 degrees therefore sets none of the three flags for that side.
        /// </summary>
        private bool atowardsb = false;
        private bool btowardsa = false;
        private bool afromb = false;
        private bool bfroma = false;
        private bool atanb = false;
        private bool btana = false;
        /// <summary>
        /// parallel and purpen test the full 3D angle between the two facings, while paraXZ and
        /// purpXZ apply the same test to the heading angle alone.
        /// </summary>
        private bool parallel = false;
        private bool purpen = false;
        private bool paraXZ = false;
        private bool purpXZ = false;

        public DirectionEventArgs(IDirectable p1, IDirectable p2)
        {
            this.p1 = p1;
            this.p2 = p2;

            // Unit vectors along the line between the two presences, one from A to B and one from
            // B to A. They are the reference each facing is measured against.
            Vector3 normalizedlocationdifferenceab = (p2.Location - p1.Location).Normalized;
            Vector3 normalizedlocationdifferenceba = (p1.Location - p2.Location).Normalized;

            // Angle between A's facing and the line from A to B: 0 means A faces B directly, 180
            // means A faces away.
            angleab = normalizedlocationdifferenceab.AnglePS(p1.Direction);
            // Mirror of angleab: B's facing measured against the line from B to A.
            angleba = normalizedlocationdifferenceba.AnglePS(p2.Direction);
            // Angle between the two facing vectors themselves. It is independent of where the
            // presences stand.
            angle = p1.Direction.AnglePS(p2.Direction);

            // Projects both directions onto the XZ plane, so pitch is ignored and only heading
            // counts.
            angleXZ = p1.Direction.FlattenedXZ.AnglePS(p2.Direction.FlattenedXZ);

            // With the 30 degree default, towards covers 0 to 30, tangent 60 to 120, and away 150
            // to 180 degrees.
            atowardsb = angleab <= ParallelThreshold;
            btowardsa = angleba <= ParallelThreshold;
            afromb = angleab >= Angle.Angle180Degrees - ParallelThreshold;
            bfroma = angleba >= Angle.Angle180Degrees - ParallelThreshold;
            atanb = angleab >= Angle.Angle90Degrees - ParallelThreshold && angleab <= Angle.Angle90Degrees + ParallelThreshold;
            btana = angleba >= Angle.Angle90Degrees - ParallelThreshold && angleba <= Angle.Angle90Degrees + ParallelThreshold;

            // Facing the same way or opposite ways both count as parallel.
            parallel = angle <= ParallelThreshold || angle >= Angle.Angle180Degrees - ParallelThreshold;
            // With the default 30 degrees, perpendicular covers 60 to 120 degrees, and parallel
            // covers 0 to 30 and 150 to 180.
            purpen = angle >= Angle.Angle90Degrees - ParallelThreshold && angle <= Angle.Angle90Degrees + ParallelThreshold;

            // Example: A faces level, and B faces the same heading but pitched up 50 degrees.
            // Angle is then 50, so Parallel is false, while the flattened directions match, so
            // HorizontalAngle is 0 and HorizontallyParallel is true.
            paraXZ = angleXZ <= ParallelThreshold || angleXZ >= Angle.Angle180Degrees - ParallelThreshold;
            purpXZ = angleXZ >= Angle.Angle90Degrees - ParallelThreshold && angleXZ <= Angle.Angle90Degrees + ParallelThreshold;
        }

        public IDirectable PresenceA
        {
            get { return p1; }
        }

        public IDirectable PresenceB
        {
            get { return p2; }
        }

        [Description("True if Presence A is facing toward Presence B.")]
        public bool ATowardsB
        {
            get { return atowardsb; }
        }

        [Description("True if Presence B is facing toward Presence A.")]
        public bool BTowardsA
        {
            get { return btowardsa; }
        }

        /// <summary>
        /// Set when A's facing is within ParallelThreshold of pointing straight away from B, that
        /// is, angleab is at least 180 degrees minus the threshold.
        /// </summary>
        [Description("True if Presence A is facing toward Presence B.")]
        public bool AFromB
        {
            get { return afromb; }
        }

        /// <summary>
        /// Same test as AFromB, applied to B's facing measured against the line from B to A.
        /// </summary>
        [Description("True if Presence B is facing toward Presence A.")]
        public bool BFromA
        {
            get { return bfroma; }
        }

        [Description("True if Presence A is facing tangental to Presence B.")]
        public bool ATangentalToB
        {
            get { return atanb; }
        }

        [Description("True if Presence B is facing tangental to Presence A.")]
        public bool BTangentalToA
        {
            get { return btana; }
        }

        [Description("Returns the angle from Presence A to Presence B.")]
        public Angle AngleAtoB
        {
            get { return angleab; }
        }

        [Description("Returns the angle from Presence B to Presence A.")]
        public Angle AngleBtoA
        {
            get { return angleba; }
        }

        [Description("Return the absolute angle between Presence A and B.")]
        public Angle Angle
        {
            get { return angle; }
        }

        [Description("Return the absolute horizontal angle between Presence A and B.")]
        public Angle HorizontalAngle
        {
            get { return angleXZ; }
        }

        [Description("True if Presence A and B are facing parallel to one another.")]
        public bool Parallel
        {
            get { return parallel; }
        }

        [Description("True if Presence A and B are facing horizontally parallel to one another.")]
        public bool HorizontallyParallel
        {
            get { return paraXZ; }
        }

        [Description("True if Presence A and B are facing purpendicular to one another.")]
        public bool Purpendicular
        {
            get { return purpen; }
        }

        [Description("True if Presence A and B are facing horizontally purpendicular to one another.")]
        public bool HorizontallyPurpendicular
        {
            get { return purpXZ; }
        }

        public void Render(IRenderMediator r)
        {
            r.DrawPoints(new Vector3[] { p1.Location, p2.Location }, 10.0f, Color.Cyan);
            // Dashes the connecting line only. SetSolidLine below restores solid lines before the
            // direction ticks and before any later sub-result draws.
            r.SetDashedLine(2);
            r.DrawLine(new Vector3[] { p1.Location, p2.Location }, 1.0f, Color.Cyan);
            r.SetSolidLine();

            // Computed from the current locations at draw time, not from the values at
            // construction.
            double distance = p1.Location.Distance(p2.Location);
            // Direction ticks scale with separation (one eighth of it) so they stay in proportion
            // at any zoom.
            r.DrawLine(new Vector3[] { p1.Location, p1.Location + p1.Direction*distance/8}, 3.0f, Color.Cyan);
            r.DrawLine(new Vector3[] { p2.Location, p2.Location + p2.Direction * distance / 8 }, 3.0f, Color.Cyan);
        }
    }

    /// <summary>
    /// Separation and incline between two locatable presences.
    /// </summary>
    public class LocationEventArgs
    {
        /// <summary>
        /// Kept so that Render can draw from the presences' current locations.
        /// </summary>
        private ILocatable p1 = null;
        private ILocatable p2 = null;
        /// <summary>
        /// Despite the name, this holds the offset vector from B to A rather than a length.
        /// Distance takes its magnitude, and the axis properties read its signed components.
        /// </summary>
        private Vector3 distance = new Vector3();
        /// <summary>
        /// The opposite side used for inclineab is B.Y minus A.Y, which is the reverse of
        /// DistanceY's sign (A minus B). A positive DistanceY therefore pairs with a negative
        /// opposite side.
        /// </summary>
        private Angle inclineab = new Angle();
        private Angle inclineba = new Angle();

        public LocationEventArgs(ILocatable p1, ILocatable p2)
        {
            this.p1 = p1;
            this.p2 = p2;

            // Offset is A minus B, so the per-axis distances are signed and positive when A has
            // the larger coordinate.
            distance = (p1.Location - p2.Location);
            // HorizontalDistance is read here, so distance must be assigned on the line above
            // first. Example: B 3 higher and 4 away horizontally gives an incline whose tangent is
            // 3/4, about 36.9 degrees.
            inclineab.SetOppAdj(p2.Location.Y - p1.Location.Y, HorizontalDistance);
            // The incline seen from B is the same angle with its sign reversed.
            inclineba.Radians = -1*inclineab.Radians;
        }

        [Description("The first presence in the relation.")]
        public ILocatable PresenceA
        {
            get { return p1; }
        }

        [Description("The second presence in the relation.")]
        public ILocatable PresenceB
        {
            get { return p2; }
        }

        [Description("The absolute distance between PresencA's and PresenceB's locations.")]
        public double Distance
        {
            // Full 3D length of the offset. Example: an offset of (3, 0, 4) gives 5.
            get { return distance.Magnitude; }
        }

        [Description("The distance in the X-direction between PresencA's and PresenceB's locations.")]
        public double DistanceX
        {
            get { return distance.X; }
        }

        [Description("The distance in the Y-direction between PresencA's and PresenceB's locations.")]
        public double DistanceY
        {
            get { return distance.Y; }
        }

        [Description("The distance in the Z-direction between PresencA's and PresenceB's locations.")]
        public double DistanceZ
        {
            get { return distance.Z; }
        }

        /// <summary>
        /// Drops the sign, so it cannot tell which presence is higher; DistanceY keeps that sign.
        /// </summary>
        [Description("The vertical distance between PresencA's and PresenceB's locations.")]
        public double VerticalDistance
        {
            get { return Math.Abs(distance.Y); }
        }

        [Description("The horizontal distance between PresencA's and PresenceB's locations.")]
        public double HorizontalDistance
        {
            // Recomputed on every read from the X and Z components only. Example: an offset of (3,
            // 7, 4) gives 5, since the 7 on Y is ignored.
            get { return Math.Sqrt(Math.Pow(distance.X, 2) + Math.Pow(distance.Z, 2)); }
        }

        [Description("The angle of incline between PresencA's and PresenceB's locations.")]
        public Angle InclineAtoB
        {
            get { return inclineab; }
        }

        [Description("The angle of incline between PresencB's and PresenceA's locations.")]
        public Angle InclineBtoA
        {
            get { return inclineba; }
        }

        public void Render(IRenderMediator r)
        {
            Vector3[] points = new Vector3[] { p1.Location, p2.Location };
            // The points and the direct line are drawn solid, before the dashed axis path.
            r.DrawPoints(points, 10.0f, Color.Cyan);
            r.DrawLine(points, 1.0f, Color.Cyan);

            // Dashed path walks from A to B one axis at a time, Z first, then Y, then X.
            points = new Vector3[] {p1.Location, 
                new Vector3(p1.Location.X, p1.Location.Y, p2.Location.Z),
                new Vector3(p1.Location.X, p2.Location.Y, p2.Location.Z),
                p2.Location};
            // Only the axis path is dashed. Solid lines are restored afterwards so that later
            // sub-results are not affected.
            r.SetDashedLine(2);
            r.DrawLine(points, 1.0f, Color.Cyan);
            r.SetSolidLine();
        }
    }

    /// <summary>
    /// Holds the two orientable presences and computes no values. Its Render draws nothing, so a
    /// built instance contributes only its flag in Relation.
    /// </summary>
    public class OrientationEventArgs
    {
        private IOrientable p1 = null;
        private IOrientable p2 = null;

        public OrientationEventArgs(IOrientable p1, IOrientable p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public void Render(IRenderMediator r)
        {

        }
    }

    /// <summary>
    /// Same shape as OrientationEventArgs, for rotatable presences: it stores the pair, computes
    /// nothing and draws nothing.
    /// </summary>
    public class RotationEventArgs
    {
        private IRotatable p1 = null;
        private IRotatable p2 = null;

        public RotationEventArgs(IRotatable p1, IRotatable p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public void Render(IRenderMediator r)
        {

        }
    }

    /// <summary>
    /// Motion relations between two movable presences; a presence counts only if it is not fixed
    /// and its speed exceeds MotionThreshold.
    /// </summary>
    public class MotionEventArgs
    {
        /// <summary>
        /// The threshold is compared with speed using a strict greater-than, so a speed of exactly
        /// 1.0 is not moving. Like ParallelThreshold, it is static and is read only during
        /// construction.
        /// </summary>
        public static double MotionThreshold = 1.0d;
        /// <summary>
        /// Wider than the 30 degrees used for facing, so towards covers 0 to 60 and away 120 to 180
        /// degrees.
        /// </summary>
        public static Angle ParallelThreshold = new Angle(60, AngleUnit.Degrees);

        private IMovable p1 = null;
        private IMovable p2 = null;
        /// <summary>
        /// These two flags gate every public result except the presences themselves. The raw
        /// angles, flags and projections are still computed and stored in the fields below.
        /// </summary>
        private bool amoving = false;
        private bool bmoving = false;
        private Angle angleab = new Angle();
        private Angle angleba = new Angle();
        private Angle angle = new Angle();
        /// <summary>
        /// With the default of 60 degrees, the ranges overlap. Example: a velocity 45 degrees off
        /// the line to B sets both atowardsb (0 to 60) and atanb (30 to 150).
        /// </summary>
        private bool atowardsb = false;
        private bool btowardsa = false;
        private bool afromb = false;
        private bool bfroma = false;
        private bool atanb = false;
        private bool btana = false;
        private bool parallel = false;
        private bool purpen = false;
        /// <summary>
        /// Signed projections of each velocity and acceleration onto the line towards the other
        /// presence. Negative values mean moving or accelerating apart.
        /// </summary>
        private double velocab = 0.0d;
        private double velocba = 0.0d;
        private double accelab = 0.0d;
        private double accelba = 0.0d;

        public MotionEventArgs(IMovable p1, IMovable p2)
        {
            this.p1 = p1;
            this.p2 = p2;

            // Fixed presences never count as moving, whatever their reported velocity.
            amoving = !(PresenceA is IFixed) && p1.Velocity.Magnitude > MotionThreshold;
            // Same rule for B. A fixed B stays still even when its Velocity magnitude is above the
            // threshold.
            bmoving = !(PresenceB is IFixed) && p2.Velocity.Magnitude > MotionThreshold;

            // Unit vectors from A to B and from B to A. They serve both as the reference for the
            // angles and as the axis for the velocity and acceleration projections.
            Vector3 normalizedlocationdifferenceab = (p2.Location - p1.Location).Normalized;
            Vector3 normalizedlocationdifferenceba = (p1.Location - p2.Location).Normalized;

            // Angles are always computed but only reported through the properties when the
            // presence is moving.
            angleab = normalizedlocationdifferenceab.AnglePS(p1.Velocity);
            // Mirror of angleab, using B's velocity against the line from B to A.
            angleba = normalizedlocationdifferenceba.AnglePS(p2.Velocity);
            // Angle between the two velocity vectors, independent of the presences' positions.
            angle = p1.Velocity.AnglePS(p2.Velocity);

            // With the default 60 degrees, towards covers 0 to 60 and away 120 to 180, measured on
            // the velocity rather than the facing.
            atowardsb = angleab <= ParallelThreshold;
            btowardsa = angleba <= ParallelThreshold;
            afromb = angleab >= Angle.Angle180Degrees - ParallelThreshold;
            bfroma = angleba >= Angle.Angle180Degrees - ParallelThreshold;
            atanb = angleab >= Angle.Angle90Degrees - ParallelThreshold && angleab <= Angle.Angle90Degrees + ParallelThreshold;
            btana = angleba >= Angle.Angle90Degrees - ParallelThreshold && angleba <= Angle.Angle90Degrees + ParallelThreshold;

            // Here parallel covers only same-direction motion, and Purpendicular is true within
            // ParallelThreshold of a right angle (30 to 150 degrees by default).
            parallel = angle <= ParallelThreshold;
            purpen = angle >= Angle.Angle90Degrees - ParallelThreshold && angle <= Angle.Angle90Degrees + ParallelThreshold;

            // Component of velocity along the line to the other presence: positive when closing.
            // Example: a speed of 2 at 60 degrees off that line gives 1.
            velocab = p1.Velocity.DotProduct(normalizedlocationdifferenceab);
            // Same projection for B along the line from B to A.
            velocba = p2.Velocity.DotProduct(normalizedlocationdifferenceba);

            // Positive when a presence is speeding up towards the other or slowing while moving
            // away.
            accelab = p1.Acceleration.DotProduct(normalizedlocationdifferenceab);
            accelba = p2.Acceleration.DotProduct(normalizedlocationdifferenceba);
        }

        public IMovable PresenceA
        {
            get { return p1; }
        }

        public IMovable PresenceB
        {
            get { return p2; }
        }

        [Description("True if PresenceA is detected to be moving, according to the MotionThreshold.")]
        public bool IsAMoving
        {
            get { return amoving; }
        }

        [Description("True if PresenceB is detected to be moving, according to the MotionThreshold.")]
        public bool IsBMoving
        {
            get { return bmoving; }
        }

        /// <summary>
        /// Both the moving gate and the angle flag must hold. A presence below MotionThreshold
        /// never reports towards, away or tangent.
        /// </summary>
        [Description("True if Presence A is moving toward Presence B.")]
        public bool ATowardsB
        {
            get { return amoving && atowardsb; }
        }

        [Description("True if Presence B is moving toward Presence A.")]
        public bool BTowardsA
        {
            get { return bmoving && btowardsa; }
        }

        /// <summary>
        /// Set when A is moving and its velocity is within ParallelThreshold of pointing straight
        /// away from B.
        /// </summary>
        [Description("True if Presence A is moving toward Presence B.")]
        public bool AFromB
        {
            get { return amoving && afromb; }
        }

        /// <summary>
        /// Same as AFromB, for B's velocity against the line from B to A.
        /// </summary>
        [Description("True if Presence B is moving toward Presence A.")]
        public bool BFromA
        {
            get { return bmoving && bfroma; }
        }

        [Description("True if Presence A is moving tangental to Presence B.")]
        public bool ATangentalToB
        {
            get { return amoving && atanb; }
        }

        [Description("True if Presence B is moving tangental to Presence A.")]
        public bool BTangentalToA
        {
            get { return bmoving && btana; }
        }

        [Description("Returns the angle from Presence A to Presence B.")]
        public Angle AngleAtoB
        {
            // A presence that is not moving yields Angle.Undefined rather than a stale angle.
            get { return amoving ? angleab : Angle.Undefined; }
        }

        [Description("Returns the angle from Presence B to Presence A.")]
        public Angle AngleBtoA
        {
            get { return bmoving ? angleba : Angle.Undefined; }
        }

        [Description("Return the absolute angle between Presence A and B.")]
        public Angle Angle
        {
            // As with the one-sided angles, a still presence yields Angle.Undefined.
            get { return amoving && bmoving ? angle : Angle.Undefined; }
        }

        [Description("True if Presence A and B are moving parallel to one another.")]
        public bool Parallel
        {
            get { return amoving && bmoving && parallel; }
        }

        [Description("True if Presence A and B are moving purpendicular to one another.")]
        public bool Purpendicular
        {
            get { return amoving && bmoving && purpen; }
        }

        [Description("Returns the velocity of Presence A toward Presence B.")]
        public double VelocityAtoB
        {
            // A presence drifting below MotionThreshold reads 0 here, even though velocab holds a
            // nonzero projection.
            get { return amoving ? velocab : 0.0d; }
        }

        [Description("Returns the velocity of Presence B toward Presence A.")]
        public double VelocityBtoA
        {
            get { return bmoving ? velocba : 0.0d; }
        }

        [Description("Returns the total velocity of the two presences toward each other.")]
        public double TotalTowardVelocity
        {
            // A still presence adds 0, so the total is the closing speed of the moving side alone.
            get { return (amoving ? velocab : 0.0d) + (bmoving ? velocba : 0.0d); }
        }

        [Description("Returns the acceleration of Presence A toward Presence B.")]
        public double AccelerationAtoB
        {
            get { return amoving ? accelab : 0.0d; }
        }

        [Description("Returns the acceleration of Presence B toward Presence A.")]
        public double AccelerationBtoA
        {
            get { return bmoving ? accelba : 0.0d; }
        }

        [Description("Return the total acceleration of the presences toward each other.")]
        public double TotalTowardAcceleration
        {
            // Adds only the moving sides, as TotalTowardVelocity does. Example: A accelerates at 2
            // towards B while B is still, giving 2.
            get { return (amoving ? accelab : 0.0d) + (bmoving ? accelba : 0.0d); }
        }

        public void Render(IRenderMediator r)
        {
            // Point size shows the moving state fixed at construction: 10 for moving and 5 for
            // still. The location used is the current one.
            r.DrawPoints(new Vector3[] { p1.Location }, IsAMoving ? 10.0f : 5.0f, Color.Cyan);
            r.DrawPoints(new Vector3[] { p2.Location }, IsBMoving ? 10.0f : 5.0f, Color.Cyan);

            if (IsAMoving)
            {
                // Velocity and acceleration are drawn from the location along their negated
                // vectors.
                r.DrawLine(new Vector3[] { p1.Location, p1.Location - p1.Velocity }, 3.0f, Color.Cyan);
                r.DrawLine(new Vector3[] { p1.Location, p1.Location - p1.Acceleration }, 3.0f, Color.Yellow);
            }

            if (IsBMoving)
            {
                // Same lines for B. They are drawn only when B counted as moving at construction.
                r.DrawLine(new Vector3[] { p2.Location, p2.Location - p2.Velocity }, 3.0f, Color.Cyan);
                r.DrawLine(new Vector3[] { p2.Location, p2.Location - p2.Acceleration }, 3.0f, Color.Yellow);
            }
        }
    }
}
