/*
 * Holds a unit type's texture resources and animation set, registers the textures with
 * SkinsManager under one type key per sprite layer, and hands out the resulting sprite rectangles.
 * OnLoad must run before the rect accessors: it clears every cached rect array, pushes each
 * configured texture group to SkinsManager, then invokes the callback synchronously. Each accessor
 * asks SkinsManager for its rects on first use and keeps them until OnLoad or OnUnload clears the
 * cache. The nested Animations class advances a unit's animation timer each frame, performs weapon
 * swaps during upgrade and downgrade animations, and returns the pose offsets for the current
 * moment.
 */
using MW2.Database.Values;
using MW2.Gameplay.Modules.Units;
using MW2.Managers;
using MW2.Types;
using UnityEngine;
using UnityEngine.UI.Windows;
using Rect = MW2.SpriteRender.Utilities.Rect;

namespace MW2.Database
{
    [System.Serializable]
    public class UnitInfo : DatabaseItem<UnitInfo>
    {
        /// <summary>
        /// Each array is one sprite layer, and its entries are registered in array order. The fly,
        /// fly-shadow, skeleton and chicken arrays may be empty, in which case OnLoad registers
        /// nothing for that layer.
        /// </summary>
        [Header("Visual")]
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesResource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesDowngradingResource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesShadowsResource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesFly1Resource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesFly2Resource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesFlyShadowResource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesSkeletonResource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesChickenResource;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto[] texturesChickenShadowsResource;

        [SerializeField]
        public Animations animations;
        public int fowRange;

        /// <summary>
        /// Rect caches filled lazily by the matching accessor, where null or empty means the next
        /// call fetches from SkinsManager. OnLoad and OnUnload reset all nine to null so the next
        /// accessor call refetches rather than returning rects from an earlier registration.
        /// </summary>
        private Rect[] runtimeSprites = null;
        private Rect[] runtimeSpritesDowngrading = null;
        private Rect[] runtimeShadows = null;
        private Rect[] runtimeFly1 = null;
        private Rect[] runtimeFly2 = null;
        private Rect[] flyShadow = null;
        private Rect[] skeleton = null;
        private Rect[] runtimeChickenSprites = null;
        private Rect[] runtimeChickenShadows = null;

        public float holdDowngradeSpriteDuration = 2.0f;

        public void OnLoad(bool loadChicken, System.Action callback)
        {
            this.runtimeSprites = null;
            this.runtimeSpritesDowngrading = null;
            this.runtimeShadows = null;
            this.runtimeFly1 = null;
            this.runtimeFly2 = null;
            this.flyShadow = null;
            this.skeleton = null;
            this.runtimeChickenSprites = null;
            this.runtimeChickenShadows = null;

            // The three base layers are registered unconditionally, even when their arrays are
            // empty.
            SkinsManager.AddToTexture(this, SkinsManager.Type.UnitSprite, Load(this.texturesResource));
            SkinsManager.AddToTexture(this, SkinsManager.Type.UnitDowngrading, Load(this.texturesDowngradingResource));
            SkinsManager.AddToTexture(this, SkinsManager.Type.UnitShadow, Load(this.texturesShadowsResource));

            // Fly frames are registered only as a pair: if either fly array is empty, neither is
            // registered.
            if (this.texturesFly1Resource.Length > 0 && this.texturesFly2Resource.Length > 0)
            {
                SkinsManager.AddToTexture(this, SkinsManager.Type.UnitFly1, Load(this.texturesFly1Resource));
                SkinsManager.AddToTexture(this, SkinsManager.Type.UnitFly2, Load(this.texturesFly2Resource));
            }
            if (this.texturesFlyShadowResource.Length > 0)
            {
                SkinsManager.AddToTexture(this, SkinsManager.Type.UnitFlyShadow, this.Load(this.texturesFlyShadowResource));
            }
            if (this.texturesSkeletonResource.Length > 0)
            {
                SkinsManager.AddToTexture(this, SkinsManager.Type.UnitSkeleton, this.Load(this.texturesSkeletonResource));
            }
            // Chicken layers are optional per load; when loadChicken is false nothing is
            // registered for the chicken types in this load.
            if (loadChicken == true)
            {
                if (this.texturesChickenResource.Length > 0)
                {
                    SkinsManager.AddToTexture(this, SkinsManager.Type.UnitChickenSprite, this.Load(this.texturesChickenResource));
                }
                if (this.texturesChickenShadowsResource.Length > 0)
                {
                    SkinsManager.AddToTexture(this, SkinsManager.Type.UnitChickenShadow, this.Load(this.texturesChickenShadowsResource));
                }
            }

            // The callback runs once all registrations above have been made; nothing here is
            // deferred.
            callback();
        }
        
