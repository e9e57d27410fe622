/*
 * Builds an ordered path of nodes along a Voronoi diagram, alternating vertices and edges. The
 * node list is created on first use. An edge contributes its start vertex only when the path is
 * empty, then itself and its end vertex. Callers must pick the direction through isAFirstBSecond
 * so consecutive edges line up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VoronoiNS
{
    public class VoronoiEdgePath
    {

        /// <summary>
        /// Null until the first Add call.
        /// </summary>
        public List<VoronoiEdgePathNode> pathNodes;

        public VoronoiEdgePath()
        {
        }

        /// <summary>
        /// Appends a lone vertex node, which lets a path restart at a vertex not joined to the
        /// previous one.
        /// </summary>
        public void AddJumpToVertex(VoronoiCellVertex vertex)
        {
            if(pathNodes == null)
            {
                pathNodes = new List<VoronoiEdgePathNode>();
            }
            pathNodes.Add(new VoronoiEdgePathNode(vertex));
        }

        public void AddEdge(VoronoiCellEdge edge,bool isAFirstBSecond)
        {
            if (pathNodes == null)
            {
                pathNodes = new List<VoronoiEdgePathNode>();
            }
            // The start vertex is added only for the first node, since later edges are assumed to
            // begin at the vertex the path already ends on.
            if(pathNodes.Count < 1)
            {
                if(isAFirstBSecond)
                {
                    pathNodes.Add(new VoronoiEdgePathNode(edge.edgeVertexA));
                }
                else 
                {
                    pathNodes.Add(new VoronoiEdgePathNode(edge.edgeVertexB));
                }
            }
            // Example: on an empty path, AddEdge(e, true) gives [e.A, e, e.B]. A following
            // AddEdge(f, false) adds [f, f.A].
            pathNodes.Add(new VoronoiEdgePathNode(edge));
            if(isAFirstBSecond)
            {
                pathNodes.Add(new VoronoiEdgePathNode(edge.edgeVertexB));
            }
            else
            {
                pathNodes.Add(new VoronoiEdgePathNode(edge.edgeVertexA));
            }
        }
    }
}
