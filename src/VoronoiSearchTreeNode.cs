/*
 * A tree node with a float value and parent and child links; setting a child does not update that
 * child's parent, so VoronoiSearchTree passes the parent to the constructor instead.
 */
using UnityEngine;

public class VoronoiSearchTreeNode
{
    private float m_val;
    private VoronoiSearchTreeNode m_parent;
    private VoronoiSearchTreeNode m_leftChild;
    private VoronoiSearchTreeNode m_rightChild;

    public VoronoiSearchTreeNode(float val,
                                  VoronoiSearchTreeNode parent = null,
                                  VoronoiSearchTreeNode leftChild = null,
                                  VoronoiSearchTreeNode rightChild = null)
    {
        m_val = val;
        m_parent = parent;
        m_leftChild = leftChild;
        m_rightChild = rightChild;
    }

    /// <summary>
    /// isLeft and isRight read the parent's links, so they throw on the root, where isRoot is true.
    /// </summary>
    public bool isLeft
    {
        get { return m_parent.leftChild == this; }
    }

    public bool isRight
    {
        get { return m_parent.rightChild == this; }
    }

    /// <summary>
    /// Insert sets both children together, so a node built there has either none or two.
    /// </summary>
    public bool isLeaf
    {
        get { return m_leftChild == null && m_rightChild == null; }
    }

    public bool isRoot
    {
        get { return m_parent == null; }
    }

    public VoronoiSearchTreeNode parent
    {
        get { return m_parent; }
        set { m_parent = value; }
    }

    public VoronoiSearchTreeNode leftChild
    {
        get { return m_leftChild; }
        set { m_leftChild = value; }
    }

    public VoronoiSearchTreeNode rightChild
    {
        get { return m_rightChild; }
        set { m_rightChild = value; }
    }

    public float val
    {
        get { return m_val; }
        set { m_val = value; }
    }
}