        /// <summary>
        /// Resolves each resource to its Texture2D, keeping index order so texture i matches
        /// resource i; an empty array yields an empty texture array.
        /// </summary>
        private Texture2D[] Load(ResourceAuto[] resources)
        {
            var result = new Texture2D[resources.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = resources[i].GetDirectRef<Texture2D>();
            }
            return result;
        }

        public void OnUnload()
        {
            this.runtimeSprites = null;
            this.runtimeSpritesDowngrading = null;
            this.runtimeShadows = null;
            this.runtimeFly1 = null;
            this.runtimeFly2 = null;
            this.flyShadow = null;
            this.skeleton = null;
            this.runtimeChickenSprites = null;
            this.runtimeChickenShadows = null;
        }

        public int GetFowRange()
        {
            return this.fowRange;
        }

        /// <summary>
        /// All rect accessors follow this pattern: an empty array counts as uncached, so a layer
        /// for which SkinsManager returns no rects is queried again on every call.
        /// </summary>
        public Rect[] GetSpriteRects()
        {
            if (this.runtimeSprites == null || this.runtimeSprites.Length == 0)
            {
                this.runtimeSprites = SkinsManager.GetRects(this, SkinsManager.Type.UnitSprite);
            }
            return this.runtimeSprites;
        }

        /// <summary>
        /// Returns null without querying SkinsManager when no fly-1 resources are configured.
        /// </summary>
        public Rect[] GetFly1Rects()
        {
            if (this.texturesFly1Resource == null || this.texturesFly1Resource.Length == 0)
            {
                return null;
            }
            if (this.runtimeFly1 == null || this.runtimeFly1.Length == 0)
            {
                this.runtimeFly1 = SkinsManager.GetRects(this, SkinsManager.Type.UnitFly1);
            }
            return this.runtimeFly1;
        }

        /// <summary>
        /// Same as GetFly1Rects, gated only on the fly-2 resource array.
        /// </summary>
        public Rect[] GetFly2Rects()
        {
            if (this.texturesFly2Resource == null || this.texturesFly2Resource.Length == 0)
            {
                return null;
            }
            if (this.runtimeFly2 == null || this.runtimeFly2.Length == 0)
            {
                this.runtimeFly2 = SkinsManager.GetRects(this, SkinsManager.Type.UnitFly2);
            }
            return this.runtimeFly2;
        }

        /// <summary>
        /// Returns null without querying SkinsManager when no fly-shadow resources are configured.
        /// </summary>
        public Rect[] GetFlyShadowRects()
        {
            if (this.texturesFlyShadowResource == null || this.texturesFlyShadowResource.Length == 0)
            {
                return null;
            }
            if (this.flyShadow == null || this.flyShadow.Length == 0)
            {
                this.flyShadow = SkinsManager.GetRects(this, SkinsManager.Type.UnitFlyShadow);
            }
            return this.flyShadow;
        }

        public Rect[] GetSpriteRectsDowngrading()
        {
            if (this.runtimeSpritesDowngrading == null || this.runtimeSpritesDowngrading.Length == 0)
            {
                this.runtimeSpritesDowngrading = SkinsManager.GetRects(this, SkinsManager.Type.UnitDowngrading);
            }
            return this.runtimeSpritesDowngrading;
        }

        public Rect[] GetShadowRects()
        {
            if (this.runtimeShadows == null || this.runtimeShadows.Length == 0)
            {
                this.runtimeShadows = SkinsManager.GetRects(this, SkinsManager.Type.UnitShadow);
            }
            return this.runtimeShadows;
        }

        /// <summary>
        /// Unlike the fly accessors, this one does not check its resource array first; it asks
        /// SkinsManager whenever its cache is empty.
        /// </summary>
        public Rect[] GetSkeletonRects()
        {
            if (this.skeleton == null || this.skeleton.Length == 0)
            {
                this.skeleton = SkinsManager.GetRects(this, SkinsManager.Type.UnitSkeleton);
            }
            return this.skeleton;
        }

        public Rect[] GetChickenRects()
        {
            if (this.runtimeChickenSprites == null || this.runtimeChickenSprites.Length == 0)
            {
                this.runtimeChickenSprites = SkinsManager.GetRects(this, SkinsManager.Type.UnitChickenSprite);
            }
            return this.runtimeChickenSprites;
        }
        public Rect[] GetChickenshadowRects()
        {
            if (this.runtimeChickenShadows == null || this.runtimeChickenShadows.Length == 0)
            {
                this.runtimeChickenShadows = SkinsManager.GetRects(this, SkinsManager.Type.UnitChickenShadow);
            }
            return this.runtimeChickenShadows;
        }

