using UnityEngine;

namespace MW2.SpriteRender {

    public static class Utilities {

        /// <summary>
        /// A sprite's place in its texture in 0..1 texture coordinates (y counted from the top),
        /// with the sprite itself for the renderer.
        /// </summary>
        public struct Rect {

            public static readonly Rect Empty = new Rect();

            public Sprite sprite;
            public float x;
            public float y;
            public float width;
            public float height;

        }

        /// <summary>
        /// Divides the sprite's pixel rect by its texture size and flips y: e.g. in a 64-pixel
        /// high texture a rect at y 16, 16 high gives height 0.25 and y 0.5.
        /// </summary>
        public static Rect ConvertToTextureCoords(Sprite sprite) {

            var texture = sprite.texture;
            var rect = sprite.textureRect;
            var width = (float)texture.width;
            var height = (float)texture.height;

            var result = new Rect();
            result.sprite = sprite;
            result.width = rect.width / width;
            result.height = rect.height / height;
            result.x = rect.x / width;
            result.y = 1f - result.height - rect.y / height;
            return result;

        }

    }

}
