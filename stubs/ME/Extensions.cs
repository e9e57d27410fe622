// Stand-in for the ME plug-in: small extension methods on engine values and textures.
using UnityEngine;

namespace ME {

    public static class VectorExtensions {

        public static Vector2 XY(this Vector3 value) => new Vector2(value.x, value.y);

        /// <summary>(x, y, y): y doubles as depth.</summary>
        public static Vector3 XYY(this Vector2 value) => new Vector3(value.x, value.y, value.y);

        /// <summary>The point turned by angle degrees around axis through pivot.</summary>
        public static Vector3 RotateAround(this Vector3 point, Vector3 pivot, float angle, Vector3 axis) {

            var half = angle * Mathf.Deg2Rad * 0.5f;
            var n = axis.normalized * Mathf.Sin(half);
            var rotation = new Quaternion(n.x, n.y, n.z, Mathf.Cos(half));
            return rotation * (point - pivot) + pivot;

        }

    }

    public static class TextureExtensions {

        /// <summary>The engine's instance id.</summary>
        public static int GetID(this Texture texture) => texture.GetInstanceID();

        /// <summary>A new texture with the pixels flipped left-right and/or top-bottom.</summary>
        public static Texture2D MirrorTexture(this Texture2D texture, bool horizontal, bool vertical) {
            int width = texture.width, height = texture.height;
            var source = texture.GetPixels();
            var pixels = new Color[source.Length];
            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    var fromX = horizontal == true ? width - 1 - x : x;
                    var fromY = vertical == true ? height - 1 - y : y;
                    pixels[y * width + x] = source[fromY * width + fromX];
                }
            }
            var result = new Texture2D(width, height, texture.format, false);
            result.SetPixels(pixels);
            result.Apply();
            return result;
        }

    }

}
