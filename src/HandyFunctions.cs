/*
 * Static geometry, drawing and scene helpers for a Unity game that plays mostly on the XZ ground
 * plane. Many methods turn 3D points into 2D by reading (x, z) as (x, y) and turn the results
 * back. The same math recurs across groups: line and segment intersections, lead-targeting
 * quadratics, circle and box tests, tower placement from adjoining walls, and A* Pathfinding graph
 * queries. The class has no fields, so it keeps no state. The global state it touches is
 * Gizmos.color, RenderTexture.active and AstarPath.active. The intersection helpers also draw
 * debug lines every time they run.
 */
using Pathfinding;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


using Unity.Mathematics;
using Unity.Burst;
using Unity.Jobs;
using Unity.Collections;

/// <summary>
/// Every member except the private CopyComponent and the nested Axis enum is static, so callers use
/// HandyFunctions.Member without an instance.
/// </summary>
public class HandyFunctions
{
    /// <summary>
    /// Projects pnt onto the infinite line through a and b by dotting pnt - a with the unit
    /// direction. With segmentCheck, that distance is divided by |b - a| and clamped to the ends.
    /// Example: a=(0,0), b=(2,0), pnt=(3,1) gives distOnLine 3 and result (3,0); with segmentCheck,
    /// 3/2 = 1.5 &gt; 1, so b=(2,0) is returned. If a equals b, the direction normalizes to zero
    /// and the ratio is NaN, which fails both tests, so a is returned.
    /// </summary>
    public static Vector2 NearestPointOnLine(Vector2 a, Vector2 b, Vector2 pnt, bool segmentCheck= false, bool drawDots = false)
    {
        Vector2 aToB = b - a;
        Vector2 unitAToB = aToB.normalized;
        float distOnLine = Vector2.Dot(pnt - a, unitAToB);
        
        Vector2 result = a + unitAToB * distOnLine;
        //segmentCheck
        if (segmentCheck)
        {
            float distOnLineNormalized = distOnLine / aToB.magnitude;
            if (distOnLineNormalized < 0) result = a;
            if (distOnLineNormalized > 1) result = b;
        }
 
        return result;
    }

    /// <summary>
    /// Same projection and clamping as the Vector2 overload, done in full 3D, including returning a
    /// when a equals b.
    /// </summary>
    public static Vector3 NearestPointOnLine(Vector3 a, Vector3 b, Vector3 pnt, bool segmentCheck = false, bool drawDots = false)
    {
        Vector3 aToB = b - a;
        Vector3 unitAToB = aToB.normalized;
        float distOnLine = Vector3.Dot(pnt - a, unitAToB);

        Vector3 result = a + unitAToB * distOnLine;
        //segmentCheck
        if (segmentCheck)
        {
            float distOnLineNormalized = distOnLine / aToB.magnitude;
            if (distOnLineNormalized < 0) result = a;
            if (distOnLineNormalized > 1) result = b;
        }

        return result;
    }

    /// <summary>
    /// Rise over run. Equal x values give +/- infinity, or NaN when the points coincide;
    /// LinesIntersection tells vertical lines apart by that infinity.
    /// </summary>
    public static float LineSlope(Vector2 A, Vector2 B)
    {
        return (B.y - A.y) / (B.x - A.x);
    }

    /// <summary>
    /// Intersects the two infinite lines as projected onto XZ, then moves the 2D y into z and sets
    /// y to 0. The returned point lies on the ground plane whatever the input heights.
    /// </summary>
    public static Vector3 LinesIntersectionFrom3D(Vector3 A1, Vector3 A2, Vector3 B1, Vector3 B2, bool debugInfo3D = false)
    {
        Vector3 result = LinesIntersection(new Vector2(A1.x, A1.z), new Vector2(A2.x, A2.z), new Vector2(B1.x, B1.z), new Vector2(B2.x, B2.z),debugInfo3D);
        result.z = result.y;
        result.y = 0;
        return result;

    }

    /// <summary>
    /// Parametric segment-segment test: s is the position along p1→p2 and v the position along
    /// p3→p4, and both lie in [0,1] only when the crossing is inside both segments. Example:
    /// p1=(0,0), p2=(2,0), p3=(1,-1), p4=(1,1) gives d=-4, t=-2, u=-2, so s=v=0.5 and the point is
    /// (1,0).
    /// </summary>
    public static Vector2 LinesIntersectionOnlyInLine(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        var d = ((p1.x - p2.x) * (p4.y - p3.y)) - ((p1.y - p2.y) * (p4.x - p3.x));
        var t = ((p1.x - p3.x) * (p4.y - p3.y)) - ((p1.y - p3.y) * (p4.x - p3.x));
        var u = ((p1.x - p2.x) * (p1.y - p3.y)) - ((p1.y - p2.y) * (p1.x - p3.x));
        // Terms smaller than 0.001 in magnitude are snapped to zero. For parallel segments d
        // becomes 0, so s and v turn into infinity or NaN and fail the range test below.
        d = Mathf.Abs(d) < 0.001f ? 0 : d;
        t = Mathf.Abs(t) < 0.001f ? 0 : t;
        u = Mathf.Abs(u) < 0.001f ? 0 : u;
        var s = t / d;
        var v = u / d;
        if (s >= 0 && s <= 1 && v >= 0 && v <= 1)
        {
            var x = p1.x + s * (p2.x - p1.x);
            var y = p1.y + s * (p2.y - p1.y);
            return new Vector2(x, y);
        }
        // NaN in both coordinates is the "no crossing" signal that the bool overload checks.
        return new Vector2(Mathf.NaN, Mathf.NaN);
    }

    /// <summary>
    /// Returns false exactly when x is NaN; intersection still receives the NaN vector in that
    /// case.
    /// </summary>
    public static bool LinesIntersectionOnlyInLine(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersection)
    {
        intersection = LinesIntersectionOnlyInLine(p1, p2, p3, p4);
        if (float.IsNaN(intersection.x))
            return false;
        return true;
    }
        

