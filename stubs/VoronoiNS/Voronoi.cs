// Stand-in for the VoronoiNS plug-in: the cell, edge and vertex types that src/VoronoiNS and the game use.
namespace VoronoiNS {

    public class VoronoiCellVertex { }

    public class VoronoiCellEdge {
        public VoronoiCellVertex edgeVertexA;
        public VoronoiCellVertex edgeVertexB;
    }

    public class VoronoiCell {
        /// <summary>Index of the colour the cell is drawn with (the owner's index in the game).</summary>
        public int color;
    }

    /// <summary>One step of a VoronoiEdgePath: a vertex or an edge.</summary>
    public class VoronoiEdgePathNode {

        public readonly VoronoiCellVertex vertex;
        public readonly VoronoiCellEdge edge;

        public VoronoiEdgePathNode(VoronoiCellVertex vertex) {
            this.vertex = vertex;
        }

        public VoronoiEdgePathNode(VoronoiCellEdge edge) {
            this.edge = edge;
        }

    }

}
