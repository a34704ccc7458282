// Stand-in for UnityEngine (Unity physics module): Physics queries (ray, sphere and box casts) against
// the enabled colliders of active scene objects, and the fixed-step simulation of rigidbodies with
// collision and trigger messages; the project's layer collision matrix (set by the host, UnityEngine.StandIn.Engine)
// keeps pairs of layers out of the simulation, not out of queries. Not Unity's code; written from the game's calls and Unity's documentation.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        Ignore = 1
    }

    public struct RaycastHit
    {
        Collider m_collider;
        Rigidbody m_body;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_collider = collider;
            m_body = collider.Body();
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Collider collider
        {
            get { return m_collider; }
        }

        public Transform transform
        {
            get
            {
                if (m_body != null)
                    return m_body.transform;
                return m_collider != null ? m_collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        // Unity's default contact offset: bodies this close count as touching.
        const float ContactOffset = 0.01f;

        // Shapes are cached per epoch: a new one starts with every fixed step and every frame, as
        // Unity syncs transforms into physics before a step.
        internal static int s_epoch = 1;
        internal static bool s_dirty = true;
        static int s_frameMark = -1;
        static readonly List<Collider> s_live = new List<Collider>();

        // Broad phase: scene colliders binned by their box into square XZ cells, rebuilt per epoch;
        // colliders spanning many cells (terrains, big volumes) are always candidates.
        const float GridCell = 4f;
        const int MaxBinnedCells = 64;
        static int s_gridEpoch;
        static int s_stamp;
        static readonly Dictionary<long, List<Collider>> s_grid = new Dictionary<long, List<Collider>>();
        static readonly List<Collider> s_unbinned = new List<Collider>();
        static Vector3 s_worldMin, s_worldMax;
        static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

        struct Contact
        {
            internal Collider a, b;
            internal bool trigger;
        }

        // Per layer, the bits of the layers the simulation lets it pass through without contact.
        internal static readonly int[] s_ignoredLayers = new int[32];

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, true);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, true);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction != QueryTriggerInteraction.Ignore);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, true);
        }

        static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, bool triggers)
        {
            List<RaycastHit> hits = Cast(origin, direction, 0f, maxDistance, layerMask, triggers, false);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            // Hits come back sorted nearest first here, and the same holds for SphereCastAll
            // below. Unity gives the results of both in no set order.
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, true, true).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, true, true).ToArray();
        }

        // Sweeps an oriented box; colliders it overlaps at the start are not reported, as in Unity.
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
                return false;
            Sync();
            PhysicsShape box = PhysicsShape.MakeBox(center, orientation, halfExtents);
            Vector3 half = (box.max - box.min) * 0.5f;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in AlongRay(center, d, maxDistance, half))
            {
                if (!Accepts(c, layerMask, true))
                    continue;
                ref PhysicsShape s = ref c.Shape();
                if (s.kind == PhysicsShape.None)
                    continue;
                float t0 = 0f, t1 = best;
                if (!PhysicsShape.Slab(center.x, d.x, s.min.x - half.x, s.max.x + half.x, ref t0, ref t1)
                    || !PhysicsShape.Slab(center.y, d.y, s.min.y - half.y, s.max.y + half.y, ref t0, ref t1)
                    || !PhysicsShape.Slab(center.z, d.z, s.min.z - half.z, s.max.z + half.z, ref t0, ref t1)
                    || !c.Active || PhysicsShape.Overlap(box, s, 0f))
                    continue;
                float t;
                if (Sweep(box, d, t0, t1, s, out t) && t < best)
                {
                    PhysicsShape at = box.Moved(d * t);
                    Vector3 p = s.Closest(at.a);
                    Vector3 n = at.a - p;
                    hitInfo = new RaycastHit(c, p, n.sqrMagnitude > 1e-12f ? n.normalized : -d, t);
                    best = t;
                    found = true;
                }
            }
            return found;
        }

        // Steps by the box's thinnest half extent (its reach along any direction), then bisects the entry.
        static bool Sweep(in PhysicsShape shape, Vector3 d, float t0, float t1, in PhysicsShape other, out float t)
        {
            t = 0f;
            if (float.IsInfinity(t1))
                return false;
            float step = Mathf.Max(Mathf.Max(shape.Thickness, 0.02f), (t1 - t0) / 4096f);
            float prev = t0;
            if (PhysicsShape.Overlap(shape.Moved(d * t0), other, 0f))
            {
                t = t0;
                return true;
            }
            while (prev < t1)
            {
                float next = Mathf.Min(prev + step, t1);
                if (PhysicsShape.Overlap(shape.Moved(d * next), other, 0f))
                {
                    float lo = prev, hi = next;
                    for (int i = 0; i < 20; i++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        if (PhysicsShape.Overlap(shape.Moved(d * mid), other, 0f))
                            hi = mid;
                        else
                            lo = mid;
                    }
                    t = hi;
                    return true;
                }
                prev = next;
            }
            return false;
        }

        // Ray (radius 0) or sphere cast; "all" returns every hit sorted by distance, else only the nearest.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool triggers, bool all)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
                return hits;
            Sync();
            PhysicsShape start = PhysicsShape.MakeSphere(origin, radius);
            float best = maxDistance;
            foreach (Collider c in AlongRay(origin, d, maxDistance, new Vector3(radius, radius, radius)))
            {
                if (!Accepts(c, layerMask, triggers))
                    continue;
                ref PhysicsShape s = ref c.Shape();
                float t0 = 0f, t1 = best;
                if (s.kind == PhysicsShape.None
                    || !PhysicsShape.Slab(origin.x, d.x, s.min.x - radius, s.max.x + radius, ref t0, ref t1)
                    || !PhysicsShape.Slab(origin.y, d.y, s.min.y - radius, s.max.y + radius, ref t0, ref t1)
                    || !PhysicsShape.Slab(origin.z, d.z, s.min.z - radius, s.max.z + radius, ref t0, ref t1)
                    || !c.Active)
                    continue;
                RaycastHit hit;
                float t;
                Vector3 n;
                if (radius > 0f && PhysicsShape.Overlap(start, s, 0f))
                    hit = new RaycastHit(c, Vector3.zero, -d, 0f);
                else if (s.Raycast(origin, d, best, radius, out t, out n) && t <= best)
                    hit = new RaycastHit(c, origin + d * t - n * radius, n, t);
                else
                    continue;
                if (!all)
                {
                    best = hit.distance;
                    hits.Clear();
                }
                hits.Add(hit);
            }
            if (all)
                hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        static bool Accepts(Collider c, int layerMask, bool triggers)
        {
            return c.enabled && (triggers || !c.isTrigger) && (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        // Rebuilds the list of scene colliders when a frame has passed or colliders appeared.
        static void Sync()
        {
            int mark = Time.s_frame;
            if (mark != s_frameMark)
            {
                s_frameMark = mark;
                s_epoch++;
                s_dirty = true;
            }
            if (!s_dirty)
                return;
            s_dirty = false;
            s_gridEpoch = 0;
            s_live.Clear();
            List<Collider> registry = Collider.s_registry;
            int kept = 0;
            for (int i = 0; i < registry.Count; i++)
            {
                Collider c = registry[i];
                if (c == null)
                    continue;
                registry[kept++] = c;
                if (c.gameObject != null && c.gameObject.m_inScene)
                    s_live.Add(c);
            }
            registry.RemoveRange(kept, registry.Count - kept);
        }

        static long CellKey(int x, int z)
        {
            return ((long)x << 32) | (uint)z;
        }

        static void BuildGrid()
        {
            s_gridEpoch = s_epoch;
            foreach (List<Collider> cell in s_grid.Values)
                cell.Clear();
            s_unbinned.Clear();
            s_worldMin = Vector3.positiveInfinity;
            s_worldMax = Vector3.negativeInfinity;
            foreach (Collider c in s_live)
            {
                ref PhysicsShape s = ref c.Shape();
                if (s.kind == PhysicsShape.None)
                    continue;
                s_worldMin = Vector3.Min(s_worldMin, s.min);
                s_worldMax = Vector3.Max(s_worldMax, s.max);
                int x0 = Mathf.FloorToInt(s.min.x / GridCell), x1 = Mathf.FloorToInt(s.max.x / GridCell);
                int z0 = Mathf.FloorToInt(s.min.z / GridCell), z1 = Mathf.FloorToInt(s.max.z / GridCell);
                if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > MaxBinnedCells)
                {
                    s_unbinned.Add(c);
                    continue;
                }
                for (int x = x0; x <= x1; x++)
                {
                    for (int z = z0; z <= z1; z++)
                    {
                        List<Collider> cell;
                        if (!s_grid.TryGetValue(CellKey(x, z), out cell))
                            s_grid[CellKey(x, z)] = cell = new List<Collider>();
                        cell.Add(c);
                    }
                }
            }
        }

        // Scene colliders whose box may meet min..max (each once).
        static List<Collider> Near(Vector3 min, Vector3 max)
        {
            if (s_gridEpoch != s_epoch)
                BuildGrid();
            List<Collider> result = new List<Collider>();
            s_stamp++;
            Collect(s_unbinned, result);
            min = Vector3.Max(min, s_worldMin);
            max = Vector3.Min(max, s_worldMax);
            if (min.x > max.x || min.y > max.y || min.z > max.z)
                return result;
            int x0 = Mathf.FloorToInt(min.x / GridCell), x1 = Mathf.FloorToInt(max.x / GridCell);
            int z0 = Mathf.FloorToInt(min.z / GridCell), z1 = Mathf.FloorToInt(max.z / GridCell);
            if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > s_grid.Count)
            {
                foreach (List<Collider> cell in s_grid.Values)
                    Collect(cell, result);
                return result;
            }
            for (int x = x0; x <= x1; x++)
            {
                for (int z = z0; z <= z1; z++)
                {
                    List<Collider> cell;
                    if (s_grid.TryGetValue(CellKey(x, z), out cell))
                        Collect(cell, result);
                }
            }
            return result;
        }

        static void Collect(List<Collider> cell, List<Collider> result)
        {
            foreach (Collider c in cell)
            {
                if (c.m_stamp != s_stamp)
                {
                    c.m_stamp = s_stamp;
                    result.Add(c);
                }
            }
        }

        // Candidates along a ray or sweep (d normalised) grown by half, clipped to the colliders' extent.
        static List<Collider> AlongRay(Vector3 o, Vector3 d, float maxDistance, Vector3 half)
        {
            if (s_gridEpoch != s_epoch)
                BuildGrid();
            float t0 = 0f, t1 = maxDistance;
            Vector3 lo = s_worldMin - half, hi = s_worldMax + half;
            if (!PhysicsShape.Slab(o.x, d.x, lo.x, hi.x, ref t0, ref t1) || !PhysicsShape.Slab(o.y, d.y, lo.y, hi.y, ref t0, ref t1)
                || !PhysicsShape.Slab(o.z, d.z, lo.z, hi.z, ref t0, ref t1))
                return Near(Vector3.positiveInfinity, Vector3.negativeInfinity);
            Vector3 a = o + d * t0, b = o + d * t1;
            return Near(Vector3.Min(a, b) - half, Vector3.Max(a, b) + half);
        }

        // A collider moved after the grid was built stays a candidate for every query of the epoch.
        static void Unbin(Collider c)
        {
            if (s_gridEpoch != s_epoch)
                return;
            s_unbinned.Add(c);
            s_worldMin = Vector3.Min(s_worldMin, c.m_shape.min);
            s_worldMax = Vector3.Max(s_worldMax, c.m_shape.max);
        }

        // One fixed step: integrate gravity, forces and velocity of non-kinematic bodies, stop them at
        // solid colliders, then send enter/exit messages for the contacts that began or ended.
        internal static void StepSimulation(float dt)
        {
            s_epoch++;
            s_dirty = true;
            Sync();
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Rigidbody> registry = Rigidbody.s_registry;
            int kept = 0;
            for (int i = 0; i < registry.Count; i++)
            {
                Rigidbody rb = registry[i];
                if (rb == null)
                    continue;
                registry[kept++] = rb;
                if (rb.gameObject.activeInHierarchy)
                    bodies.Add(rb);
            }
            registry.RemoveRange(kept, registry.Count - kept);
            if (bodies.Count == 0 && s_contacts.Count == 0)
                return;

            Dictionary<long, Contact> touching = new Dictionary<long, Contact>();
            Dictionary<Rigidbody, List<Collider>> owned = new Dictionary<Rigidbody, List<Collider>>();
            foreach (Rigidbody rb in bodies)
            {
                List<Collider> list = new List<Collider>();
                foreach (Collider c in rb.GetComponentsInChildren<Collider>())
                {
                    if (c.Active && c.Body() == rb)
                        list.Add(c);
                }
                owned[rb] = list;
            }

            List<KeyValuePair<Transform, Vector3>> moves = new List<KeyValuePair<Transform, Vector3>>();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic)
                    continue;
                // Gravity is added to every non-kinematic body here, while Unity skips bodies
                // whose useGravity is off. Forces are used up in the one step they are applied.
                rb.velocity += (gravity + rb.m_force) * dt;
                rb.m_force = Vector3.zero;
                Vector3 done = Move(rb, owned[rb], rb.velocity * dt, touching);
                if (done == Vector3.zero)
                    continue;
                // Only positions change in this step. Bodies never turn, whereas Unity also
                // rotates them by angular velocity and contact torque.
                moves.Add(new KeyValuePair<Transform, Vector3>(rb.transform, rb.transform.position + done));
                foreach (Collider c in owned[rb])
                    Unbin(c);
            }
            moves.Sort((x, y) => Depth(x.Key).CompareTo(Depth(y.Key)));
            foreach (KeyValuePair<Transform, Vector3> move in moves)
                move.Key.position = move.Value;

            foreach (Rigidbody rb in bodies)
            {
                foreach (Collider c in owned[rb])
                {
                    PhysicsShape s = c.Shape();
                    Vector3 margin = new Vector3(ContactOffset, ContactOffset, ContactOffset);
                    foreach (Collider o in Near(s.min - margin, s.max + margin))
                    {
                        if (o == c || !o.enabled || Ignored(c, o))
                            continue;
                        ref PhysicsShape os = ref o.Shape();
                        if (!PhysicsShape.AabbOverlap(s, os, ContactOffset))
                            continue;
                        Rigidbody ob = o.Body();
                        if (ob == rb || !o.Active)
                            continue;
                        bool trigger = c.isTrigger || o.isTrigger;
                        if (!trigger && rb.isKinematic && (ob == null || ob.isKinematic))
                            continue;
                        if (PhysicsShape.Overlap(s, os, trigger ? 0f : ContactOffset))
                            touching[Key(c, o)] = new Contact { a = c, b = o, trigger = trigger };
                    }
                }
            }

            Dictionary<long, Contact> previous = s_contacts;
            s_contacts = touching;
            foreach (KeyValuePair<long, Contact> pair in touching)
            {
                if (!previous.ContainsKey(pair.Key))
                {
                    Contact k = pair.Value;
                    Notify(k.a, k.b, k.trigger ? "OnTriggerEnter" : "OnCollisionEnter", k.trigger);
                    Notify(k.b, k.a, k.trigger ? "OnTriggerEnter" : "OnCollisionEnter", k.trigger);
                }
            }
            // Only trigger contacts get an exit message. Unity also sends OnCollisionExit when a
            // solid contact ends, and OnCollisionStay or OnTriggerStay each step while a contact
            // lasts; this stub sends none of these.
            foreach (KeyValuePair<long, Contact> pair in previous)
            {
                Contact k = pair.Value;
                if (k.trigger && !touching.ContainsKey(pair.Key) && k.a != null && k.b != null && k.a.Active && k.b.Active)
                {
                    Notify(k.a, k.b, "OnTriggerExit", true);
                    Notify(k.b, k.a, "OnTriggerExit", true);
                }
            }
        }

        // Moves the body's colliders along delta in steps no longer than their thickness, noting the
        // triggers they pass through; on reaching a static or kinematic solid collider it stops just
        // before it and loses the velocity into that surface. Returns the distance travelled.
        static Vector3 Move(Rigidbody rb, List<Collider> colliders, Vector3 delta, Dictionary<long, Contact> touching)
        {
            PhysicsShape swept = new PhysicsShape { min = Vector3.positiveInfinity, max = Vector3.negativeInfinity };
            float thickness = float.PositiveInfinity;
            foreach (Collider c in colliders)
            {
                PhysicsShape s = c.Shape();
                swept.min = Vector3.Min(swept.min, Vector3.Min(s.min, s.min + delta));
                swept.max = Vector3.Max(swept.max, Vector3.Max(s.max, s.max + delta));
                thickness = Mathf.Min(thickness, s.Thickness);
            }
            Vector3 margin = new Vector3(ContactOffset, ContactOffset, ContactOffset);
            List<Collider> near = colliders.Count == 0 ? new List<Collider>() : Near(swept.min - margin, swept.max + margin);
            near.RemoveAll(o => !o.Active || !PhysicsShape.AabbOverlap(swept, o.Shape(), ContactOffset) || o.Body() == rb);
            // A solid the body already overlaps (other than the ground) does not stop it: it moves out as Unity's depenetration would let it.
            near.RemoveAll(o => !o.isTrigger && o.m_shape.kind != PhysicsShape.Ground && colliders.Exists(c => !c.isTrigger && PhysicsShape.Overlap(c.Shape(), o.m_shape, 0f)));
            int steps = near.Count == 0 ? 1 : Mathf.Clamp(Mathf.CeilToInt(delta.magnitude / Mathf.Max(thickness, 0.01f)), 1, 64);
            Vector3 done = Vector3.zero;
            for (int k = 1; k <= steps; k++)
            {
                Vector3 next = delta * ((float)k / steps);
                if (!Blocked(colliders, near, next, null))
                {
                    PassTriggers(colliders, near, next, touching);
                    done = next;
                    continue;
                }
                Vector3 lo = done, hi = next;
                for (int i = 0; i < 12; i++)
                {
                    Vector3 mid = (lo + hi) * 0.5f;
                    if (Blocked(colliders, near, mid, null))
                        hi = mid;
                    else
                        lo = mid;
                }
                done = lo;
                List<Vector3> normals = new List<Vector3>();
                Blocked(colliders, near, hi, (c, o, n) =>
                {
                    touching[Key(c, o)] = new Contact { a = c, b = o };
                    normals.Add(n);
                });
                foreach (Vector3 n in normals)
                    rb.velocity -= n * Mathf.Min(0f, Vector3.Dot(rb.velocity, n));
                break;
            }
            foreach (Collider c in colliders)
                c.m_shape = c.Shape().Moved(done);
            return done;
        }

        static bool Blocked(List<Collider> colliders, List<Collider> near, Vector3 offset, System.Action<Collider, Collider, Vector3> report)
        {
            bool blocked = false;
            foreach (Collider c in colliders)
            {
                if (c.isTrigger)
                    continue;
                PhysicsShape s = c.Shape().Moved(offset);
                foreach (Collider o in near)
                {
                    Rigidbody ob = o.Body();
                    // A non-kinematic body never blocks another here, so two simulated bodies pass
                    // through each other and still get OnCollisionEnter. Unity pushes them apart.
                    if (o.isTrigger || ob != null && !ob.isKinematic || Ignored(c, o) || !PhysicsShape.Overlap(s, o.m_shape, 0f))
                        continue;
                    blocked = true;
                    if (report == null)
                        return true;
                    Vector3 centre = s.Center;
                    Vector3 n = o.m_shape.kind == PhysicsShape.Ground ? o.m_shape.GroundNormal(centre.x, centre.z) : centre - o.m_shape.Closest(centre);
                    report(c, o, n.sqrMagnitude > 1e-12f ? n.normalized : Vector3.up);
                }
            }
            return blocked;
        }

        static void PassTriggers(List<Collider> colliders, List<Collider> near, Vector3 offset, Dictionary<long, Contact> touching)
        {
            foreach (Collider c in colliders)
            {
                PhysicsShape s = c.Shape().Moved(offset);
                foreach (Collider o in near)
                {
                    if ((c.isTrigger || o.isTrigger) && !Ignored(c, o) && PhysicsShape.Overlap(s, o.m_shape, 0f))
                        touching[Key(c, o)] = new Contact { a = c, b = o, trigger = true };
                }
            }
        }

        static bool Ignored(Collider a, Collider b)
        {
            return (s_ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0;
        }

        static long Key(Collider a, Collider b)
        {
            int lo = Mathf.Min(a.m_id, b.m_id), hi = Mathf.Max(a.m_id, b.m_id);
            return ((long)lo << 32) | (uint)hi;
        }

        static int Depth(Transform t)
        {
            int depth = 0;
            for (Transform p = t.parent; p != null; p = p.parent)
                depth++;
            return depth;
        }

        // Unity sends the message to the collider's object and to its rigidbody's object.
        static void Notify(Collider self, Collider other, string message, bool trigger)
        {
            if (self == null || other == null)
                return;
            object arg = trigger ? (object)other : new Collision(other, other.Body());
            GameObject go = self.gameObject;
            go.SendUnityMessage(message, arg);
            Rigidbody rb = self.Body();
            if (rb != null && rb.gameObject != go)
                rb.gameObject.SendUnityMessage(message, arg);
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        // The project's physics settings: colliders on these two layers never touch in the simulation.
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            Physics.s_ignoredLayers[layer1] |= 1 << layer2;
            Physics.s_ignoredLayers[layer2] |= 1 << layer1;
        }
    }
}
