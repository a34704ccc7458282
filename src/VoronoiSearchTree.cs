/*
 * Builds a tree whose leaves hold inserted values and whose inner nodes hold midpoints between
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoronoiSearchTree
{
    private VoronoiSearchTreeNode m_root;
    private List<VoronoiSearchTreeNode> m_nodes = new List<VoronoiSearchTreeNode>();

    public void Insert(float val)
    {
        if(m_root == null)
        {
            m_root = new VoronoiSearchTreeNode(val);
            return;
        }

        
        VoronoiSearchTreeNode n = m_root;
        while(!n.isLeaf)
        {
            n = val < n.val ? n.leftChild : n.rightChild;
        }

        // The reached leaf splits into two leaves, smaller value left and equal or larger right,
        // and becomes their midpoint: root 4, insert 2 gives leaves 2 and 4 under 3.
        if(val < n.val)
        {
            n.leftChild = new VoronoiSearchTreeNode(val, n);
            n.rightChild = new VoronoiSearchTreeNode(n.val, n);
        }
        else
        {
            n.rightChild = new VoronoiSearchTreeNode(val, n);
            n.leftChild = new VoronoiSearchTreeNode(n.val, n);
        }

        n.val = (n.val + val) / 2;
    }
}
