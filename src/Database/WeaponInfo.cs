/*
 * Holds a weapon's level and its sprite items, registers each item's texture with SkinsManager as
 * the UnitWeapon layer on load, and serves the resulting rects by index from a lazily filled cache
 * that OnLoad and OnUnload reset.
 */
using System.Linq;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using Rect = MW2.SpriteRender.Utilities.Rect;

namespace MW2.Database
{
    public class WeaponInfo : DatabaseItem<WeaponInfo>
    {
        [Header("Base")]
        public int level;

        [Header("Visual")]
        public Item[] items;

        private Rect[] runtimeSprites = null;

        public void OnLoad(System.Action callback)
        {
            this.runtimeSprites = null;

            var textures = this.items.Select((x) => x.resource.GetDirectRef<Texture2D>()).ToArray();
            SkinsManager.AddToTexture(this, SkinsManager.Type.UnitWeapon, textures);

            callback.Invoke();
        }

        public void OnUnload()
        {
            this.runtimeSprites = null;
        }

        /// <summary>
        /// The index follows the order of items as registered; an index outside the returned array
        /// throws IndexOutOfRangeException.
        /// </summary>
        public Rect GetRect(int index)
        {
            if (this.runtimeSprites == null || this.runtimeSprites.Length == 0)
            {
                this.runtimeSprites = SkinsManager.GetRects(this, SkinsManager.Type.UnitWeapon);
            }
            return this.runtimeSprites[index];
        }

        [System.Serializable]
        public class Item
        {
            public ResourceAuto resource;
            public Vector2 offset;
            public bool backward;
        }
    }
}
