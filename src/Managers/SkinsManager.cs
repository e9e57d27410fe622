/*
 * Collects sprite textures keyed by a database item and a skin Type, packs them all into one atlas
 * texture, and stores each sprite's rectangle for later lookup. AddToTexture registers textures
 * once per (item, Type) pair. GenerateTexture runs a coroutine that deduplicates and packs them,
 * and GetRects returns the rectangles only after that coroutine has finished. The shared instance
 * owns the item list, the atlas and a static texture cache, and Clean resets all three.
 */
using System.Collections.Generic;
using System.Linq;
using IEnumerator = System.Collections.Generic.IEnumerator<byte>;
using ME;
using MW2.Database;
using Rect = MW2.SpriteRender.Utilities.Rect;
using UnityEngine;

namespace MW2.Managers {
    
    public class SkinsManager : BaseManager<SkinsManager>
    {

        /// <summary>
        /// Maps each source texture to the texture used for packing; it is cleared after packing
        /// and by Clean.
        /// </summary>
        private static Dictionary<Texture2D, Texture2D> textureFromSpriteCache = new Dictionary<Texture2D, Texture2D>();

        public Texture texture;
        public List<Item> items = new List<Item>();

        public static void Clean()
        {

            textureFromSpriteCache.Clear();

            // The atlas is destroyed explicitly because it is a Unity object that garbage
            // collection does not free.
            if (SkinsManager.instance.texture != null)
            {

                UnityEngine.Object.Destroy(SkinsManager.instance.texture);
                SkinsManager.instance.texture = null;

            }

            SkinsManager.instance.items.Clear();

        }

        /// <summary>
        /// Types not listed, such as Building or the fly types, get 1.
        /// </summary>
        public static float GetScale(Type type) {
            switch (type) {
                case Type.UnitDowngrading: return 0.5f;
                case Type.UnitShadow:
                case Type.UnitEffect:
                    return 0.5f;
                case Type.UnitWeapon: return 0.5f;
                case Type.UnitSprite: return 0.9f;
            }
            return 1f;
        }

        public static void AddToTexture(DatabaseItemBase info, Type type, Texture2D[] sprites) {

            // A repeated call for the same item and Type is ignored, so the earlier textures are
            // kept.
            if (SkinsManager.IsLoaded(info, type) == false) {

                const TextureFormat format = TextureFormat.ARGB32;

                var item = new Item();
                item.objectInfo = info;
                item.type = type;
                item.textures = SkinsManager.TexturesFromSprites(sprites, format, SkinsManager.GetScale(type));
                SkinsManager.instance.items.Add(item);

            }

        }

        static bool IsLoaded(DatabaseItemBase info, Type type) {

            return System.Linq.Enumerable.Any(SkinsManager.instance.items, x => x.type == type && x.objectInfo == info);
            
        }

        public enum Type {

            UnitSprite,
            UnitDowngrading,
            UnitShadow,
            UnitWeapon,
            UnitEffect,
            UnitFly1,
            UnitFly2,
            UnitFlyShadow,
            Building,
            UnitFlyEffect1,
            UnitFlyEffect2,
            UnitSkeleton,
            UnitChickenSprite,
            UnitChickenShadow,
            UnitChickenEffect,
        };

        [System.Serializable]
        public class Item {

            public DatabaseItemBase objectInfo;
            public Type type;
            public Texture2D[] textures;
            public Rect[] gameRects;

        }

        /// <summary>
        /// Returns null if the pair was never added or the atlas has not been generated yet, since
        /// gameRects is only set by GenerateTexture.
        /// </summary>
        public static Rect[] GetRects(DatabaseItemBase info, Type type) {

            for (int i = 0; i < SkinsManager.instance.items.Count; ++i) {

                var item = SkinsManager.instance.items[i];
                if (item.type != type || item.objectInfo != info) continue;

                return item.gameRects;

            }

            return null;

        }

        public static void GenerateTexture(System.Action<Texture> callback) {
            
            Coroutines.Run(SkinsManager.instance.GenerateTexture_INTERNAL(callback));

        }

