// Stand-in for UnityEngine (Unity physics module): the world-space shapes behind colliders, with the
// overlap and ray maths that queries and the simulation share. Not Unity's code; written from the game's calls.
namespace UnityEngine
{
    internal struct PhysicsShape
    {
        internal const int None = -1, Sphere = 0, Capsule = 1, Box = 2, Ground = 3;

        internal int kind;
        // Sphere and box centre in a; capsule segment a..b; ground origin in a, size in e.
        internal Vector3 a, b;
        internal Vector3 u0, u1, u2, e;
        internal float r;
        internal TerrainData ground;
        internal Vector3 min, max;

        internal static PhysicsShape Empty()
        {
            return new PhysicsShape { kind = None, min = Vector3.positiveInfinity, max = Vector3.negativeInfinity };
        }

        internal static PhysicsShape MakeSphere(Vector3 c, float r)
        {
            Vector3 ext = new Vector3(r, r, r);
            return new PhysicsShape { kind = Sphere, a = c, b = c, r = r, min = c - ext, max = c + ext };
        }

        internal static PhysicsShape MakeCapsule(Vector3 a, Vector3 b, float r)
        {
            Vector3 ext = new Vector3(r, r, r);
            return new PhysicsShape { kind = Capsule, a = a, b = b, r = r, min = Vector3.Min(a, b) - ext, max = Vector3.Max(a, b) + ext };
        }

