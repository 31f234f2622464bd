using System;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// The details of a collision between two ICollidible objects.
    /// </summary>
    [System.ComponentModel.Description("The details of a collision between two ICollidible objects.")]
    public class CollisionDetails
    {
        /// <summary>
        /// Both inputs are kept even when dispatch passes them to DetectCollision in swapped order.
        /// </summary>
        internal ICollidible obj1;
        internal ICollidible obj2;
        internal bool collides;
        internal bool contains;
        /// <summary>
        /// Distance stays NaN when no overload assigns it, for example when either input is null.
        /// </summary>
        internal double distance = double.NaN;
        internal Vector3 intersectpoint = new Vector3();
        internal Vector3 nearestpoint = new Vector3();
        internal ICollidible intersectvolume;

        /// <summary>
        /// Creates a new instance of the CollisionDetails class.
        /// </summary>
        public CollisionDetails() { }
        /// <summary>
        /// Creates a new instance of the CollisionDetails class.
        /// </summary>
        /// <param name="obj1">The first of two objects to find collision details with.</param>
        /// <param name="obj2">The second of two objects to find collision details with.</param>
        public CollisionDetails(ICollidible obj1, ICollidible obj2)
        {
            Set(obj1, obj2);
        }

        /// <summary>
        /// Returns true if a collision occurs, false if not.
        /// </summary>
        [System.ComponentModel.Description("Returns true if a collision occurs, false if not.")]
        public bool Collides
        {
            get { return collides; }
        }

        /// <summary>
        /// Returns true if one volume completely contains the other.
        /// </summary>
        [System.ComponentModel.Description("Returns true if one volume completely contains the other.")]
        public bool Contains
        {
            get { return contains; }
        }

        /// <summary>
        /// The distance between two collidible objects, when applicable.
        /// </summary>
        [System.ComponentModel.Description("The distance between two collidible objects, when applicable.")]
        public double Distance
        {
            get { return distance; }
        }

        /// <summary>
        /// The point of intersection between collidible objects, when applicable.
        /// </summary>
        [System.ComponentModel.Description("The point of intersection between collidible objects, when applicable.")]
        public Vector3 IntersectPoint
        {
            get { return intersectpoint; }
        }

        /// <summary>
        /// The nearest point of intersection between collidible objects, when applicable.
        /// </summary>
        [System.ComponentModel.Description("The nearest point of intersection between collidible objects, when applicable.")]
        public Vector3 NearestPoint
        {
            get { return nearestpoint; }
        }

        /// <summary>
        /// Returns the volume of the intersection.
        /// </summary>
        [System.ComponentModel.Description("Returns the volume of the intersection.")]
        public ICollidible IntersectVolume
        {
            get
            {
                return intersectvolume;
            }
        }


        /// <summary>
        /// Sets the two ICollidible objects and calculates the collision details.
        /// </summary>
        /// <param name="obj1">The first of two objects to find collision details with.</param>
        /// <param name="obj2">The second of two objects to find collision details with.</param>
        [System.ComponentModel.Description("Sets the two ICollidible objects and calculates the collision details.")]
        public void Set(ICollidible obj1, ICollidible obj2)
        {
            this.obj1 = obj1;
            this.obj2 = obj2;
            // A null object or a null CollisionObject leaves every result at its default (no
            // collision, NaN distance) instead of throwing.
            if (obj1 == null || obj2 == null || obj1.CollisionObject == null || obj2.CollisionObject == null)
                return;

            System.Reflection.MethodInfo m = null;
            // The overload is chosen by the exact CollisionType pair. GetMethod does not widen to
            // base types, so each type can only use an overload declared for it or for a
            // CollisionType it was given.
            m = this.GetType().GetMethod("DetectCollision", new Type[] { obj1.CollisionType, obj2.CollisionType });
            if (m != null)
            {
                m.Invoke(this, new object[] { obj1.CollisionObject, obj2.CollisionObject });
                return;
            }
            // Overloads exist for one order only, so the reversed pair is tried second. Objects
            // are invoked in swapped order, which means obj1/obj2 and the order of DetectCollision
            // parameters may differ.
            m = this.GetType().GetMethod("DetectCollision", new Type[] { obj2.CollisionType, obj1.CollisionType });
            if (m != null)
            {
                m.Invoke(this, new object[] { obj2.CollisionObject, obj1.CollisionObject });
                return;
            }
            // Any type pair without an overload in either order ends up here.
            throw new Exception(obj1.CollisionObject.GetType().ToString() + " does not know how to find collision with " + obj2.CollisionObject.GetType().ToString() + ".");
        }

        #region collision detections

        //for these methods to work, they must be overloads of this class using the most-derived types of the ICollidible objects

        #region point calcs

        /// <summary>
        /// Calculates the collision between two Point volumes.
        /// </summary>
        /// <param name="point1">The first Point volume of interest.</param>
        /// <param name="point2">The second Point volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between two Point volumes.")]
        public void DetectCollision(Point point1, Point point2)
        {
            // Exact equality of Vector3 values, so the points must be identical with no tolerance.
            collides = point1.Location == point2.Location;
            distance = point1.Location.Distance(point2.Location);
            nearestpoint = point1.Location;
            if (collides)
            {
                intersectpoint = point1.Location;
                intersectvolume = point1;
            }
            contains = collides;
        }

        /// <summary>
        /// Calculates the collision between a Point and a Line volume.
        /// </summary>
        /// <param name="point">The Point volume of interest.</param>
        /// <param name="line">The Line volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Point and a Line volume.")]
        public void DetectCollision(Point point, Line line)
        {
            //find the nearest point towards the line:
            Vector3 a = (point.Location - line.Location), l = line.Direction;
            // u is the signed distance along the line from Location to the foot of the
            // perpendicular, in world units.
            double u = a.DotProduct(l) / l.Magnitude;
            // Rounding to 8 decimals lets a point that lies on the line compare equal to the
            // computed foot despite floating-point error.
            Vector3 nearest; nearest = (line.Location + l.Normalized * u).Rounded(8);

            // Ray and LineSegment are checked before the plain-line branch because they are Line
            // subtypes.
            if (line is ProximityToolkit.Collision.Ray)
            {
                // u must be strictly positive, so the ray origin itself does not count as a
                // collision.
                collides = point.Location == nearest && u > 0;
                if (u < 0)
                {
                    nearestpoint = line.Location;
                }
                else
                {
                    nearestpoint = nearest;
                }
            }
            else if (line is LineSegment)
            {
                // Both ends are excluded by the strict comparisons. The nearest point clamps to
                // Location when u<0 and to End when u>Length.
                collides = point.Location == nearest && u > 0 && u < ((LineSegment)line).Length;
                if (u < 0)
                {
                    nearestpoint = line.Location;
                }
                else if (u > ((LineSegment)line).Length)
                {
                    nearestpoint = ((LineSegment)line).End;
                }
                else
                {
                    nearestpoint = nearest;
                }
            }
            else
            {
                collides = point.Location == nearest;
                nearestpoint = nearest;
            }
            distance = (nearestpoint - point.Location).Magnitude;
            if (collides)
            {
                intersectpoint = point.Location;
                intersectvolume = point;
            }
            contains = collides;
        }

        /// <summary>
        /// Calculates the collision between a Point and Line Segment volume.
        /// </summary>
        /// <param name="point">The Point volume of interest.</param>
        /// <param name="line">The Line Segment volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Point and Line Segment volume.")]
        public void DetectCollision(Point point, LineSegment line)
        {
            // Casts to Line so the shared overload runs. The is-checks inside it still see the
            // runtime type.
            DetectCollision(point, (Line)line);
        }

        /// <summary>
        /// Calculates the collision between a Point and Ray volume.
        /// </summary>
        /// <param name="point">The Point volume of interest.</param>
        /// <param name="line">The Ray volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Point and Ray volume.")]
        public void DetectCollision(Point point, Ray line)
        {
            DetectCollision(point, (Line)line);
        }

        /// <summary>
        /// Calculates the collision between a Point and Plane Square volume.
        /// </summary>
        /// <param name="point">The Point volume of interest.</param>
        /// <param name="plane">The Plane Square volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Point and Plane Square volume.")]
        public void DetectCollision(Point point, Square plane)
        {
            Vector3 p = plane.ToPlane(point.Location);
            // Inside the square's footprint in plane units (0..1 along each edge), the nearest
            // point is the perpendicular foot.
            if (p.X >= 0 && p.X <= 1 && p.Y >= 0 && p.Y <= 1)
            {
                // The collision test uses exact equality with zero, so only points exactly on the
                // surface collide.
                if (p.Z == 0)
                {
                    collides = true;
                    intersectpoint = point.Location;
                    intersectvolume = point;
                    nearestpoint = intersectpoint;
                    distance = 0;
                }
                else
                {
                    nearestpoint = plane.FromPlane(p.FlattenedXY);
                    distance = point.Location.Distance(nearestpoint);
                }
            }
            else
            {
                //calc distance to outer edges of square, in its surface:
                Vector3 proj = p.FlattenedXY;
                //find nearest x:
                if (p.X < 0)
                {
                    proj.X = 0;
                }
                else if (p.X > 1)
                {
                    proj.X = 1;
                }
                //find nearest y
                if (p.Y < 0)
                {
                    proj.Y = 0;
                }
                else if (p.Y > 1)
                {
                    proj.Y = 1;
                }

                // Clamped plane-space coordinates are mapped back to world space to give the
                // nearest point on the square.
                nearestpoint = plane.FromPlane(proj);
                distance = point.Location.Distance(nearestpoint);
            }
            contains = collides;
        }

        /// <summary>
        /// Calculates the collision between a Point and Plane volume.
        /// </summary>
        /// <param name="point">The Point volume of interest.</param>
        /// <param name="plane">The Plane volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Point and Plane volume.")]
        public void DetectCollision(Point point, Plane plane)
        {
            Vector3 p = plane.ToPlane(point.Location);
            // A point collides only when it lies exactly on the plane. Otherwise the nearest point
            // is its projection onto the plane.
            if (p.Z == 0)
            {
                collides = true;
                intersectpoint = point.Location;
                intersectvolume = point;
                nearestpoint = intersectpoint;
                distance = 0;
            }
            else
            {
                nearestpoint = plane.FromPlane(p.FlattenedXY);
                distance = point.Location.Distance(nearestpoint);
            }
            contains = collides;
        }

        /// <summary>
        /// Calculates the collision between a Point and Sphere volume.
        /// </summary>
        /// <param name="point">The Point volume of interest.</param>
        /// <param name="sphere">The Sphere volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Point and Sphere volume.")]
        public void DetectCollision(Point point, Sphere sphere)
        {
            // In the sphere's basis the sphere is the unit ball, so magnitude <= 1 means inside or
            // on it. For example, (0.6,0.8,0) gives 1 and collides.
            Vector3 p = sphere.Basis.Inverse.Apply(point.Location); double m = p.Magnitude;
            if (m <= 1)
            {
                collides = true;
                intersectpoint = point.Location;
                intersectvolume = point;
                nearestpoint = intersectpoint;
                distance = 0;
            }
            else
            {
                collides = false;
                // The nearest point is the radial projection onto the unit sphere, mapped back to
                // world space, and Distance is the gap to it.
                nearestpoint = sphere.Basis.Apply(p.Normalized);
                distance = point.Location.Distance(nearestpoint);
            }
            contains = collides;
        }

        /// <summary>
        /// Calculates the collision between a Point and Box volume.
        /// </summary>
        /// <param name="point">The Point volume of interest.</param>
        /// <param name="box">The Box volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Point and Box volume.")]
        public void DetectCollision(Point point, Box box)
        {
            Vector3 p = box.Basis.Inverse.Apply(point.Location);
            // The box occupies the unit cube in its basis, so all three coordinates must lie in
            // 0..1.
            if (p.X >= 0 && p.X <= 1 && p.Y >= 0 && p.Y <= 1 && p.Z >= 0 && p.Z <= 1)
            {
                collides = true;
                distance = 0;
                intersectpoint = point.Location;
                intersectvolume = point;
                nearestpoint = intersectpoint;
            }
            else
            {
                collides = false;
                //calc distance to outer faces of box:
                Vector3 proj = p;
                //find nearest x:
                if (p.X < 0)
                {
                    proj.X = 0;
                }
                else if (p.X > 1)
                {
                    proj.X = 1;
                }
                //find nearest y
                if (p.Y < 0)
                {
                    proj.Y = 0;
                }
                else if (p.Y > 1)
                {
                    proj.Y = 1;
                }
                //find nearest z
                if (p.Z < 0)
                {
                    proj.Z = 0;
                }
                else if (p.Z > 1)
                {
                    proj.Z = 1;
                }

                // Coordinates clamped to a face are mapped back to world space. Distance is the
                // Euclidean gap to that point.
                nearestpoint = box.Basis.Apply(proj);
                distance = point.Location.Distance(nearestpoint);
            }
            contains = collides;
        }
        #endregion
        #region line calcs
        /// <summary>
        /// Calculates the collision between two Line volumes.
        /// </summary>
        /// <param name="line1">The first Line volume of interest.</param>
        /// <param name="line2">The second Line volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between two Line volumes.")]
        public void DetectCollision(Line line1, Line line2)
        {
            Vector3 p1 = new Vector3(), p2 = new Vector3();
            double a = 0, b = 0;
            Vector3 diff = line2.Location - line1.Location;
            Vector3 dir1 = line1.Direction;
            Vector3 dir2 = line2.Direction;
            Vector3 perp1 = dir1.CrossProduct(dir2);
            double perp1mag = perp1.Magnitude;

            // Parallel lines meet only if they are coincident, which is tested by whether line1's
            // origin lies on line2.
            if (perp1mag == 0)
            {
                CollisionDetails perpcol = new CollisionDetails(new Point(null, line1.Location), line2);
                if (perpcol.Collides)
                {
                    collides = true;
                    contains = true;
                    distance = 0;
                    // For coincident lines, the midpoint of the two origins serves as the
                    // representative contact point.
                    intersectpoint = (line1.Location + line2.Location) / 2;
                    intersectvolume = line1;
                    nearestpoint = intersectpoint;
                    return;
                }
                else
                {
                    collides = false;
                    return;
                }
            }
            Matrix m = new Matrix(new double[,] { { diff.X, diff.Y, diff.Z }, { dir2.X, dir2.Y, dir2.Z }, { perp1.X, perp1.Y, perp1.Z } });
            // a and b are the parameters of the closest points on each line, from the determinant
            // (Cramer's rule) form with |d1×d2|² as the divisor.
            a = m.Determinant() / (perp1mag * perp1mag);
            m = new Matrix(new double[,] { { diff.X, diff.Y, diff.Z }, { dir1.X, dir1.Y, dir1.Z }, { perp1.X, perp1.Y, perp1.Z } });
            b = m.Determinant() / (perp1mag * perp1mag);

            // Rounding to 8 decimals, as in the Point/Line case, lets the closest points of
            // crossing lines compare equal despite floating-point error.
            p1 = (line1.Location + line1.Direction * a).Rounded(8);
            p2 = (line2.Location + line2.Direction * b).Rounded(8);

            // Skew lines give two distinct points and no collision.
            collides = p1.Equals(p2);
            if (line1 is Ray || line1 is LineSegment)
            {
                // Bounds are checked in direction-length units, so for a segment a<=Length treats
                // Direction as unit length.
                collides &= a >= 0;
            }
            if (line1 is LineSegment)
            {
                collides &= a <= ((LineSegment)line1).Length;
            }
            if (line2 is Ray || line2 is LineSegment)
            {
                collides &= b >= 0;
            }
            if (line2 is LineSegment)
            {
                collides &= b <= ((LineSegment)line2).Length;
            }
            // Nearest point is on line1. Distance is the gap between the closest points on both
            // lines.
            nearestpoint = p1;

            if (collides)
            {
                intersectpoint = p1;
                intersectvolume = new ProximityToolkit.Collision.Point(null,p1);
                distance = 0;
            }
            else
            {
                distance = p1.Distance(p2);
            }
        }

        /// <summary>
        /// Calculates the collision between a Line and Plane Square volume.
        /// </summary>
        /// <param name="line">The Line volume of interest.</param>
        /// <param name="plane">The Plane Square volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Line and Plane Square volume.")]
        public void DetectCollision(Line line, Square plane)
        {
            //First find the intersection with the plane:
            //can't cross type parameters in overloaded methods
            plane.CollisionType = typeof(Plane);
            // Temporarily treats the square as a Plane so dispatch finds the Line/Plane overload,
            // then restores the default. This mutates the shared square during the call.
            CollisionDetails plinedetails = new CollisionDetails(line, plane);
            plane.CollisionType = null;

            distance = plinedetails.distance;
            nearestpoint = plinedetails.NearestPoint;
            Vector3 proj = plane.ToPlane(plinedetails.NearestPoint);
            // The line hits the square if it crosses the plane inside the footprint (0..1 along
            // each edge), or if the line lies in the plane (IntersectVolume is then the line itself).
            collides = plinedetails.Collides && ((proj.X >= 0 && proj.X <= 1 && proj.Y >= 0 && proj.Y <= 1) || plinedetails.IntersectVolume is Line);
            if (collides)
            {
                intersectpoint = plinedetails.IntersectPoint;
                //save the edges the line intersects, if it does:
                if (plinedetails.IntersectVolume is Line)
                {
                    //find edges.
                    int il = 0; Vector3[] inters = new Vector3[2];
                    // For an in-plane line, at most two distinct edge crossings are collected. A
                    // repeated crossing at a corner is counted once.
                    foreach (LineSegment edge in plane.Edges)
                    {
                        if (il > 1) { break; }
                        CollisionDetails edgedets = new CollisionDetails(plinedetails.IntersectVolume, edge);
                        if (edgedets.Collides)
                        {
                            inters[il] = edgedets.IntersectPoint;
                            if (il == 0 || (il == 1 && inters[0] != inters[1]))
                                il++;
                        }
                    }

                    // An in-plane line that crosses no edge either misses the square or is a
                    // segment that lies wholly inside it, so that the square contains it.
                    if (il == 0)
                    {
                        Vector3 start = plane.ToPlane(line.Location);
                        collides = contains = line is LineSegment && start.X >= 0 && start.X <= 1 && start.Y >= 0 && start.Y <= 1;
                        if (collides) intersectvolume = line;
                        return;
                    }
                    else if (line is LineSegment && il == 1)
                    {
                        // With one crossing, whichever segment end lies inside the square keeps
                        // the portion that overlaps.
                        Vector3 proj2 = plane.ToPlane(line.Location);
                        if (proj2.X >= 0 && proj2.X <= 1 && proj2.Y >= 0 && proj2.Y <= 1)
                        {
                            intersectvolume = new LineSegment(null, line.Location, inters[0]);
                        }
                        else
                        {
                            intersectvolume = new LineSegment(null, inters[0], ((LineSegment)line).End);
                        }
                        return;
                    }
                    else if (line is Ray && il == 1)
                    {
                        intersectvolume = new ProximityToolkit.Collision.LineSegment(null,line.Location,inters[0]);
                    }
                    else if (il == 1)
                    {
                        intersectvolume = new ProximityToolkit.Collision.Point(null,inters[0]);
                    }
                    else
                    {
                        intersectvolume = new ProximityToolkit.Collision.LineSegment(null, inters[0], inters[1]);
                    }
                }
                else
                {
                    intersectvolume = plinedetails.IntersectVolume;
                }
            }
        }

        /// <summary>
        /// Calculates the collision between a Line and Plane volume.
        /// </summary>
        /// <param name="line">The Line volume of interest.</param>
        /// <param name="plane">The Plane volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Line and Plane volume.")]
        public void DetectCollision(Line line, Plane plane)
        {
            nearestpoint = line.Location;

            double dprod = plane.Normal.DotProduct(line.Direction);
            // A zero dot product means the line is parallel: it either lies in the plane
            // (contained) or never meets it.
            if (dprod == 0)
            {
                CollisionDetails perpcol = new CollisionDetails(new Point(null, line.Location), plane);
                if (perpcol.Collides)
                {
                    collides = true;
                    contains = true;
                    intersectpoint = line.Location;
                    intersectvolume = line;
                    nearestpoint = intersectpoint;
                    distance = 0;
                    return;
                }
                else
                {
                    collides = false;
                    return;
                }
            }
            double n = plane.Normal.DotProduct(plane.Point - line.Location);
            // dist is the line parameter of the crossing, with sign. It becomes Distance even when
            // the line misses.
            double dist = n / dprod;

            collides = true;
            if (line is Ray || line is LineSegment)
            {
                collides &= dist >= 0;
            }
            if (line is LineSegment)
            {
                collides &= dist <= ((LineSegment)line).Length;
            }
            distance = dist;
            intersectpoint = line.Location + line.Direction * dist;
            if (collides)
            {
                intersectvolume = new Point(null, intersectpoint);
                nearestpoint = intersectpoint;
            }
        }

        /// <summary>
        /// Calculates the collision between a Line and Sphere volume.
        /// </summary>
        /// <param name="line">The Line volume of interest.</param>
        /// <param name="sphere">The Sphere volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Line and Sphere volume.")]
        public void DetectCollision(Line line, Sphere sphere)
        {
            // A ray or segment whose origin is inside the sphere, together with a segment end
            // inside, means the sphere wholly contains the line.
            bool initcoll = (line is Ray || line is LineSegment) && sphere.Contains(line.Location);
            bool seccoll = line is ProximityToolkit.Collision.LineSegment && sphere.Contains(((LineSegment)line).End);

            //find nearest terminus:
            Vector3 nearest = line.NearestPoint(sphere.Centroid);
            // Nearest surface point along the direction from the centre to the line's closest
            // point, scaled into world size by the sphere basis. A line whose closest point lies
            // outside the sphere has no contact.
            nearestpoint = sphere.Centroid + (sphere.Basis.Apply((nearest - sphere.Centroid).Normalized, true, false));
            distance = (nearestpoint - nearest).Magnitude;

            if (initcoll && seccoll)
            {
                collides = true; contains = true;
                intersectvolume = line;
                return;
            }
            if (!sphere.Contains(nearest))
            {
                collides = false; contains = false;
                return;
            }

            double A, B, C; //quadratic coeffs

            //transform things to be uniform:
            Vector3 c = sphere.Centroid + sphere.Basis.Inverse.Apply(line.Location);
            // The direction is transformed without translation, so the quadratic is solved against
            // a unit sphere.
            Vector3 d = sphere.Basis.Inverse.Apply(line.Direction, true, false);

            //find suitable coordinates based on the position/orientation of the sphere:
            Vector3 prime = c - sphere.Centroid;

            //find the constants by substituting the equation of the line in for x,y,z of a unit sphere.
            A = d.DotProduct(d);
            B = 2 * prime.DotProduct(d);
            C = prime.DotProduct(prime) - 1;

            //the solutions to the quadratic equation give the interval t for which x,y,z exist on the line
            //and since this is a unit sphere, those satisfying points exist on this volume.
            double rad = B * B - 4 * A * C;
            // A negative discriminant means no real roots, so the line misses the sphere.
            if (rad < 0)
            {
                return;
            }
            // For a plain line the root nearer the origin is kept. Rays and segments keep the
            // nearest root within their range.
            double rt = rad == 0 ? 0 : Math.Pow(rad, 0.5);

            double a1 = (-B + rt) / (2 * A);
            double a2 = (-B - rt) / (2 * A);
            double inter = 0;
            if (line is ProximityToolkit.Collision.Ray)
            {
                if (a1 < 0 && a2 < 0)
                {
                    return;
                }
                if (a1 < 0)
                {
                    inter = a2;
                }
                else if (a2 < 0)
                {
                    inter = a1;
                }
                else
                {
                    inter = Math.Min(a1, a2);
                }
            }
            else if (line is ProximityToolkit.Collision.LineSegment)
            {
                double L = ((LineSegment)line).Length;
                if ((a1 > L || a1 < 0) && (a2 > L || a2 < 0))
                {
                    return;
                }
                if (a1 > L || a1 < 0)
                {
                    inter = a2;
                }
                else if (a2 > L || a2 < 0)
                {
                    inter = a1;
                }
                else
                {
                    inter = Math.Min(a1, a2);
                }
            }
            else
            {
                if (Math.Abs(a1) < Math.Abs(a2))
                {
                    inter = a1;
                }
                else
                {
                    inter = a2;
                }
            }

            collides = true;
            nearestpoint = line.Location + line.Direction * inter;
            intersectpoint = nearestpoint;
            distance = 0;
            // A zero discriminant means a tangent, so the overlap is a single point instead of a
            // chord segment.
            if (rt == 0)
            {
                //single intersection
                intersectvolume = new ProximityToolkit.Collision.Point(null, intersectpoint);
            }
            else
            {

                intersectvolume = new ProximityToolkit.Collision.LineSegment(
                    null,
                    line.Location + line.Direction * a1,
                    line.Location + line.Direction * a2
                    );
            }
        }

        /// <summary>
        /// Calculates the collision between a Line and Box volume.
        /// </summary>
        /// <param name="line">The Line volume of interest.</param>
        /// <param name="box">The Box volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Line and Box volume.")]
        public void DetectCollision(Line line, Box box)
        {
            distance = Double.MaxValue;
            CollisionDetails cd = null;
            // Tests each face and keeps the contact with the smallest distance. Collides stays
            // false when no face is hit.
            foreach (Square s in box.Faces)
            {
                cd = new CollisionDetails(line, s);
                if (cd.Collides && cd.Distance < distance)
                {
                    collides = true;
                    distance = cd.Distance;
                    intersectpoint = cd.IntersectPoint;
                    nearestpoint = cd.NearestPoint;
                }
            }
        }
        #endregion
        #region plane calcs

        /// <summary>
        /// Calculates the collision between two Plane Square volumes.
        /// </summary>
        /// <param name="plane1">The first Plane Square volume of interest.</param>
        /// <param name="plane2">The second Plane Square volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between two Plane Square volumes.")]
        public void DetectCollision(Square plane1, Square plane2)
        {
            distance = double.MaxValue;
            CollisionDetails cd = null;
            foreach (LineSegment line in plane1.Edges)
            {
                cd = new CollisionDetails(line, plane2);
                // Collision is tested edge by edge, so a square lying entirely inside the other
                // without crossing an edge is not reported.
                if (cd.collides && cd.distance < distance)
                {
                    collides = true;
                    distance = cd.distance;
                    nearestpoint = Vector3.MidPoint(plane1.Center, plane2.Point);
                }
            }
        }

        /// <summary>
        /// Calculate the collision between a Plane Square and Plane volume.
        /// </summary>
        /// <param name="plane1">The Plane Square volume of interest.</param>
        /// <param name="plane2">The Plane volume of interest.</param>
        [System.ComponentModel.Description("Calculate the collision between a Plane Square and Plane volume.")]
        public void DetectCollision(Square plane1, Plane plane2)
        {
            distance = Double.MaxValue;
            CollisionDetails cd = null;
            foreach (LineSegment line in plane1.Edges)
            {
                cd = new CollisionDetails(line, plane2);
                if (cd.collides && cd.distance < distance)
                {
                    collides = true;
                    distance = cd.distance;
                    nearestpoint = Vector3.MidPoint(plane1.Center, plane2.Point);
                }
            }
        }

        /// <summary>
        /// Calculates the collision between a Plane Square and a Box volume.
        /// </summary>
        /// <param name="plane">The Plane Square volume of interest.</param>
        /// <param name="box">The Box volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Plane Square and a Box volume.")]
        public void DetectCollision(Square plane, Box box)
        {
            distance = Double.MaxValue;
            CollisionDetails cd = null;
            foreach (LineSegment line in plane.Edges)
            {
                cd = new CollisionDetails(line, box);
                if (cd.Collides && cd.Distance < distance)
                {
                    collides = true;
                    distance = cd.Distance;
                    intersectpoint = cd.IntersectPoint;
                    nearestpoint = cd.NearestPoint;
                }
            }
        }

        /// <summary>
        /// Calculates the collision between two Plane volumes.
        /// </summary>
        /// <param name="plane1">The first Plane volume of interest.</param>
        /// <param name="plane2">The second Plane volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between two Plane volumes.")]
        public void DetectCollision(Plane plane1, Plane plane2)
        {
            double crossmag = (plane1.Normal.CrossProduct(plane2.Normal)).Magnitude;
            // Two planes meet unless their normals are parallel. Distance and points are not
            // assigned.
            collides = (crossmag != 0);
        }

        /// <summary>
        /// Calculates the collision between a Plane Square and Sphere volume.
        /// </summary>
        /// <param name="plane">The Plane Square volume of interest.</param>
        /// <param name="sphere">The Sphere volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Plane Square and Sphere volume.")]
        public void DetectCollision(Square plane, Sphere sphere)
        {
            Vector3 planesp = plane.ToPlane(sphere.Centroid);
            //forces the point into the plane square:
            planesp = new Vector3(Math.Min(1, Math.Max(0, planesp.X)), Math.Min(1, Math.Max(0, planesp.Y)), 0);
            planesp = plane.FromPlane(planesp);
            nearestpoint = planesp;

            Vector3 spd = nearestpoint - sphere.Centroid;
            double spdmag = spd.Magnitude;
            spd.Normalize();

            //transform the nearest point direction normal to the sphere space:
            Vector3 spres = sphere.Basis.Apply(spd, true, false);

            // The sphere radius in the direction of the nearest point comes from the basis, so an
            // ellipsoidal sphere basis is handled per direction.
            collides = (spdmag <= spres.Magnitude);
            if (collides)
            {
                intersectpoint = sphere.Centroid + (spd * spres.Magnitude);
                distance = 0;
            }
            else
            {
                distance = spdmag - spres.Magnitude;
            }
        }

        /// <summary>
        /// Calculates the collision between a Plane and Sphere volume.
        /// </summary>
        /// <param name="plane">The Plane volume of interest.</param>
        /// <param name="sphere">The Sphere volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Plane and Sphere volume.")]
        public void DetectCollision(Plane plane, Sphere sphere)
        {
            Vector3 planesp = plane.ToPlane(sphere.Centroid);

            // A Square dispatched here as a Plane still gets clamped to its extent.
            if (plane is ProximityToolkit.Collision.Square)
            {
                //forces the point into the plane square:
                planesp = new Vector3(Math.Min(1, Math.Max(0, planesp.X)), Math.Min(1, Math.Max(0, planesp.Y)), 0);
            }
            else
            {
                //forces the point into the plane (just z = 0)
                planesp = planesp.FlattenedXY;
            }

            planesp = plane.FromPlane(planesp);
            nearestpoint = planesp;

            Vector3 spd = nearestpoint - sphere.Centroid;
            double spdmag = spd.Magnitude;
            spd.Normalize();

            //transform the nearest point direction normal to the sphere space:
            Vector3 spres = sphere.Basis.Apply(spd, true, false);

            collides = (spdmag <= spres.Magnitude);
            if (collides)
            {
                intersectpoint = sphere.Centroid + (spd * spres.Magnitude);
                distance = 0;
            }
            else
            {
                distance = spdmag - spres.Magnitude;
            }
        }

        /// <summary>
        /// Calculates the collision between a Plane and Box volume.
        /// </summary>
        /// <param name="plane">The Plane volume of interest.</param>
        /// <param name="box">The Box volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Plane and Box volume.")]
        public void DetectCollision(Plane plane, Box box)
        {
            distance = Double.MaxValue;
            CollisionDetails cd = null;
            foreach (Square s in box.Faces)
            {
                cd = new CollisionDetails(s, plane);
                if (cd.Collides && cd.Distance < distance)
                {
                    collides = true;
                    distance = cd.Distance;
                    intersectpoint = cd.IntersectPoint;
                    nearestpoint = cd.NearestPoint;
                }
            }
        }
        #endregion
        #region sphere calcs
        /// <summary>
        /// Calculates the collision between two Sphere volumes.
        /// </summary>
        /// <param name="sphere1">The first Sphere volume of interest.</param>
        /// <param name="sphere2">The second Sphere volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between two Sphere volumes.")]
        public void DetectCollision(Sphere sphere1, Sphere sphere2)
        {
            Vector3 s1 = sphere1.Basis.Apply((sphere2.Centroid - sphere1.Centroid).Normalized, true, false);
            Vector3 s2 = sphere2.Basis.Apply((sphere1.Centroid - sphere2.Centroid).Normalized, true, false);
            Vector3 diff = (sphere2.Centroid - sphere1.Centroid);
            distance = diff.Magnitude;
            collides = distance <= (s1.Magnitude + s2.Magnitude);
            nearestpoint = (sphere1.Centroid + s1 + (sphere2.Centroid + s2)) / 2;
            if (collides)
            {
                intersectpoint = nearestpoint;
            }
            // One sphere contains the other when its radius reaches the centre distance plus the
            // other's radius. Radii are measured along the centre line.
            contains = s1.Magnitude >= (distance + s2.Magnitude) || s2.Magnitude >= (distance + s1.Magnitude);
        }

        /// <summary>
        /// Calculates the collision between a Sphere and Box volume.
        /// </summary>
        /// <param name="sphere">The Sphere volume of interest.</param>
        /// <param name="box">The Box volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between a Sphere and Box volume.")]
        public void DetectCollision(Sphere sphere, Box box)
        {
            distance = Double.MaxValue;
            CollisionDetails cd = null;
            // Only faces are tested, so a box wholly inside the sphere, or the reverse, is not
            // reported.
            foreach (Square s in box.Faces)
            {
                cd = new CollisionDetails(sphere, s);
                if (cd.Collides && cd.Distance < distance)
                {
                    collides = true;
                    distance = cd.Distance;
                    intersectpoint = cd.IntersectPoint;
                    nearestpoint = cd.NearestPoint;
                }
            }
        }
        #endregion
        #region box calcs
        /// <summary>
        /// Calculates the collision between two Box volumes.
        /// </summary>
        /// <param name="box1">The first Box volume of interest.</param>
        /// <param name="box2">The second Box volume of interest.</param>
        [System.ComponentModel.Description("Calculates the collision between two Box volumes.")]
        public void DetectCollision(Box box1, Box box2)
        {
            distance = Double.MaxValue;
            CollisionDetails cd = null;
            // Box against box reduces to box1's faces against box2, and then to each face's edges
            // against box2.
            foreach (Square s in box1.Faces)
            {
                cd = new CollisionDetails(s, box2);
                if (cd.Collides && cd.Distance < distance)
                {
                    collides = true;
                    distance = cd.Distance;
                    intersectpoint = cd.IntersectPoint;
                    nearestpoint = cd.NearestPoint;
                }
            }
        }
        #endregion
        #endregion
    }
}
