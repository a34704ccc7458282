/*
 * Holds one node of the binary tree that BeachSearchTree keeps: a leaf carries an arch, while an
 * inner node carries a breakpoint and the edge traced by it. Children are attached only through
 * SetLeft and SetRight, which also set the child's parent link that the tree's upward walks rely
 * on.
 */
using UnityEngine;

public class BeachNode
{
    private VoronoiArch m_arch;
    private BeachNode m_parent;

    private BeachNode m_leftNode;
    private BeachNode m_rightNode;

    private VoronoiEventCircle m_circleEvent;

    /// <summary>
    /// NaN x and z mark a breakpoint that has not been set yet.
    /// </summary>
    private Vector3 m_breakPoint = new Vector3(float.NaN, 0, float.NaN);

    private VoronoiEdge m_edge;

    public string m_name = "";

    public BeachNode()
    {

    }

    public BeachNode(VoronoiArch arch, string name)
    {
        m_arch = arch;
        m_name = name;
    }

    public BeachNode(Vector3 breakPoint, string name)
    {
        m_breakPoint = breakPoint;
        m_name = name;
    }

    public void SetLeft(BeachNode node)
    {
        m_leftNode = node;
        node.parent = this;
    }

    public void SetRight(BeachNode node)
    {
        m_rightNode = node;
        node.parent = this;
    }

    public override string ToString()
    {
        return m_name;
    }

    /// <summary>
    /// Leaves report their arch's x; a node without an arch falls back to the breakpoint x, which
    /// stays NaN until one is assigned.
    /// </summary>
    public float xPosition
    {
        get
        {
            if(m_arch == null)
            {
                return m_breakPoint.x;
            }

            return m_arch.position.x;
        }
    }

    public VoronoiArch arch
    {
        get { return m_arch; }
        set { m_arch = value; }
    }

    public BeachNode leftNode
    {
        get { return m_leftNode; }
    }

    public BeachNode rightNode
    {
        get { return m_rightNode; }
    }

    public VoronoiEventCircle circleEvent
    {
        get { return m_circleEvent; }
        set { m_circleEvent = value; }
    }

    public Vector3 breakPoint
    {
        get { return m_breakPoint; }
        set { m_breakPoint = value; }
    }

    public BeachNode parent
    {
        get { return m_parent; }
        set { m_parent = value; }
    }

    public VoronoiEdge edge
    {
        get { return m_edge; }
        set { m_edge = value; }
    }

    /// <summary>
    /// Leafness depends only on missing children, not on arch, so a split node whose arch has been
    /// cleared counts as inner.
    /// </summary>
    public bool isLeaf
    {
        get { return m_leftNode == null && m_rightNode == null; }
    }
}