        internal static PhysicsShape MakeBox(Vector3 c, Quaternion rotation, Vector3 halfExtents)
        {
            PhysicsShape s = new PhysicsShape { kind = Box, a = c, b = c };
            s.u0 = rotation * Vector3.right;
            s.u1 = rotation * Vector3.up;
            s.u2 = rotation * Vector3.forward;
            s.e = new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z));
            Vector3 ext = new Vector3(
                Mathf.Abs(s.u0.x) * s.e.x + Mathf.Abs(s.u1.x) * s.e.y + Mathf.Abs(s.u2.x) * s.e.z,
                Mathf.Abs(s.u0.y) * s.e.x + Mathf.Abs(s.u1.y) * s.e.y + Mathf.Abs(s.u2.y) * s.e.z,
                Mathf.Abs(s.u0.z) * s.e.x + Mathf.Abs(s.u1.z) * s.e.y + Mathf.Abs(s.u2.z) * s.e.z);
            s.min = c - ext;
            s.max = c + ext;
            return s;
        }

        internal static PhysicsShape MakeGround(TerrainData data, Vector3 origin)
        {
            if (data == null)
                return Empty();
            Vector3 size = data.size;
            return new PhysicsShape { kind = Ground, ground = data, a = origin, b = origin, e = size, min = origin, max = origin + size };
        }

        internal PhysicsShape Moved(Vector3 d)
        {
            PhysicsShape s = this;
            s.a += d;
            s.b += d;
            s.min += d;
            s.max += d;
            return s;
        }

        internal Vector3 Center
        {
            get { return kind == Capsule ? (a + b) * 0.5f : kind == Ground ? (min + max) * 0.5f : a; }
        }

        // Smallest distance the shape can move without passing through something of its own size.
        internal float Thickness
        {
            get { return kind == Box ? Mathf.Min(e.x, Mathf.Min(e.y, e.z)) : r; }
        }

        internal static bool AabbOverlap(in PhysicsShape s, in PhysicsShape t, float margin)
        {
            return s.min.x <= t.max.x + margin && t.min.x <= s.max.x + margin
                && s.min.y <= t.max.y + margin && t.min.y <= s.max.y + margin
                && s.min.z <= t.max.z + margin && t.min.z <= s.max.z + margin;
        }

        // Closest point of the core (centre, segment or box; the surface point below p for ground).
        internal Vector3 Closest(Vector3 p)
        {
            switch (kind)
            {
                case Capsule:
                    return ClosestOnSegment(a, b, p);
                case Box:
                    Vector3 d = p - a;
                    return a + u0 * Mathf.Clamp(Vector3.Dot(d, u0), -e.x, e.x)
                             + u1 * Mathf.Clamp(Vector3.Dot(d, u1), -e.y, e.y)
                             + u2 * Mathf.Clamp(Vector3.Dot(d, u2), -e.z, e.z);
                case Ground:
                    float x = Mathf.Clamp(p.x, min.x, max.x), z = Mathf.Clamp(p.z, min.z, max.z);
                    return new Vector3(x, GroundY(x, z), z);
                default:
                    return a;
            }
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 < 1e-12f)
                return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        internal float GroundY(float x, float z)
        {
            return a.y + ground.HeightAt(x - a.x, z - a.z);
        }

        internal Vector3 GroundNormal(float x, float z)
        {
            float dx = ground.CellSize.x, dz = ground.CellSize.y;
            float hx = (GroundY(x + dx, z) - GroundY(x - dx, z)) / (2f * dx);
            float hz = (GroundY(x, z + dz) - GroundY(x, z - dz)) / (2f * dz);
            return new Vector3(-hx, 1f, -hz).normalized;
        }

        bool UnderGround(Vector3 p, float margin)
        {
            return p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z && p.y <= GroundY(p.x, p.z) + margin;
        }

        internal static bool Overlap(in PhysicsShape s, in PhysicsShape t, float margin)
        {
            if (s.kind == None || t.kind == None || !AabbOverlap(s, t, margin))
                return false;
            if (t.kind == Ground)
                return s.kind != Ground && s.TouchesGround(t, margin);
            if (s.kind == Ground)
                return t.TouchesGround(s, margin);
            return Distance(s, t) <= s.r + t.r + margin;
        }

        // Distance between two convex cores by alternating closest-point projections.
        static float Distance(in PhysicsShape s, in PhysicsShape t)
        {
            Vector3 p = s.Center;
            for (int i = 0; i < 32; i++)
            {
                Vector3 q = s.Closest(t.Closest(p));
                bool done = (q - p).sqrMagnitude < 1e-10f;
                p = q;
                if (done)
                    break;
            }
            return Vector3.Distance(p, t.Closest(p));
        }

        /// <summary>
        /// Contact with ground is tested only at sample points: the lowest point of a sphere, the
        /// lowest points of a capsule's two end caps, and for a box its bottom-centre point and
        /// eight corners. If a shape's side or edge dips into a rise between those points, this
        /// stub reports no contact, unlike Unity's terrain collider, which tests the whole shape
        /// against the heightfield.
        /// </summary>
        bool TouchesGround(in PhysicsShape g, float margin)
        {
            Vector3 down = new Vector3(0f, r, 0f);
            switch (kind)
            {
                case Box:
                    if (g.UnderGround(new Vector3(a.x, min.y, a.z), margin))
                        return true;
                    for (int i = 0; i < 8; i++)
                    {
                        Vector3 p = a + u0 * ((i & 1) == 0 ? -e.x : e.x) + u1 * ((i & 2) == 0 ? -e.y : e.y) + u2 * ((i & 4) == 0 ? -e.z : e.z);
                        if (g.UnderGround(p, margin))
                            return true;
                    }
                    return false;
                case Capsule:
                    return g.UnderGround(a - down, margin) || g.UnderGround(b - down, margin);
                default:
                    return g.UnderGround(a - down, margin);
            }
        }

        // First entry of a ray (d normalised) into the shape grown by inflate; false from inside.
        internal bool Raycast(Vector3 o, Vector3 d, float maxDistance, float inflate, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            switch (kind)
            {
                case Sphere:
                    return RaySphere(o, d, a, r + inflate, out t, out normal);
                case Capsule:
                    return RayCapsule(o, d, r + inflate, out t, out normal);
                case Box:
                    return RayBox(o, d, inflate, out t, out normal);
                case Ground:
                    return RayGround(o, d, maxDistance, inflate, out t, out normal);
                default:
                    return false;
            }
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float rad, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - rad * rad;
            if (cc <= 0f || b > 0f)
                return false;
            float disc = b * b - cc;
            if (disc < 0f)
                return false;
            t = -b - Mathf.Sqrt(disc);
            normal = rad > 0f ? (o + d * t - c) / rad : -d;
            return true;
        }

        bool RayCapsule(Vector3 o, Vector3 d, float rad, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 ba = b - a;
            float baba = Vector3.Dot(ba, ba);
            if (baba < 1e-12f)
                return RaySphere(o, d, a, rad, out t, out normal);
            if ((o - ClosestOnSegment(a, b, o)).sqrMagnitude <= rad * rad)
                return false;
            float best = float.PositiveInfinity;
            Vector3 oa = o - a;
            float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard;
            if (qa > 1e-9f)
            {
                float qb = baba * Vector3.Dot(d, oa) - baoa * bard;
                float qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - rad * rad * baba;
                float h = qb * qb - qa * qc;
                if (h >= 0f)
                {
                    float tt = (-qb - Mathf.Sqrt(h)) / qa;
                    float y = baoa + tt * bard;
                    if (tt >= 0f && y > 0f && y < baba)
                        best = tt;
                }
            }
            float tc;
            Vector3 unused;
            if (RaySphere(o, d, a, rad, out tc, out unused) && tc < best)
                best = tc;
            if (RaySphere(o, d, b, rad, out tc, out unused) && tc < best)
                best = tc;
            if (float.IsPositiveInfinity(best))
                return false;
            t = best;
            Vector3 p = o + d * t;
            normal = (p - ClosestOnSegment(a, b, p)).normalized;
            return true;
        }

        bool RayBox(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 m = o - a;
            Vector3 h = e + new Vector3(inflate, inflate, inflate);
            Vector3 lo = new Vector3(Vector3.Dot(m, u0), Vector3.Dot(m, u1), Vector3.Dot(m, u2));
            Vector3 ld = new Vector3(Vector3.Dot(d, u0), Vector3.Dot(d, u1), Vector3.Dot(d, u2));
            if (Mathf.Abs(lo.x) <= h.x && Mathf.Abs(lo.y) <= h.y && Mathf.Abs(lo.z) <= h.z)
                return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ld[i]) < 1e-9f)
                {
                    if (Mathf.Abs(lo[i]) > h[i])
                        return false;
                    continue;
                }
                float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axis = i;
                }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax)
                    return false;
            }
            if (axis < 0 || tmin < 0f)
                return false;
            t = tmin;
            Vector3 u = axis == 0 ? u0 : axis == 1 ? u1 : u2;
            normal = ld[axis] > 0f ? -u : u;
            return true;
        }

        internal static bool Slab(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Mathf.Abs(d) < 1e-9f)
                return o >= lo && o <= hi;
            float ta = (lo - o) / d, tb = (hi - o) / d;
            t0 = Mathf.Max(t0, Mathf.Min(ta, tb));
            t1 = Mathf.Min(t1, Mathf.Max(ta, tb));
            return t0 <= t1;
        }

        // Marches the heights along the ray; only a descent from above the surface hits.
        bool RayGround(Vector3 o, Vector3 d, float maxDistance, float inflate, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            float t0 = 0f, t1 = maxDistance;
            if (!Slab(o.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(o.z, d.z, min.z, max.z, ref t0, ref t1))
                return false;
            if (o.y - inflate > max.y)
            {
                if (d.y >= 0f)
                    return false;
                t0 = Mathf.Max(t0, (o.y - inflate - max.y) / -d.y);
            }
            if (t0 > t1 || Above(o, d, t0, inflate) <= 0f)
                return false;
            float hit;
            if (Mathf.Abs(d.x) + Mathf.Abs(d.z) < 1e-6f)
            {
                if (d.y >= 0f)
                    return false;
                hit = (o.y - inflate - GroundY(o.x, o.z)) / -d.y;
                if (hit > t1)
                    return false;
            }
            else
            {
                Vector2 cell = ground.CellSize;
                float step = 0.5f * Mathf.Min(cell.x, cell.y);
                float prev = t0;
                hit = -1f;
                while (prev < t1)
                {
                    float next = Mathf.Min(prev + step, t1);
                    if (Above(o, d, next, inflate) <= 0f)
                    {
                        float lo = prev, hi = next;
                        for (int i = 0; i < 20; i++)
                        {
                            float mid = (lo + hi) * 0.5f;
                            if (Above(o, d, mid, inflate) <= 0f)
                                hi = mid;
                            else
                                lo = mid;
                        }
                        hit = hi;
                        break;
                    }
                    prev = next;
                }
                if (hit < 0f)
                    return false;
            }
            t = hit;
            Vector3 p = o + d * t;
            normal = GroundNormal(p.x, p.z);
            return true;
        }

        float Above(Vector3 o, Vector3 d, float t, float inflate)
        {
            Vector3 p = o + d * t;
            return p.y - inflate - GroundY(p.x, p.z);
        }
    }
}