        IEnumerator GenerateTexture_INTERNAL(System.Action<Texture> callback) {

            LongrunTimer lr = new LongrunTimer(true);
            TextureFormat format = TextureFormat.ARGB32;

            Texture2D texture = new Texture2D(1, 1, format, false, true);
            var items = SkinsManager.instance.items;
            var indeces = new List<int>();
            var textures = ListPool<Texture2D>.Get();
            // The first pass builds a list of unique textures and, for every texture slot of every
            // item in order, the index of its entry. For example, items [t1,t2] and [t2,t3] give
            // textures [t1,t2,t3] and indeces [0,1,1,2].
            for (int i = 0; i < items.Count; ++i) {

                var item = items[i];
                if (item == null) continue;
                if (item.textures == null) continue;
                for (int j = 0; j < item.textures.Length; ++j) {

                    var arrIndex = textures.IndexOf(item.textures[j]);
                    if (arrIndex < 0) {

                        indeces.Add(textures.Count);
                        textures.Add(item.textures[j]);

                    } else {
                        
                        indeces.Add(arrIndex);

                    }

                    // Yields a frame when the timer reports the work has run long, then restarts
                    // it.
                    if (lr.ShouldPause() == true) {

                        yield return 0;
                        lr.Reset();

                    }
                    
                }

            }

            // Packs with no padding into at most 4096 pixels per side and makes the atlas
            // non-readable; the returned rects are normalized 0 to 1, hence the scaling by width
            // and height below.
            var allRects = texture.PackTextures(textures.ToArray(), 0, 4096, true);
            int w = texture.width;
            int h = texture.height;
            int k = 0;
            // The second pass must skip exactly the same items as the first so that k stays
            // aligned with indeces.
            for (int i = 0; i < items.Count; ++i) {

                var item = items[i];
                if (item == null) continue;
                if (item.textures == null) continue;
                item.gameRects = new Rect[item.textures.Length];
                for (int j = 0; j < item.textures.Length; ++j) {

                    var refIndex = indeces[k++];
                    var rect = allRects[refIndex];
                    // A sprite pivoted at its centre is built over the pixel rect and passed to
                    // ConvertToTextureCoords to produce the stored Rect.
                    var sprite = Sprite.Create(texture, new UnityEngine.Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h), Vector2.one * 0.5f);
                    item.gameRects[j] = MW2.SpriteRender.Utilities.ConvertToTextureCoords(sprite);

                    if (lr.ShouldPause() == true) {

                        yield return 0;
                        lr.Reset();

                    }

                }
                
                // Dropping the source textures means a later GenerateTexture call skips this item
                // and leaves its gameRects untouched.
                item.textures = null;

            }

            textures.Clear();
            textureFromSpriteCache.Clear();
            ListPool<Texture2D>.Release(textures);

            SkinsManager.instance.texture = texture;
            callback.Invoke(texture);
			
        }

        static Texture2D[] TexturesFromSprites(Texture2D[] sprites, TextureFormat format, float scale) {

            var list = new Texture2D[sprites.Length];
            for (int i = 0; i < list.Length; ++i) {
                var pixels = sprites[i];
                list[i] = SkinsManager.TextureFromSprite(pixels, format, scale);
            }

            return list;

        }

        /// <summary>
        /// Null input logs an error and yields a null entry; otherwise the texture is returned as
        /// given and recorded in the cache against itself.
        /// </summary>
        static Texture2D TextureFromSprite(Texture2D sprite, TextureFormat format, float scale) {

            if (sprite == null) {

                Debug.LogErrorFormat("NULL sprite data {0}", format);
                return null;

            }

            Texture2D texture;
            if (SkinsManager.textureFromSpriteCache.TryGetValue(sprite, out texture) == false) {
                
                texture = sprite;
                SkinsManager.textureFromSpriteCache.Add(sprite, texture);
                
            }
            return texture;
			
        }

    }

}
