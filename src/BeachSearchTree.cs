/*
 * Keeps the beach line of a sweep-line Voronoi construction as a binary tree whose leaves are
 * arches ordered by x and whose inner nodes are the breakpoints between neighbouring arches.
 * AddArch splits the leaf under a new site into three arches and opens a pair of edges; RemoveNode
 * drops an arch whose circle event fires, ends two edges at the circle centre, records that centre
 * in points and starts one new edge. Both cancel stale circle events and ask Voronoi.instance to
 * check new ones, and all parabola maths reads Voronoi.instance.sweepLine, a z value.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeachSearchTree
{
    private BeachNode m_root;

    /// <summary>
    /// Centres of handled circle events, in the order RemoveNode met them.
    /// </summary>
    private List<Vector3> m_points = new List<Vector3>();

    Vector3 firstPoint = Vector3.zero;

    public BeachSearchTree()
    {
        
    }

    public BeachSearchTree(BeachNode root)
    {
        m_root = root;
    }

    public void DrawTree(bool drawParabolas)
    {
        if(m_root == null)
        {
            return;
        }

        DrawSubTree(m_root, drawParabolas);
    }

    /// <summary>
    /// Pre-order walk: leaves may draw their parabola, inner nodes draw a green cube at their
    /// breakpoint.
    /// </summary>
    private void DrawSubTree(BeachNode node, bool drawParabolas)
    {
        if(node.isLeaf)
        {
            if(drawParabolas)
            {
                GDrawParabolas(node.arch.position);
            }
        }
        else
        {
            Gizmos.color = Color.green;
            Gizmos.DrawCube(node.breakPoint, Vector3.one * 0.5f);
            Gizmos.color = Color.white;
        }

        if(node.leftNode != null)
        {
            DrawSubTree(node.leftNode, drawParabolas);
        }

        if(node.rightNode != null)
        {
            DrawSubTree(node.rightNode, drawParabolas);
        }
    }

    /// <summary>
    /// The first arch becomes the root leaf; later arches split the leaf PlaceForArch finds into
    /// old copy, new arch, old copy, in that in-order sequence.
    /// </summary>
    public void AddArch(VoronoiArch newArch, string name)
    {
        if(m_root == null)
        {
            m_root = new BeachNode(newArch, name);
            firstPoint = newArch.position;

            return;
        }

        BeachNode node = PlaceForArch(newArch);

        // The split arch's pending circle event no longer matches any arch, so it is taken off the
        // queue.
        if(node.circleEvent != null)
        {
            Voronoi.instance.RemoveEvent(node.circleEvent);

            node.circleEvent = null;
        }

        // Both new inner nodes start at this point on the old arch above the new site; the two
        // edges share it and are linked as neighbours, but only edgeLeft goes to
        // Voronoi.instance.AddEdge.
        Vector3 midPoint = ParabolaIntersection(newArch.position, node.arch.position);
        node.breakPoint = midPoint;

        VoronoiEdge edgeLeft = new VoronoiEdge(midPoint, node.arch.site, newArch.site);
        VoronoiEdge edgeRight = new VoronoiEdge(midPoint, newArch.site, node.arch.site);
        edgeLeft.m_neighbour = edgeRight;

        Voronoi.instance.AddEdge(edgeLeft);
        node.edge = edgeRight;

        // Order matters: breakPoint must already hold midPoint when the left inner node copies it,
        // and node.arch is read for both copies before it is cleared below, turning node into an
        // inner node.
        node.SetRight(new BeachNode(node.arch, node.m_name));
        node.SetLeft(new BeachNode(node.breakPoint, node.m_name + name));

        node.leftNode.edge = edgeLeft;
        
        node.leftNode.SetLeft(new BeachNode(node.arch, node.m_name));
        node.leftNode.SetRight(new BeachNode(newArch, name));

        node.m_name = node.m_name + name;
        node.arch = null;

        // Only the two outer copies of the old arch are checked for circle events, not the new
        // arch between them.
        Voronoi.instance.CheckCircleEvent(node.rightNode);
        Voronoi.instance.CheckCircleEvent(node.leftNode.leftNode);
    }

    /// <summary>
    /// Expects node to be a leaf with a pending circle event and arches on both sides; otherwise a
    /// sector, an arch or the event is null and the method throws.
    /// </summary>
    public void RemoveNode(BeachNode node)
    {
        // The sectors are the breakpoints directly left and right of the vanishing arch; leftArch
        // and rightArch are the arches beyond them.
        BeachNode leftSector = GetLeftParent(node);
        BeachNode rightSector = GetRightParent(node);

        BeachNode leftArch = GetLeftChild(leftSector);
        BeachNode rightArch = GetRightChild(rightSector);

        if(leftArch.circleEvent != null)
        {
            Voronoi.instance.RemoveEvent(leftArch.circleEvent);
            leftArch.circleEvent = null;
        }

        if(rightArch.circleEvent != null)
        {
            Voronoi.instance.RemoveEvent(rightArch.circleEvent);
            rightArch.circleEvent = null;
        }

        Vector3 point = node.circleEvent.center;
        m_points.Add(point);

        leftSector.edge.m_endPoint = point;
        rightSector.edge.m_endPoint = point;

        // Walking up to the root, whichever sector is met last is the higher one; it survives as
        // the breakpoint between leftArch and rightArch, with a new edge from the centre.
        BeachNode higherArc = null;
        BeachNode currentArc = node;

        while (currentArc != m_root)
        {
            currentArc = currentArc.parent;

            if (currentArc == leftSector)
            {
                higherArc = leftSector;
            }

            if (currentArc == rightSector)
            {
                higherArc = rightSector;
            }
        }

        higherArc.breakPoint = point;
        higherArc.edge = new VoronoiEdge(point, leftArch.arch.site, rightArch.arch.site);

        Voronoi.instance.AddEdge(higherArc.edge);

        // node.parent is always the lower of the two sectors, so it is never the root here;
        // putting node's sibling in its place removes both the arch and the dead breakpoint.
        BeachNode gParent = node.parent.parent;

        if (node.parent.leftNode == node)
        {
            if (gParent.leftNode == node.parent)
            {
                gParent.SetLeft(node.parent.rightNode);
            }
            else
            {
                gParent.SetRight(node.parent.rightNode);
            }
        }
        else
        {
            if (gParent.leftNode == node.parent)
            {
                gParent.SetLeft(node.parent.leftNode);
            }
            else
            {
                gParent.SetRight(node.parent.leftNode);
            }
        }

        Voronoi.instance.CheckCircleEvent(leftArch);
        Voronoi.instance.CheckCircleEvent(rightArch);
    }

    /// <summary>
    /// At each inner node the breakpoint is recomputed from the arches on either side at the
    /// current sweep line; the walk goes left when it lies right of the new site's x, otherwise
    /// right, ties included.
    /// </summary>
    private BeachNode PlaceForArch(VoronoiArch arch)
    {
        BeachNode node = m_root;

        while(!node.isLeaf)
        {
            BeachNode left = GetLeftChild(node);
            BeachNode right = GetRightChild(node);

            Vector3 p = ParabolaIntersection(left.arch.position, right.arch.position);

            if(p.x > arch.position.x)
            {
                node = node.leftNode;
            }
            else
            {
                node = node.rightNode;
            }
        }

        return node;
    }

    /// <summary>
    /// A focus f with directrix z = L gives z = ((x - f.x)^2 + f.z^2 - L^2) / (2(f.z - L));
    /// subtracting the two quadratics leaves one whose roots are the two crossings.
    /// </summary>
    private Vector3 ParabolaIntersection(Vector3 focus0, Vector3 focus1)
    {
        float coef2p0 = 2 * (focus0.z - Voronoi.instance.sweepLine);
        float coef2p1 = 2 * (focus1.z - Voronoi.instance.sweepLine);

        Vector3[] res = new Vector3[2];

        // A focus on the sweep line is a degenerate vertical ray, so the intersection is taken
        // straight above that focus's x, on the other parabola.
        if(Mathf.Abs(coef2p0) <= Mathf.Epsilon || Mathf.Abs(coef2p1) <= Mathf.Epsilon)
        {
            Vector3 rayFocus = focus0;
            Vector3 otherFocus = focus1;
            float otherCoef = coef2p1;

            if(Mathf.Abs(coef2p1) <= Mathf.Epsilon)
            {
                rayFocus = focus1;
                otherFocus = focus0;
                otherCoef = coef2p0;
            }

            float x = (Mathf.Pow(rayFocus.x - otherFocus.x, 2) + Mathf.Pow(otherFocus.z, 2) - Mathf.Pow(Voronoi.instance.sweepLine, 2)) / otherCoef;

            res[0] = new Vector3(rayFocus.x, 0, x);
            res[1] = new Vector3(rayFocus.x, 0, x);
        }
        else
        {
            float p = 2 * (focus0.z - Voronoi.instance.sweepLine);
            float coefa = 1 / p;
            float coefb = (-2 * focus0.x) / p;
            // This equals (f.z + L)/2 + f.x^2/p, the constant term of the same parabola expanded.
            float coefc = Voronoi.instance.sweepLine + p / 4 + focus0.x * focus0.x / p;

            p = 2 * (focus1.z - Voronoi.instance.sweepLine);

            float coefa2 = 1 / p;
            float coefb2 = (-2 * focus1.x) / p;
            float coefc2 = Voronoi.instance.sweepLine + p / 4 + focus1.x * focus1.x / p;

            float a = (coefa - coefa2);
            float b = (coefb - coefb2);
            float c = (coefc - coefc2);
            float surd = b * b - 4 * a * c;

            float x1 = (-b + Mathf.Sqrt(surd)) / (2 * a);
            float x2 = (-b - Mathf.Sqrt(surd)) / (2 * a);

            float y1 = coefa * Mathf.Pow(x1, 2) + coefb * x1 + coefc;
            float y2 = coefa2 * Mathf.Pow(x2, 2) + coefb2 * x2 + coefc2;

            res[0] = new Vector3(x1, 0, y1);
            res[1] = new Vector3(x2, 0, y2);
        }

        // The larger-x crossing is returned when focus0 is the lower focus, else the smaller-x
        // one. With L = 0, focus0 (0,0,1), focus1 (0,0,2): a = 0.25, b = 0, c = -0.5, roots
        // ±1.414, so (1.414, 0, 1.5) is returned.
        if(focus0.z < focus1.z)
        {
            return res[0].x > res[1].x ? res[0] : res[1];
        }

        return res[0].x < res[1].x ? res[0] : res[1];

    }

    /// <summary>
    /// Samples x in steps of 2 from 100 left of the focus to 98 right of it and joins the samples
    /// with red lines; when the focus is within Mathf.Epsilon of the sweep line or below it,
    /// samples rise straight up from the sweep line at the focus's x.
    /// </summary>
    private void GDrawParabolas(Vector3 focus)
    {
        Gizmos.color = Color.red;
        int count = 100;
        float step = 2;

        List<Vector3> parabole = new List<Vector3>();

        for(int i = count / 2; i >= 0; i--)
        {
            float x = focus.x - i * step;
            float coef2p = 2 * (focus.z - Voronoi.instance.sweepLine);
            float coefc = Mathf.Pow(x - focus.x, 2) + Mathf.Pow(focus.z, 2) - Mathf.Pow(Voronoi.instance.sweepLine, 2);

            if(coef2p <= Mathf.Epsilon)
            {
                parabole.Add(new Vector3(focus.x, 0, Voronoi.instance.sweepLine + i * step / 2));

                continue;
            }

            float z = coefc / coef2p;
            parabole.Add(new Vector3(x, 0, z));
        }

        for(int i = 0; i < count / 2; i++)
        {
            float x = focus.x + i * step;
            float coef2p = 2 * (focus.z - Voronoi.instance.sweepLine);
            float coefc = Mathf.Pow(x - focus.x, 2) + Mathf.Pow(focus.z, 2) - Mathf.Pow(Voronoi.instance.sweepLine, 2);

            float z = coefc / coef2p;

            if(coef2p <= Mathf.Epsilon)
            {
                parabole.Add(new Vector3(focus.x, 0, Voronoi.instance.sweepLine + i * step / 2));

                continue;
            }

            parabole.Add(new Vector3(x, 0, z));
        }

        for(int i = 1; i < parabole.Count; i++)
        {
            Gizmos.DrawLine(parabole[i - 1], parabole[i]);
        }

        Gizmos.color = Color.white;
    }

    /// <summary>
    /// Returns the neighbouring arch leaf, or null when node is the outermost arch on that side.
    /// </summary>
    public BeachNode GetLeft(BeachNode node)
    {
        return GetLeftChild(GetLeftParent(node));
    }

    public BeachNode GetRight(BeachNode node)
    {
        return GetRightChild(GetRightParent(node));
    }

    /// <summary>
    /// Climbs while coming from a left child; the first ancestor reached from its right subtree is
    /// the breakpoint just left of node. Returns null at the leftmost arch; node must not be the
    /// root.
    /// </summary>
    public BeachNode GetLeftParent(BeachNode node)
    {
        BeachNode parent = node.parent;
        BeachNode last = node;

        while (parent.leftNode == last)
        {
            if (parent.parent == null) return null;

            last = parent;
            parent = parent.parent;
        }

        return parent;
    }

    public BeachNode GetRightParent(BeachNode node)
    {
        BeachNode parent = node.parent;
        BeachNode last = node;

        while (parent.rightNode == last)
        {
            if (parent.parent == null) return null;

            last = parent;
            parent = parent.parent;
        }

        return parent;
    }

    /// <summary>
    /// Rightmost leaf of node's left subtree, the arch just left of breakpoint node; null gives
    /// null.
    /// </summary>
    private BeachNode GetLeftChild(BeachNode node)
    {
        if (node == null) return null;

        BeachNode current = node.leftNode;

        while (!current.isLeaf)
        {
            current = current.rightNode;
        }

        return current;
    }

    private BeachNode GetRightChild(BeachNode node)
    {
        if (node == null) return null;

        BeachNode current = node.rightNode;

        while (!current.isLeaf)
        {
            current = current.leftNode;
        }

        return current;
    }

    public List<Vector3> points
    {
        get { return m_points; }
    }

    public BeachNode root
    {
        get { return m_root; }
    }
}
