using System;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using Rect = MW2.SpriteRender.Utilities.Rect;

namespace MW2.Database
{
    /// <summary>
    /// Halo sprites drawn on units under a skill effect. Each skill item draws one effect type in
    /// one of OffsetsCount slots (0 under the unit, 1 and 2 over it, 2 first), with one sprite per
    /// orientation. The sprites go into the shared atlas through SkinsManager, like the unit's.
    /// </summary>
    public class SkillEffectInfo : DatabaseItem<SkillEffectInfo>
    {
        public const int OffsetsCount = 3;

        public enum EffectType : byte
        {
            None,
            Freeze,
            Negative,
        }

        public enum Offset : byte
        {
            Bottom,
            Middle,
            Top,
        }

        [Serializable]
        public class SkillItem
        {
            public EffectType effectType;
            public Offset offset;
            public Item[] items;
        }

        /// <summary>
        /// Sprites of one orientation: walking, the two flying frames and the chicken variant. An
        /// unset flying or chicken sprite falls back to the walking one.
        /// </summary>
        [Serializable]
        public class Item
        {
            public ResourceAuto resource;
            public ResourceAuto fly1Resource;
            public ResourceAuto fly2Resource;
            public ResourceAuto chickenResource;
        }

        [Header("Visual")]
        public SkillItem[] skillItems;

        private Rect[] runtimeRects = null;
        private Rect[] runtimeFly1 = null;
        private Rect[] runtimeFly2 = null;
        private Rect[] runtimeChicken = null;

        /// <summary>
        /// The sprites of all skill items are registered as one list per type, skill item after
        /// skill item, which is the order GetRectIndex follows.
        /// </summary>
        public void OnLoad(bool loadChicken, Action callback)
        {
            this.OnUnload();

            var count = this.GetRectIndex(this.skillItems.Length, 0);
            var sprites = new Texture2D[count];
            var fly1 = new Texture2D[count];
            var fly2 = new Texture2D[count];
            var chicken = new Texture2D[count];
            var k = 0;
            for (var i = 0; i < this.skillItems.Length; ++i)
            {
                var items = this.skillItems[i].items;
                for (var j = 0; j < items.Length; ++j, ++k)
                {
                    var item = items[j];
                    sprites[k] = Load(item.resource, null);
                    fly1[k] = Load(item.fly1Resource, sprites[k]);
                    fly2[k] = Load(item.fly2Resource, sprites[k]);
                    chicken[k] = Load(item.chickenResource, sprites[k]);
                }
            }

            SkinsManager.AddToTexture(this, SkinsManager.Type.UnitEffect, sprites);
            SkinsManager.AddToTexture(this, SkinsManager.Type.UnitFlyEffect1, fly1);
            SkinsManager.AddToTexture(this, SkinsManager.Type.UnitFlyEffect2, fly2);
            if (loadChicken == true)
            {
                SkinsManager.AddToTexture(this, SkinsManager.Type.UnitChickenEffect, chicken);
            }

            callback();
        }

        private static Texture2D Load(ResourceAuto resource, Texture2D fallback)
        {
            var texture = resource != null ? resource.GetDirectRef<Texture2D>() : null;
            return texture != null ? texture : fallback;
        }

        /// <summary>
        /// Clears only the cached rects, as UnitInfo does; the atlas keeps the sprites.
        /// </summary>
        public void OnUnload()
        {
            this.runtimeRects = null;
            this.runtimeFly1 = null;
            this.runtimeFly2 = null;
            this.runtimeChicken = null;
        }

        public Rect GetRect(int skillItemIndex, int index)
        {
            return this.GetRects(ref this.runtimeRects, SkinsManager.Type.UnitEffect)[this.GetRectIndex(skillItemIndex, index)];
        }

        public Rect GetFlyRect1(int skillItemIndex, int index)
        {
            return this.GetRects(ref this.runtimeFly1, SkinsManager.Type.UnitFlyEffect1)[this.GetRectIndex(skillItemIndex, index)];
        }

        public Rect GetFlyRect2(int skillItemIndex, int index)
        {
            return this.GetRects(ref this.runtimeFly2, SkinsManager.Type.UnitFlyEffect2)[this.GetRectIndex(skillItemIndex, index)];
        }

        /// <summary>
        /// Falls back to the walking sprite when the chicken sprites were not loaded.
        /// </summary>
        public Rect GetChickenRect(int skillItemIndex, int index)
        {
            var rects = this.GetRects(ref this.runtimeChicken, SkinsManager.Type.UnitChickenEffect);
            if (rects == null) return this.GetRect(skillItemIndex, index);
            return rects[this.GetRectIndex(skillItemIndex, index)];
        }

        /// <summary>
        /// An empty cached array counts as not cached, so it is asked for again after packing.
        /// </summary>
        private Rect[] GetRects(ref Rect[] cache, SkinsManager.Type type)
        {
            if (cache == null || cache.Length == 0)
            {
                cache = SkinsManager.GetRects(this, type);
            }
            return cache;
        }

        private int GetRectIndex(int skillItemIndex, int index)
        {
            for (var i = 0; i < skillItemIndex; ++i)
            {
                index += this.skillItems[i].items.Length;
            }
            return index;
        }
    }
}
