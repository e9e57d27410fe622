/*
 * Shared Delaunay types: a coordinate contract and enums for Kruskal tree kind, vertex or site,
 * polygon winding and left or right side.
 */
namespace Delaunay {

    public interface ICoord {

        UnityEngine.Vector2 Coord {get;}

    }

    public enum KruskalType {

        MINIMUM = 0,
        MAXIMUM = 1

    }

    public enum VertexOrSite {

        VERTEX = 0,
        SITE = 1

    }

}

namespace Delaunay.Geo {

    /// <summary>
    /// NONE is 0, so an unset Winding field reads as NONE.
    /// </summary>
    public enum Winding {

        NONE = 0,
        CLOCKWISE = 1,
        COUNTERCLOCKWISE = 2

    }

}

namespace Delaunay.LR {

    public enum Side {

        LEFT = 0,
        RIGHT = 1

    }

}
