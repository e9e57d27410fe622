// Stand-in for the UI Extensions plug-in: a two-colour gradient over a UI graphic; keeps its colours, draws nothing.
namespace UnityEngine.UI.Extensions {

    public class Gradient : MonoBehaviour {

        public Color Vertex1 = Color.white;
        public Color Vertex2 = Color.black;

    }

}