    /// <summary>
    /// Intersects two infinite lines in slope form y = m(x - x0) + y0, with a separate branch when
    /// exactly one line is vertical. Equal slopes, including two infinities of the same sign, give
    /// NaN coordinates. Each call also draws both lines as 20-unit magenta rays from their first
    /// points.
    /// </summary>
    public static Vector2 LinesIntersection(Vector2 A1, Vector2 A2, Vector2 B1, Vector2 B2, bool debugInfo3D = false)
    {
        // The rays are built in 2D and then swapped into XZ, so they line up with points returned
        // by LinesIntersectionFrom3D.
        if (debugInfo3D)
        {
            Vector3 A1_ = A1;
            Vector3 A2_ = (A2 - A1).normalized* 20 + A1;
            A1_.z = A1_.y;
            A1_.y = 0;
            A2_.z = A2_.y;
            A2_.y = 0;
            Debug.DrawLine(A1_, A2_, Color.magenta);

            Vector3 B1_ = B1;
            Vector3 B2_ = (B2 - B1).normalized * 20 + B1;
            B1_.z = B1_.y;
            B1_.y = 0;
            B2_.z = B2_.y;
            B2_.y = 0;
            Debug.DrawLine(B1_, B2_, Color.magenta);
        }
        else
        {
            Debug.DrawLine(A1, (A2 - A1).normalized * 20 + A1, Color.magenta);
            Debug.DrawLine(B1, (B2 - B1).normalized * 20 + B1, Color.magenta);
        }


        // Only x and y are set; the implicit Vector3-to-Vector2 conversion on return drops z.
        Vector3 out_point = Vector2.zero;
        float m1 = LineSlope(A1, A2);
        float m2 = LineSlope(B1, B2);
        if (m1 == m2)//parallel lines
        {
            out_point.x = Mathf.NaN;
            out_point.y = Mathf.NaN;
        }
        else if (float.IsInfinity(m1) && !float.IsInfinity(m2))
        {
            out_point.x = A1.x;
            out_point.y = (A1.x - B1.x) * m2 + B1.y;
        }
        else if (float.IsInfinity(m2) && !float.IsInfinity(m1))
        {
            out_point.x = B1.x;
            out_point.y = (B1.x - A1.x) * m1 + A1.y;
        }
        else
        {
            // Solves m1(x - A1.x) + A1.y = m2(x - B1.x) + B1.y for x. Example: A through
            // (0,0),(1,1) has m1=1 and B through (0,2),(1,1) has m2=-1, so x = 2/2 = 1 and y =
            // -1·1 + 2 = 1.
            out_point.x = (m1 * A1.x - m2 * B1.x + B1.y - A1.y) / (m1 - m2);
            out_point.y = m2 * (out_point.x - B1.x) + B1.y;
        }
        return out_point;
    }

    /// <summary>
    /// Evaluates the line through A and B at X and marks (X, y) with a small white circle in the XY
    /// plane; a vertical line gives an infinite or NaN y.
    /// </summary>
    public static void DrawY(Vector2 A, Vector2 B, float X)
    {
        float m = (B.y - A.y) / (B.x - A.x);
        float y = (m * (X - A.x)) + A.y;
        DrawCircle(new Vector3(X, y), 0.2f, 10, Color.white);


    }

    /// <summary>
    /// Draws segments chords around pos, each visible for 10 seconds; with segments = 0 the step is
    /// infinite and the loop draws nothing. With twoD false, each point's y moves into z, so pos is
    /// read as an (x, y) centre laid flat on XZ and pos.z is discarded.
    /// </summary>
    public static void DrawCircle(Vector3 pos, float radius, int segments, Color color,  bool twoD = true)
    {
        float angle = 0f;
        float angleStep = 2 * Mathf.PI / segments;
        for (int i = 0; i < segments; i++)
        {
            Vector3 pos1 = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius + pos;
            Vector3 pos2 = new Vector3(Mathf.Cos(angle + angleStep), Mathf.Sin(angle + angleStep), 0) * radius + pos;

            if(!twoD)
            {
                pos1.z = pos1.y;
                pos1.y = 0;

                pos2.z = pos2.y;
                pos2.y = 0;
            }

            Debug.DrawLine(pos1, pos2, color,10f);
            angle += angleStep;
        }
    }
    /// <summary>
    /// Draws each chord twice: once in XY around pos, and once flattened onto XZ with the y offset
    /// moved into z, which leaves pos.z out of the second copy. time is the Debug.DrawLine
    /// duration, and 0 lasts a single frame.
    /// </summary>
    public static void Draw2Circle(Vector3 pos, float radius, int segments, Color color, float time = 0f)
    {
        float angle = 0f;
        float angleStep = 2 * Mathf.PI / segments;
        for (int i = 0; i < segments; i++)
        {
            Vector3 pos1 = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius + pos;
            Vector3 pos2 = new Vector3(Mathf.Cos(angle + angleStep), Mathf.Sin(angle + angleStep), 0) * radius + pos;

            Debug.DrawLine(pos1, pos2, color, time);
            Vector3 testPos1 = new Vector3(pos1.x, 0, pos1.y);
            Vector3 testPos2 = new Vector3(pos2.x, 0, pos2.y);
            Debug.DrawLine(testPos1, testPos2, color, time);
            angle += angleStep;
        }
    }
    /// <summary>
    /// Gizmos only draw when called from OnDrawGizmos or OnDrawGizmosSelected. Gizmos.color stays
    /// set to color after this returns.
    /// </summary>
    public static void DrawGizmoCircle(Vector3 pos, float radius, int segments, Color color)
    {
        float angle = 0f;
        float angleStep = 2 * Mathf.PI / segments;
        Gizmos.color = color;
        for (int i = 0; i < segments; i ++)
        {
            Vector3 pos1 = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius + pos;
            Vector3 pos2 = new Vector3(Mathf.Cos(angle + angleStep), Mathf.Sin(angle + angleStep), 0) * radius + pos;
            Gizmos.DrawLine(pos1, pos2);
            angle += angleStep;
        }
    }

    /// <summary>
    /// Signed angle in degrees from vec1 to vec2, in [-180, 180]. Vector2.Angle is unsigned, so the
    /// sign comes from dotting vec2 with vec1 turned 90° counter-clockwise (-y, x). Example:
    /// vec1=(1,0) with vec2=(0,1) gives 90, and with vec2=(0,-1) gives -90.
    /// </summary>
    public static float AngleBetweenVector(Vector2 vec1, Vector2 vec2)
    {
        float sign = (Vector2.Dot(new Vector2(-vec1.y, vec1.x), vec2) < 0) ? -1.0f : 1.0f;
        return Vector2.Angle(vec1, vec2) * sign;
    }

    /// <summary>
    /// Signed angle between the XZ projections, with height ignored; x is the first axis and z the
    /// second.
    /// </summary>
    public static float AngleBetweenVector3(Vector3 vec1, Vector3 vec2)
    {
        return AngleBetweenVector(new Vector2(vec1.x, vec1.z), new Vector2(vec2.x, vec2.z));
    }

    /// <summary>
    /// Horizontal distance; y differences do not count.
    /// </summary>
    public static float Distance2BetweenVector3(Vector3 vec1, Vector3 vec2)
    {
        return Vector2.Distance(new Vector2(vec1.x, vec1.z), new Vector2(vec2.x, vec2.z));
    }

    /// <summary>
    /// Horizontal direction from 'from' to 'to'. It is not normalized, so its length is the XZ
    /// distance.
    /// </summary>
    public static Vector3 AimFromVector3(Vector3 to, Vector3 from)
    {
        Vector3 aim = to - from;
        aim.y = 0;
        return aim;
    }

