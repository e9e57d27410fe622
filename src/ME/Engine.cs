/*
 * Holds the rendering settings for a scene: a camera, materials, a sprite drawer and size values.
 * SetUISize derives the size value from the screen's aspect ratio.
 */
using UnityEngine;

namespace ME
{
    public class Engine : MonoBehaviour
    {
		const RENDER_MODE mode = RENDER_MODE.RE_DIRECT;

        public Camera camera;
        public Material material;
        public Material postMaterial;
        const bool blending = true;
        public IFastSpriteRenderer drawer;
        public float cameraClipSize = 1000;

        public float depth = 200;
        public float size = 768f;

        public void Emit(uint count)
        {

        }

        /// <summary>
        /// Multiplies half the given width by screen height over screen width. For example, width
        /// 1024 on a 1920 by 1080 screen gives 1080 / 1920 * 512 = 288.
        /// </summary>
        public void SetUISize(float width, float height)
        {
            var halfWidth = width * 0.5f;
            size = (float)Screen.height / (float)Screen.width * halfWidth;
        }

        public void CleanUp()
        {

        }
    }
}