        [System.Serializable]
        public class Animations
        {
            public UnitAnimation walk;
            public UnitAnimation upgrading;
            public UnitAnimation downgrading;

            public Animations() { }

            /// <summary>
            /// Advances unit.animationTimer, a position within a 0..1 cycle, and returns the pose
            /// of the chosen animation at that position.
            /// </summary>
            public AnimationParameters Apply(float deltaTime, Unit unit, int orientation)
            {
                // Upgrade wins when both flags are set; otherwise downgrade, otherwise walk.
                var animation = this.walk;
                if (unit.needUpgrade == true || unit.needDowngrade == true)
                {
                    animation = unit.needUpgrade == true ? this.upgrading : this.downgrading;
                }

                // The timer moves by deltaTime scaled by the animation's speed, so with speed 2 a
                // full cycle takes 0.5 units of deltaTime.
                unit.animationTimer += deltaTime * animation.speed;

                var downgradeTimer = unit.downgradeTimer;
                // The downgrade timer counts down in unscaled deltaTime and is clamped at zero:
                // 0.1 left with deltaTime 0.3 becomes 0, not -0.2.
                if (downgradeTimer > 0.0f)
                {
                    downgradeTimer -= deltaTime;
                    downgradeTimer = Mathf.Max(0.0f, downgradeTimer);
                    unit.downgradeTimer = downgradeTimer;
                }

                if (unit.needUpgrade == true || unit.needDowngrade == true)
                {
                    // An upgrade swaps the weapon at the halfway point of the cycle; setting the
                    // upgrading flag keeps this swap from repeating on later frames.
                    if (unit.needUpgrade == true && unit.upgrading == false && unit.animationTimer >= 0.5f)
                    {
                        unit.weapon = unit.newWeapon;
                        unit.UpdateWeapon();
                        unit.upgrading = true;
                    }

                    // At the end of the cycle a downgrade applies its weapon swap, both flags
                    // clear and the timer restarts at 0, so the next frame selects walk.
                    if (unit.animationTimer >= 1f)
                    {
                        if (unit.needDowngrade == true)
                        {
                            unit.weapon = unit.newWeapon;
                            unit.UpdateWeapon();
                        }
                        unit.needUpgrade = false;
                        unit.needDowngrade = false;

                        unit.animationTimer = 0.0f;
                    }
                }

                // Wraps by subtracting one cycle and keeping leftover progress: timer 0.9 plus 0.3
                // gives 1.2, which wraps to 0.2. Only one cycle is subtracted per frame.
                if (unit.animationTimer >= 1f) unit.animationTimer -= 1f;

                var currentTime = unit.animationTimer;

                // Angle curves are sampled in degrees and converted to radians here; shadow
                // offsets are fixed per animation rather than sampled.
                return new AnimationParameters
                {
                    angle = animation.GetAngleZ(orientation, currentTime) * Mathf.Deg2Rad,
                    offsetX = animation.GetPositionOffsetX(orientation, currentTime),
                    offsetY = animation.GetPositionOffsetY(orientation, currentTime),
                    weaponOffsetY = animation.GetWeaponOffsetY(orientation, currentTime),
                    weaponAngle = animation.GetWeaponAngleZ(orientation, currentTime) * Mathf.Deg2Rad,
                    shadowSize = animation.GetShadowSize(orientation, currentTime),
                    shadowOffsetX = animation.shadowOffsetX,
                    shadowOffsetY = animation.shadowOffsetY,
                };
            }

            /// <summary>
            /// Always samples the walk animation at the current timer, whatever the unit's upgrade
            /// or downgrade state.
            /// </summary>
            public float GetShadowSize(Unit unit, int orientation)
            {
                var animation = this.walk;
                var currentTime = unit.animationTimer;
                return animation.GetShadowSize(orientation, currentTime);
            }

            /// <summary>
            /// Both angle fields are in radians; the offsets and shadow size come straight from the
            /// animation.
            /// </summary>
            public struct AnimationParameters
            {
                public float angle;
                public float offsetX;
                public float offsetY;
                public float weaponOffsetY;
                public float weaponAngle;
                public float shadowSize;
                public float shadowOffsetX;
                public float shadowOffsetY;
            }
        }
    }
}
