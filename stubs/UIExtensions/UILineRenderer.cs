// Stand-in for the UI Extensions plug-in: a UI graphic drawing a polyline through Points; keeps the points, draws nothing.
namespace UnityEngine.UI.Extensions {

    public class UILineRenderer : Graphic {

        private Vector2[] points = new Vector2[0];

        /// <summary>The line's points, in 0..1 of the rect on each axis.</summary>
        public Vector2[] Points {
            get => this.points;
            set => this.points = value ?? new Vector2[0];
        }

    }

}