    // Sets Alpha of sprites
    public static void SetAlphaRecursevly(GameObject obj, float alpha)
    {
        // Keeps the sprite's RGB and replaces only alpha. Objects without a SpriteRenderer are
        // skipped but their children are still visited.
        SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.color = new Color(sr.color.r,sr.color.g,sr.color.b,alpha);
            
        }

     
        // Enumerating a Transform lists all direct children, inactive ones too, so the walk covers
        // the whole hierarchy below obj.
        foreach (Transform child in obj.transform)
        {
            SetAlphaRecursevly(child.gameObject, alpha);
        }
    }

    /// <summary>
    /// Moves every SpriteRenderer under obj to the named sorting layer. layerOffset is added only
    /// on obj itself, because the recursive call omits it; descendants get the default 0 and keep
    /// their sortingOrder.
    /// </summary>
    public static void SetSortingLayerRecursively(GameObject obj, string name, int layerOffset = 0)
    {
        SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.sortingOrder += layerOffset;
            sr.sortingLayerName = name;
        }

        Transform t = obj.transform;
        int childCount = t.childCount;
        for (int i = 0; i < childCount; i++)
            SetSortingLayerRecursively(t.GetChild(i).gameObject, name);
    }

    /// <summary>
    /// Sets the loop flag on each ParticleSystem in obj and its descendants, passing over objects
    /// without one.
    /// </summary>
    public static void ParticleSystemLoopRecursevly(GameObject obj, bool val)
    {
        ParticleSystem sr = obj.GetComponent<ParticleSystem>();
        if (sr != null)
        {
            sr.loop = val;

        }


        Transform t = obj.transform;
        int childCount = t.childCount;
        for (int i = 0; i < childCount; i++)
            ParticleSystemLoopRecursevly(t.GetChild(i).gameObject, val);
    }

    /// <summary>
    /// A null or destroyed source fails Unity's bool check, and nothing plays. The random pitch in
    /// [0.9, 1.1] is written to the AudioSource itself, so it stays in effect for later sounds
    /// until changed.
    /// </summary>
    public static void PlayOneShotWithRandom(AudioSource source, AudioClip clip, float volume, bool randomPitch = true)
    {
        if (source)
        {
            if(randomPitch)
                source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            source.PlayOneShot(clip, volume);
        }
    }

    public static void SetMeshRendererSortingOrder(MeshRenderer renderer, string layer, int order)
    {
        renderer.sortingLayerName = layer;
        renderer.sortingOrder = order;
    }

    /// <summary>
    /// Stops each ParticleSystem found while walking the hierarchy depth-first. Stop with default
    /// arguments also acts on child systems, so nested systems can be reached twice.
    /// </summary>
    public static void StopPS(GameObject particleSystem)
    {
        ParticleSystem ps = particleSystem.GetComponent<ParticleSystem>();
        if (ps)
        {
            ps.Stop();
        }
        for (int i = 0; i < particleSystem.transform.childCount; i++)
        {
            StopPS(particleSystem.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Lead targeting: finds when an arrow of speed arrowSpeed meets a target moving at constant
    /// targetSpeed, from |direction + v·t| = s·t. Expanding gives A t² + B t + C = 0 with A = |v|²
    /// - s², B = 2 v·d and C = |d|². direction is flattened, but targetSpeed keeps its y. The
    /// chosen root goes to time, and the aim spot is where the target will be then.
    /// </summary>
    public static Vector3 GetAimSpot(Vector3 targetPosition, Vector3 targetSpeed,
                                        Vector3 archerPosition, float  arrowSpeed, out float time)
    {
        Vector3 direction = targetPosition - archerPosition;
        direction.y = 0;




        float A = Vector3.Dot(targetSpeed, targetSpeed) - arrowSpeed * arrowSpeed;
        float B = 2 * Vector3.Dot(targetSpeed, direction);
        float C = Vector3.Dot(direction, direction);

        // T1 is the vertex and root the half-width, divided by 2A. A negative discriminant makes
        // root NaN, which then flows into time and the aim spot; A = 0 (equal speeds) divides by
        // zero.
        float T1 = - B / (2 * A);
        float root = (float) Math.Sqrt(B * B - 4 * A * C) / (2 * A);
        float T2 = T1 - root;
        float T3 = T1 + root;
        // T3 is used only when it is positive and smaller than T2; otherwise T2 is used. Example:
        // d=(10,0,0), v=0, s=10 gives A=-100, B=0, C=100, so T1=0 and root=200/-200=-1. That makes
        // T2=1 and T3=-1, so time=1 and the aim spot is the target itself.
        if (T2 > T3 && T3>0)
        {
            time = T3;
        }
        else
        {
            time = T2;
        }

        Vector3 aimSpot = new Vector3(targetPosition.x, targetPosition.y, targetPosition.z)
            + targetSpeed * time;

        return aimSpot;

    }



    /// <summary>
    /// XZ-only variant with a = |v_xz|² - s² and c = |d_xz|². b is 2·|v_xz|·|d_xz|, a product of
    /// lengths rather than a dot product, so the target's heading relative to the archer does not
    /// enter the equation.
    /// </summary>
    public static Vector3 GetMyAimSpot(Vector3 targetPosition, Vector3 targetSpeed,
                                        Vector3 archerPosition, float arrowSpeed)
    {
        
        Vector3 direction = targetPosition - archerPosition;
        direction.y = 0;


        float a = (targetSpeed.x * targetSpeed.x + targetSpeed.z * targetSpeed.z) - (arrowSpeed * arrowSpeed);
        float b = 2 * Mathf.Sqrt((targetSpeed.x * targetSpeed.x + targetSpeed.z * targetSpeed.z) *
                                    ((direction.x * direction.x + direction.z * direction.z)));
        float c = (direction.x * direction.x + direction.z * direction.z);

        // Math.Sqrt of a negative discriminant is NaN, which fails both tests below. answer then
        // stays 0, and the current target position is returned.
        float root = (float) Math.Sqrt((b * b) - (4 * a * c));

      

        float answer = 0;
        if(root  == 0)
        {
            answer = -b / (2 * a); 
        }
        //if there is any SOLUTION
        else if (root > 0)
        {
            // Of two roots the larger is used. Example: v=0, |d|=10, s=10 gives a=-100, b=0,
            // root=200, so the roots are -1 and 1 and answer=1.
            float answer1 = (-b + root) / (2 * a);
            float answer2 = (-b - root) / (2 * a);
            answer = Mathf.Max(answer1, answer2);
        }

        Vector3 aimSpot = targetPosition + targetSpeed * answer;
 
        return aimSpot;
    }

    public static Vector3 GetMyAimSpot2(Vector3 targetPosition, Vector3 targetSpeed,
                                       Vector3 archerPosition, float arrowSpeed)
    {
        Vector3 direction = targetPosition - archerPosition;
        direction.y = 0;

        // Treats the approach as one-dimensional, t = |d_xz| / (s - |v_xz|), with no account of
        // heading. Example: distance 10, target speed 2 and arrow speed 12 give t = -10/(2-12) =
        // 1. When |v_xz| equals arrowSpeed, t is infinite, or NaN at zero distance.
        float resultSped = (Mathf.Sqrt((targetSpeed.x * targetSpeed.x + targetSpeed.z * targetSpeed.z))) - arrowSpeed;

        float t = -Mathf.Sqrt((direction.x * direction.x + direction.z * direction.z)) / resultSped;



        Vector3 aimSpot = targetPosition + targetSpeed * t;



        return aimSpot;
    }

    /// <summary>
    /// Squared distance over x and y only, so z is left out, unlike DistanceSqr3D. Comparing
    /// squared values avoids a square root.
    /// </summary>
    public static float DistanceSqr(Vector3 A, Vector3 B)
    {
        Vector3 v = A - B;
        return (v.x * v.x + v.y * v.y);
    }

    public static float DistanceSqr3D(Vector3 A, Vector3 B)
    {
        Vector3 v = A - B;
        return (v.x * v.x + v.y * v.y + v.z * v.z);
    }

    public static void SetLayerRecursively(GameObject obj, string name)
    {
        // NameToLayer returns -1 for a name that is not defined among the project's layers.
        obj.gameObject.layer = LayerMask.NameToLayer(name);

        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, name);

        }
    }

    /// <summary>
    /// Cos and Sin take degrees and convert them to radians by × π / 180. Example: Cos(60) ≈ 0.5.
    /// </summary>
    public static float Cos(float angle)
    {
        return Mathf.Cos((angle * Mathf.PI) / 180);
    }

    public static float Sin(float angle)
    {
        return Mathf.Sin((angle * Mathf.PI) / 180);
    }


    /// <summary>
    /// Lets the box intersection loop pick a Vector3 component by value.
    /// </summary>
    public enum Axis
    {
        X, Y, Z
    }

    public static float GetCoordinate(Vector3 point, Axis axis)
    {
        switch(axis)
        {
            case Axis.X:
                return point.x;
            case Axis.Y:
                return point.y;
            case Axis.Z:
                return point.z;
            default:
                // Reached only for values outside X, Y and Z, such as an integer cast to Axis.
                throw new ArgumentException();
        }
    }

    /// <summary>
    /// Slab method. Along each axis, the segment line crosses the box's min and max planes at t =
    /// (plane - begin) / direction, and it lies inside the box between the largest entry and the
    /// smallest exit. Only entry and exit values in [0,1] become points, so the list holds 0, 1 or
    /// 2 positions. With only2D the Y slab is skipped, so the test uses the XZ footprint as if the
    /// box were infinitely tall.
    /// </summary>
    public static List<Vector3> IntersectionOfLineSegmentWithAxisAlignedBox(Vector3 segmentBegin, Vector3 segmentEnd, Vector3 boxCenter, Vector3 boxSize, bool only2D = false)
    {
        var direction = segmentEnd - segmentBegin;

        Vector3 returnVec = new Vector3(boxSize.x, boxSize.y, boxSize.z);


        Vector3 cornerMin = boxCenter - returnVec / 2;
        Vector3 cornerMax = boxCenter + returnVec / 2;

        
        Vector3 relativeMin = cornerMin - segmentBegin;
        Vector3 relativeMax = cornerMax - segmentBegin;

        // The widest possible interval, so the first axis tested sets both bounds.
        float currEntry = float.MinValue;
        float currExit = float.MaxValue;

        List<Vector3> entryExitIntersections = new List<Vector3>();

        List<Axis> axisArray = new List<Axis>();
        axisArray.Add(Axis.X);
        if (!only2D)
        {
            axisArray.Add(Axis.Y);
        }
        axisArray.Add(Axis.Z);


        foreach (Axis axis in axisArray)
        {
            // A segment parallel to this slab never crosses its planes. It misses the box unless
            // its start lies between them, that is relativeMin <= 0 <= relativeMax.
            if (GetCoordinate(direction, axis) == 0)
            {
                if (GetCoordinate(relativeMin, axis) > 0 || GetCoordinate(relativeMax, axis) < 0)
                    return entryExitIntersections;
                

                continue;
            }

            // Example: begin (-2,0,0), end (2,0,0), box at the origin of size 2 gives direction x
            // 4, relativeMin x 1 and relativeMax x 3. That is entry 0.25 and exit 0.75, so the
            // points are (-1,0,0) and (1,0,0); Y and Z are parallel and pass.
            var intersectMinPlane = GetCoordinate(relativeMin, axis) / GetCoordinate(direction, axis);
            var intersectMaxPlane = GetCoordinate(relativeMax, axis) / GetCoordinate(direction, axis);

            var entryPlane = Math.Min(intersectMinPlane, intersectMaxPlane);
            var exitPlane = Math.Max(intersectMinPlane, intersectMaxPlane);

            if (entryPlane > currEntry)
            {
                currEntry = entryPlane;
            }

            if (exitPlane < currExit)
            {
                currExit = exitPlane;
            }

            if (currEntry > currExit)
                return entryExitIntersections;//No intersection

            if (currExit < 0)
                return entryExitIntersections;//Box behind line
        }

        // A negative currEntry means segmentBegin is already inside, and then only the exit is
        // reported. A segment wholly inside the box has entry < 0 and exit > 1, so its list is
        // empty, the same as a miss.
        if (currEntry >= 0 && currEntry <= 1)
        {
            entryExitIntersections.Add(segmentBegin + direction * currEntry);
        }


        if (currExit >= 0 && currExit <= 1)
        {
            entryExitIntersections.Add(segmentBegin + direction * currExit);
        }
        // With two hits, the debug draw shows segmentBegin→entry in red, segmentEnd→exit in blue
        // and the box in white, each for one frame.
        if (entryExitIntersections.Count > 1)
        {
            Debug.DrawLine(segmentBegin, entryExitIntersections[0], Color.red, 0);
            Debug.DrawLine(segmentEnd, entryExitIntersections[1], Color.blue, 0);

            DrawBox(boxCenter, boxSize, Color.white, 0);
        }
        return entryExitIntersections;
    }

    /// <summary>
    /// Draws the 12 edges of an axis-aligned box: four around the bottom face (minimum y), four
    /// around the top and four verticals. bottomA is the minimum corner, and B, C and D go around
    /// the face through x and z.
    /// </summary>
    public static void DrawBox(Vector3 boxCenter, Vector3 boxSize, Color color, float time)
    {
        var bottomA = boxCenter - boxSize / 2;
        var bottomB = bottomA + new Vector3(boxSize.x, 0, 0);
        var bottomC = bottomA + new Vector3(boxSize.x, 0, boxSize.z);
        var bottomD = bottomA + new Vector3(0, 0, boxSize.z);

        var topA = bottomA + new Vector3(0, boxSize.y, 0);
        var topB = bottomB + new Vector3(0, boxSize.y, 0);
        var topC = bottomC + new Vector3(0, boxSize.y, 0);
        var topD = bottomD + new Vector3(0, boxSize.y, 0);

        Debug.DrawLine(bottomA, bottomB, color, time);
        Debug.DrawLine(bottomB, bottomC, color, time);
        Debug.DrawLine(bottomC, bottomD, color, time);
        Debug.DrawLine(bottomD, bottomA, color, time);
                       
        Debug.DrawLine(topA, topB, color, time);
        Debug.DrawLine(topB, topC, color, time);
        Debug.DrawLine(topC, topD, color, time);
        Debug.DrawLine(topD, topA, color, time);
                       
        Debug.DrawLine(bottomA, topA, color, time);
        Debug.DrawLine(bottomB, topB, color, time);
        Debug.DrawLine(bottomC, topC, color, time);
        Debug.DrawLine(bottomD, topD, color, time);
    }

    /// <summary>
    /// Elevation of vector above the horizontal plane, in degrees. Horizontal length and height are
    /// normalized into (cos, sin); Acos gives 0..90 because cos ≥ 0, and the sign of the height
    /// chooses up or down. Example: (1,1,0) gives 45 and (0,-2,0) gives -90. A zero vector
    /// normalizes to (0,0), and Mathf.Sign(0) is 1, so it returns 90.
    /// </summary>
    public static float GetYAngle(Vector3 vector)
    {
        Vector2 xzVector = new Vector2(vector.x, vector.z);

        Vector2 vec2 = new Vector2(xzVector.magnitude, vector.y);

        vec2.Normalize();

        float angleToVertical = Mathf.Acos(vec2.x) * 180 / Mathf.PI;

        return angleToVertical * Mathf.Sign(vec2.y);
    }

    /// <summary>
    /// World z becomes the 2D y; XYtoXYZ reverses this and places the 2D point at height y.
    /// </summary>
    public static Vector2 XYZtoXY(Vector3 vec)
    {
        return new Vector2(vec.x, vec.z);
    }
    public static Vector3 XYtoXYZ(Vector2 vec, float y = 0)
    {
        return new Vector3(vec.x, y, vec.y);
    }

    /// <summary>
    /// Circle against a rectangle centred at rectPos with full size rectSize. Abs folds the offset
    /// into one quadrant, leaving one corner to test. A centre too far out on either axis means no
    /// overlap. A centre within the half-extent on one axis (and already in reach on the other)
    /// means overlap. Otherwise the circle must reach the corner. Example: size (2,2), radius 1 at
    /// (1.6,1.6) gives 0.36 + 0.36 = 0.72 ≤ 1, so true.
    /// </summary>
    public static bool CircleWithRectIntersection(Vector2 circlePos, float radius, Vector2 rectPos, Vector2 rectSize)
    {
        Vector2 absPos;
        absPos.x = Mathf.Abs(circlePos.x - rectPos.x);
        absPos.y = Mathf.Abs(circlePos.y - rectPos.y);

       
        if (absPos.x > (rectSize.x / 2 + radius)) { return false; }
        if (absPos.y > (rectSize.y / 2 + radius)) { return false; }

        if (absPos.x <= (rectSize.x / 2)) { return true; }
        if (absPos.y <= (rectSize.y / 2)) { return true; }


        return Mathf.Pow((absPos.x - rectSize.x / 2), 2) + Mathf.Pow(absPos.y - rectSize.y / 2, 2) <= (radius * radius);
    }


    /// <summary>
    /// Adds a component of original's runtime type to destination and copies every field that
    /// Type.GetFields returns, which are the public ones, static ones included. Properties and
    /// private fields are not copied. The method is private and not static, so it needs an instance
    /// to call.
    /// </summary>
    Component CopyComponent(Component original, GameObject destination)
    {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // Copied fields can be restricted with BindingFlags
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy;
    }

    /// <summary>
    /// Looks for a free wall position near the agent among the entries before the agent's current
    /// one in pathToEnemy. If the agent already stands within 0.35 of its current position (with
    /// doMinRadiusCheck set), it returns null at once. With doMinRadiusCheck false, it returns null
    /// in every case.
    /// </summary>
    public static CharacterWallPosition GetClosestOnWallPosition(List<KeyValuePair<float, CharacterWallPosition>> pathToEnemy, Vector3 agentPos, CharacterWallPosition agentOnWallPosition, bool doMinRadiusCheck)
    {
        if (agentOnWallPosition != null && doMinRadiusCheck && Vector3.Distance(agentPos, agentOnWallPosition.position) < 0.35f)
            return null;
        // A KeyValuePair that is not found has a null Value, which the next check treats as "not
        // in the list".
        var closer = pathToEnemy.Find(x => x.Value == agentOnWallPosition);

        //find index of closest
        int indexOfClosest = pathToEnemy.Count - 1;
        // Found: the scan starts one entry before it, so a match at index 0 scans nothing. Not
        // found: the scan covers the whole list, and an empty list gives -1 and null.
        if (closer.Value != null)
        {
            indexOfClosest = pathToEnemy.IndexOf(closer) - 1;
        }

        CharacterWallPosition min = null;
        float minDist = -1;
        
        // Walks toward the start of the list and keeps the nearest unoccupied position; minDist =
        // -1 marks that none has been seen yet.
        for(int i = indexOfClosest;i >=0;i--)
        {
            var path = pathToEnemy[i];
            if (!path.Value.occupied)
            {
                var dist = Vector3.Distance(path.Value.position, agentPos);
                if (dist < minDist || minDist == -1)
                {
                    min = path.Value;
                    minDist = dist;
                }
            }
        }
        // The nearest free position is returned only when it is closer than 0.35.
        if(minDist != -1 && minDist < 0.35f && doMinRadiusCheck)
        {
            return min;
        }
        return null;
    }

    /// <summary>
    /// Counts where the infinite line through point1 and point2 meets the circle in XZ, with y
    /// ignored. Substituting point1 + t·(dx, dy) into |P - center|² = r² gives A t² + B t + C = 0,
    /// and the discriminant's sign gives 0, 1 or 2. Roots are not limited to [0,1], so hits beyond
    /// the ends count. Example: centre at the origin, r=1, line (-2,0,0)→(2,0,0) gives A=16, B=-16,
    /// C=3, det=64, so 2.
    /// </summary>
    public static int FindLineCircleIntersections(float3 center, float radius, float3 point1, float3 point2)
    {
        float dx, dy, A, B, C, det;

        dx = point2.x - point1.x;
        dy = point2.z - point1.z;

        A = dx * dx + dy * dy;
        B = 2 * (dx * (point1.x - center.x) + dy * (point1.z - center.z));
        C = (point1.x - center.x) * (point1.x - center.x) +
            (point1.z - center.z) * (point1.z - center.z) -
            radius * radius;
        det = B * B - 4 * A * C;
        if ((A <= 0.0000001) || (det < 0))
            return 0;
        if (det == 0)
            return 1;
        return 2;
    }

    /// <summary>
    /// Check if the circle with center circleCenter, radius circleRadius has any common points
    /// with segment [linePoint0, linePoint1]
    /// This does not consider the case of a circle and segment touching/intersecting at multiple points.
    /// segment line-circle collision
    /// </summary>
    public static bool IsCircleInsideLineSegment(float3 linePoint0, float3 linePoint1, float3 circleCenter, float circleRadius)
    {
        //We can make this accurate in the case of circle + point inside segment by 
        //using the normal formula. Think that's unneeded.
        //Also handles case where the circle is entirely within the segment,
        //so that you can't solve with the quadratic formula.
        if (math.length(circleCenter - linePoint0) < circleRadius || math.length(circleCenter - linePoint1) < circleRadius)
        {
            return true;
        }

        // Same quadratic in full 3D (a sphere), with c expanded as |linePoint0 - circleCenter|² -
        // r².
        float cx = circleCenter.x;
        float cy = circleCenter.y;
        float cz = circleCenter.z;

        float x0 = linePoint0.x;
        float y0 = linePoint0.y;
        float z0 = linePoint0.z;


        float dx = linePoint1.x - x0;
        float dy = linePoint1.y - y0;
        float dz = linePoint1.z - z0;

        float a = dx * dx + dy * dy + dz * dz;
        float b = 2 * (x0 * dx + y0 * dy + z0 * dz - dx * cx - dy * cy - dz * cz);
        float c = x0 * x0 - 2 * x0 * cx + cx * cx +
                  y0 * y0 - 2 * y0 * cy + cy * cy +
                  z0 * z0 - 2 * z0 * cz + cz * cz -
                  circleRadius * circleRadius;

        float iD = b * b - 4 * a * c;
        if (iD < 0)
        {
            return false; //no roots, no intersections
        }
        // If the two points coincide, a and b are 0, so iD is 0 and t below is NaN, and the result
        // is false.
        float sqrt = math.sqrt(iD);
        if (iD == 0)
        {
            float t = -b / (2 * a);
            return (0 <= t && t <= 1); //true if intersection is on segment
        }
        else
        {
            // Both endpoints are already known to lie outside, so a root in [0,1] means the
            // segment passes into the sphere.
            float t1 = (-b - sqrt) / (2 * a);
            float t2 = (-b + sqrt) / (2 * a);
            return (0 <= t1 && t1 <= 1) || (0 <= t2 && t2 <= 1); //true if atleast one intersection is on segment
        }
    }

    /// <summary>
    /// c in in circle position,a and b are in vector do we check if c is betwenn a and b
    /// </summary>
    public static int IsInsideSegment(float3 a, float3 b, float3 c)
    {
        // Uses x and y only. DOT is (c - a)·(b - a), so 0 ≤ DOT ≤ |b - a|² means c projects
        // between a and b (returns 1). Example: a=(0,0), b=(4,0), c=(5,3) gives DOT=20 > 16, so 0.
        float DOT = (c.x - a.x) * (b.x - a.x) + (c.y - a.y) * (b.y - a.y);
        if (DOT < 0)
            return 0;
        float SQUARED_LENGTH = (b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y);
        if(DOT > SQUARED_LENGTH)
            return 0;
        
        return 1;
    }


    public static SurfaceType GetSurfaceTypeFromBuilding(BaseBuilding building, float agentYPos)
    {
        // Checked in priority order: stairs, then walls or level-1 gates, then towers or level-2
        // gates. A tower or level-2 gate counts as its top only when the agent is more than 5
        // units above the building's position; otherwise, and for any other building, INSIDE_TOWER
        // is returned.
        if(building.isStairs)
            return SurfaceType.STAIRS;
        if(building.isWall || (building.isGate && building.lvl == 1))
            return SurfaceType.WALLS;
        if(building.isTower || ( building.isGate && building.lvl == 2))
        {
            if(agentYPos - building.position.y > 5)
            {
                return SurfaceType.TOP_OF_TOWER_OR_GATE;
            }
        }
        return SurfaceType.INSIDE_TOWER;
    }

  





    /// <summary>
    /// True when aim lies in the narrower wedge between vec1 and vec2: vec1 × aim must point like
    /// vec1 × vec2, and likewise from vec2's side. Example: vec1=(1,0,0), vec2=(0,0,1), aim=(1,0,1)
    /// gives both dots 1, so true; aim=(-1,0,-1) gives -1, so false. Parallel vec1 and vec2 give
    /// zero normals and dots of 0, so the result is true for every aim.
    /// </summary>
    public static bool IsAimBetweenVectors(Vector3 vec1, Vector3 vec2, Vector3 aim)
    {
        Vector3 n11 = Vector3.Cross(vec1, aim);
        Vector3 n12 = Vector3.Cross(vec1, vec2);

        Vector3 n21 = Vector3.Cross(vec2, aim);
        Vector3 n22 = Vector3.Cross(vec2, vec1);

        float dot1 = Vector3.Dot(n11, n12);
        float dot2 = Vector3.Dot(n21, n22);

        if (dot1 >= 0 && dot2 >= 0)
        {

            return true;
        }
        return false; 
    }

    /// <summary>
    /// Chooses a tower's facing and position offset from the number of walls touching it. With
    /// none, both outputs stay as passed in. With one, it faces that wall's transform.right. With
    /// two or three, it offsets along the bisector of a wall pair, chosen by the side
    /// aimToCellCenter is on. With four or more, it faces the forward of the wall with the smallest
    /// signed XZ angle from +x. The three and four-plus branches sort the caller's list in place.
    /// </summary>
    public static void GetNewTowerRotationAccordingToWalls(List<WallSegmentCollider> wallSegmentColliders, Vector3 forward, Vector3 originalPosition, Vector3 aimToCellCenter, out Vector3 newPosition, out Vector3 newForward)
    {
        newForward = forward;
        newPosition = originalPosition;
        float maxOffset = 2.5f;
        if (wallSegmentColliders.Count > 0)
        {
            // only one wall
            if (wallSegmentColliders.Count == 1)
            {
                newPosition = originalPosition;
                newForward = wallSegmentColliders[0].transform.right;
            }
            else if (wallSegmentColliders.Count == 2)
            {
                newPosition = originalPosition;
                var wallA = wallSegmentColliders[0];
                var wallB = wallSegmentColliders[1];

                Vector3 n11 = Vector3.Cross(wallA.aimFromCenter, aimToCellCenter);
                Vector3 n12 = Vector3.Cross(wallA.aimFromCenter, wallB.aimFromCenter);

                Vector3 n21 = Vector3.Cross(wallB.aimFromCenter, aimToCellCenter);
                Vector3 n22 = Vector3.Cross(wallB.aimFromCenter, wallA.aimFromCenter);

                float dot1 = Vector3.Dot(n11, n12);
                float dot2 = Vector3.Dot(n21, n22);
                // sign is +1 when aimToCellCenter lies inside the narrower wedge between the
                // walls, the same test as IsAimBetweenVectors. A negative angle becomes 360 -
                // angle, so a cell centre outside the wedge gets the reflex angle, for example 270
                // for walls 90° apart.
                float sign = dot1 >= 0 && dot2 >= 0 ? 1 : -1;


                float angle = Vector2.Angle(XYZtoXY(wallA.aimFromCenter), XYZtoXY(wallB.aimFromCenter)) * sign;

                if (angle < 0)
                    angle = 360 + angle;

                newPosition = newPosition + GetTowerAngleOffset(angle, wallA.aimFromCenter, wallB.aimFromCenter, out newForward, maxOffset);
            }
            // some type of 3 wall inner tower position
            else if (wallSegmentColliders.Count == 3)
            {
                newPosition = originalPosition;

                int minIndex = -1;
                int maxIndex = -1;

                float minAngle = -1;
                float maxAngle = -1;
                
                // Sorts by signed XZ angle from +x, so consecutive entries (wrapping with % Count)
                // are angular neighbours around the tower.
                wallSegmentColliders.Sort((a,b) =>
                {
                    float angleA = AngleBetweenVector3(a.aimFromCenter, new Vector3(1, 0, 0));
                    float angleB = AngleBetweenVector3(b.aimFromCenter, new Vector3(1, 0, 0));
                    if (angleA < angleB)
                        return -1;
                    return 1;
                });
                // For each neighbouring pair, records the narrowest gap that contains
                // aimToCellCenter and, separately, the widest gap overall.
                for (int i = 0; i < wallSegmentColliders.Count; i++)
                {
                    var wallA = wallSegmentColliders[i];
                    var wallB = wallSegmentColliders[(i + 1) % wallSegmentColliders.Count];

                    float curAngle = Mathf.Abs(AngleBetweenVector3(wallA.aimFromCenter, wallB.aimFromCenter));

                    if(IsAimBetweenVectors(wallA.aimFromCenter, wallB.aimFromCenter, aimToCellCenter))
                    {
                        if(minIndex == -1 ||  curAngle < minAngle)
                        {
                            minAngle = curAngle;
                            minIndex = i;
                        }
                    }

                    if(curAngle > maxAngle)
                    {
                        maxAngle = curAngle;
                        maxIndex = i;
                    }
                }
                // No gap contains the cell direction, so the widest gap is used with its reflex
                // angle, 360 - maxAngle.
                if(minIndex == -1)
                {
                    var wallA = wallSegmentColliders[maxIndex];
                    var wallB = wallSegmentColliders[(maxIndex + 1) % wallSegmentColliders.Count];
                    newPosition = newPosition + GetTowerAngleOffset(360- maxAngle, wallB.aimFromCenter, wallA.aimFromCenter, out newForward, maxOffset);
                }
                else
                {
                    var minWhallA = wallSegmentColliders[minIndex];
                    var minWhallB = wallSegmentColliders[(minIndex + 1) % wallSegmentColliders.Count];
                    newPosition = newPosition + GetTowerAngleOffset(minAngle, minWhallB.aimFromCenter, minWhallA.aimFromCenter, out newForward, maxOffset);
                }

            }
            else
            {
                newPosition = originalPosition;
                wallSegmentColliders.Sort((a, b) =>
                {
                    float angleA = AngleBetweenVector3(a.aimFromCenter, new Vector3(1, 0, 0));
                    float angleB = AngleBetweenVector3(b.aimFromCenter, new Vector3(1, 0, 0));
                    if (angleA < angleB)
                        return -1;
                    return 1;
                });

                newForward = wallSegmentColliders[0].transform.forward;
            }

        }
    }

    private static Vector3 GetTowerAngleOffset(float angle, Vector3 vec1, Vector3 vec2, out Vector3 newAim, float maxOffset)
    {
        // Below 180°, the facing is the bisector of vec1 and vec2 and the offset runs along it,
        // shrinking linearly from maxOffset at 0° to 0 at 180°. Example: 45° with maxOffset 2.5
        // gives t=0.25 and an offset of 1.875. If vec1 + vec2 is zero, both facing and offset are
        // zero.
        if (angle < 180)
        {
            newAim = (vec1 + vec2).normalized;
            float t = angle / 180;
            float t2 = Mathf.Lerp(maxOffset, 0, t);
            return newAim * t2;
        }
        else
        {
            // Reflex angles face the opposite bisector. The returned offset, -newAim · t2, still
            // points along vec1 + vec2, and shrinks to 0 as the angle nears 180.
            newAim = -(vec1 + vec2).normalized;
            float t = (360 - angle) / 180;
            float t2 = Mathf.Lerp(maxOffset, 0, t);
            return -newAim * t2;
        }
        
    }


    /// <summary>
    /// Shoelace formula on the XZ projection, with the index wrapping to close the loop. The
    /// absolute half-difference makes either winding give a positive area, and fewer than three
    /// points give 0. Example: (0,0),(1,0),(1,1),(0,1) in x,z gives sums 2 and 0, so the area is 1.
    /// </summary>
    public static float AreaOfAPolygon(List<Vector3> clockwiseSortedPoints)
    {

        float area = 0.0f;
        float area2 = 0.0f;

        for (int i = 0; i < clockwiseSortedPoints.Count; i++)
        {
            // Calculate value of shoelace formula
            var p1 = clockwiseSortedPoints[i];
            var p2 = clockwiseSortedPoints[(i + 1) % clockwiseSortedPoints.Count];

            area += p1.x * p2.z;
            area2 += p1.z * p2.x;
        }


        area = Mathf.Abs(area - area2) / 2f;


        return area;
    }


    public static Vector3 RandomPosInCircleXZ(float radius)
    {
        // insideUnitCircle is uniform over the disc; its y moves into z, giving a point on XZ at
        // height 0.
        Vector3 pos = UnityEngine.Random.insideUnitCircle * radius;
        pos.z = pos.y;
        pos.y = 0;
        return pos;
    }

    public static NNInfo GetClosestNodeForAgent(Vector3 target)
    {
        // Searches graph 0 only (graphMask bit 0) and accepts only nodes with tag 0 that are
        // walkable. GetClosestMainGraphNode uses the same graph without the tag or walkability
        // filters. Both need AstarPath.active to be set.
        var nnConstraint = new NNConstraint();
        nnConstraint.graphMask = 1 << 0;
        nnConstraint.constrainTags = true;
        nnConstraint.tags = 1 << 0;

        nnConstraint.constrainWalkability = true;
        nnConstraint.walkable = true;

        return AstarPath.active.GetNearest(target, nnConstraint);
    }

    public static NNInfo GetClosestMainGraphNode(Vector3 target)
    {
        var nnConstraint = new NNConstraint();
        nnConstraint.graphMask = 1 << 0;

        return AstarPath.active.GetNearest(target, nnConstraint);
    }

    public static Vector3 GetClosestNodePositionForAgent(Vector3 target)
    {
        var nnInfo = GetClosestNodeForAgent(target);
        return nnInfo.position;
    }

    public static float MagnitudeXZ(Vector3 vec)
    {
        return new Vector2(vec.x, vec.z).magnitude;
    }


    public static void DestroyAllGameObjects(List<GameObject> objs)
    {
        foreach(var obj in objs)
        {
            // Destroy takes effect at the end of the frame. Unparenting first takes the object out
            // of its parent's children immediately. The list is cleared afterwards, so the caller
            // keeps no destroyed references in it.
            obj.transform.parent = null;
            GameObject.Destroy(obj);
        }

        objs.Clear();
    }


    public static void SaveRenderTextureAsPNG(RenderTexture rt, string fileName)
    {
        // ReadPixels reads from RenderTexture.active, so rt is made active first. active is left
        // null afterwards instead of being restored to its previous value. The file is written to
        // persistentDataPath/fileName.png, and a failed write throws.
        RenderTexture.active = rt;
        Texture2D tex2 = new Texture2D(rt.width, rt.height, TextureFormat.RGBA32, false);
        tex2.ReadPixels(new Rect(0.0f, 0.0f, (float)rt.width, (float)rt.height), 0, 0);
        RenderTexture.active = null;
        byte[] bytes = tex2.EncodeToPNG();
        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + fileName + ".png", bytes);
    }

    public static string SavePath(string saveName, string ending)
    {
        // SavePath and ShortSavePath build the same persistentDataPath/saves/<name><suffix>. The
        // suffix is appended unchanged, so it must carry its own dot.
        return Application.persistentDataPath + "/saves/" + saveName + ending;
    }

    public static string ShortSavePath(string saveName, string ext)
    {
        return Application.persistentDataPath + "/saves/" + saveName + ext;
    }

    public static bool MeleeAgentGraphCheck(Agent agent, Agent target)
    {
        // An agent not allowed to attack enemies on defensive structures rejects any target that
        // is not on TERRAIN. Otherwise the check passes only if both graph nodes exist and
        // PathUtilities.IsPathPossible connects them.
        if (!agent.attackEnemiesOnDefStructures)
        {
            if (target.surfaceType != SurfaceType.TERRAIN)
                return false;
        }
            
        var agentNode = agent.mainGraphNode;
        var targetNode = target.GetGraphNode(agent.mainGraphType);
        return agentNode != null && targetNode != null && PathUtilities.IsPathPossible(agentNode, targetNode);
    }

    public static List<GraphNode> GetNodesUnderTransform(Transform transform, Bounds size)
    {
        // Flood fills graph 0, cast to GridGraph, from the node nearest transform.position, using
        // the dictionaries as sets and taking whichever open node the enumeration yields first.
        // The start node is always collected. The containment test reads the current node's
        // position in the transform's local space, requiring y below 1, then flattens y to 0 and
        // checks it against size. Every unvisited neighbour of a node that passes is queued, so it
        // must hold y = 0 within its bounds.
        GridGraph grid = (GridGraph)(AstarPath.active.graphs[0]);
        List<GraphNode> answer = new List<GraphNode>();
        GraphNode startNode = grid.GetNearest(transform.position).node;
        Dictionary<GraphNode, bool> visited = new Dictionary<GraphNode, bool>();
        Dictionary<GraphNode, bool> opened = new Dictionary<GraphNode, bool>();
        opened.Add(startNode, true);
        while (opened.Count > 0)
        {
            GraphNode node = null;
            foreach (var pair in opened)
            {
                node = pair.Key;
                break;
            }
            opened.Remove(node);
            visited.Add(node, true);
            answer.Add(node);
            List<GraphNode> connections = new List<GraphNode>();
            node.GetConnections(connections.Add);
            foreach (GraphNode neighbour in connections)
            {
                var pos3d = (Vector3)node.position;
                var posInLocalCoordinates = transform.InverseTransformPoint(pos3d);
                if (posInLocalCoordinates.y < 1)
                {
                    posInLocalCoordinates.y = 0;

                    if (!opened.ContainsKey(neighbour) && !visited.ContainsKey(neighbour))
                    {
                        if (size.Contains(posInLocalCoordinates))
                        {
                            opened.Add(neighbour, true);
                        }
                    }
                }
            }
        }

        return answer;
    }

    public static float SetAngleTo360(float angle)
    {
        float answer = 0;

        // a is the number of whole turns, truncated toward zero. Positive: 725 gives a=2 and 725 -
        // 720 = 5. Negative: -30 gives a=0 and -30 + 360 = 330, while -720 gives a=-2 and -720 +
        // 3·360 = 360, so exact negative multiples map to 360 rather than 0.
        float a = (int)(angle / 360);
        if (angle < 0)
        {
            answer = angle + (-a + 1) * 360;

        }
        else
        {

            answer = angle - a * 360;
        }
        return answer;
    }

    public static float DistanceFromPointToSegment(Vector2 v, Vector2 w, Vector2 p)
    {
        float l2 = Vector2.SqrMagnitude(v - w);  // i.e. |w-v|^2 -  avoid a sqrt
        if (l2 == 0.0) return Vector2.Distance(p, v);   // v == w case
                                                        // Consider the line extending the segment, parameterized as v + t (w - v).
                                                        // We find projection of point p onto the line. 
                                                        // It falls where t = [(p-v) . (w-v)] / |w-v|^2
                                                        // We clamp t from [0,1] to handle points outside the segment.
        float t = Mathf.Max(0, Mathf.Min(1, (Vector2.Dot(p - v, w - v) / l2)));
        Vector2 projection = v + t * (w - v);  // Projection falls on the segment
        // Example: v=(0,0), w=(4,0), p=(6,3) gives t = 24/16 clamped to 1, projection (4,0) and
        // distance √13 ≈ 3.61.
        return Vector2.Distance(p, projection);

    }

    /// <summary>
    /// The texture is copied through a temporary 32-bit render texture, because ReadPixels reads
    /// only from the active render target. RenderTexture.active is restored to currentRT afterward,
    /// and the temporary texture is released and destroyed.
    /// </summary>
    public static Texture2D TextureToTexture2D(Texture texture)
    {
        // The returned Texture2D is new, and the caller owns it and must destroy it when it is no
        // longer needed.
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture renderTexture = new RenderTexture(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);

        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        // ReadPixels fills only the CPU copy; Apply uploads it so the texture can be rendered.
        texture2D.Apply();

        RenderTexture.active = currentRT;
        renderTexture.Release();
        UnityEngine.Object.Destroy(renderTexture);

        return texture2D;
    }



}
