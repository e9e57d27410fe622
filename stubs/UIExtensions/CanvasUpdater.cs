// Stand-in for the UI Extensions plug-in: forces a canvas layout pass now.
namespace UnityEngine.UI.Extensions {

    public static class CanvasUpdater {

        public static void ForceUpdate(Canvas canvas) {
            Canvas.ForceUpdateCanvases();
        }

    }

}
