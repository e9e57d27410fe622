/*
 * Tracks fog of war as a 64x64 grid of alpha values for each battle player, where alpha above zero
 * means visible. OnLoadEnd allocates one grid and texture per player, fills every cell with alpha
 * 1, and binds the first texture to the fog material. OnBattleStarted passes that material to the
 * HUD and marks the module ready. Each frame callers clear observers with BeginUpdate and register
 * them with Add; Update then raises alpha inside each observer's ellipse, decays every cell, and
 * Bake uploads the arrays to the textures. IsVisible samples the first player's grid.
 */
using UnityEngine.UI;

namespace MW2.Gameplay.Modules.FogOfWar
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Extensions;
    using Gameplay;

    [Serializable]
    public class Module : ModuleBase
    {
        /// <summary>
        /// Grid resolution in cells; a position maps to a cell by position / screenSize * WIDTH (or
        /// HEIGHT).
        /// </summary>
        public const int WIDTH = 64;
        public const int HEIGHT = 64;
        /// <summary>
        /// Static, so every instance shares it; OnLoadEnd sets it true, and while it is false
        /// Update, BeginUpdate and Add return early.
        /// </summary>
        public static bool enabled;

        /// <summary>
        /// Seconds for an unobserved cell to fade from 1 to 0, and for an observed one to rise from
        /// 0 to 1; both are static and OnLoadEnd resets them to 3 and 2.
        /// </summary>
        public static float fadeOutTime = 3f;
        public static float fadeInTime = 2f;

        /// <summary>
        /// Indexed like battle.players.players; active holds the 64x64 textures and activeArr their
        /// CPU-side pixels, which UpdateData edits and Bake copies in.
        /// </summary>
        public Texture2D[] active;
        public Texture2D[] undiscovered;
        public Color[][] activeArr;
        
        public RenderTexture grabTexture;
        public RenderTexture undiscoveredTextureDst;
        public RenderTexture undiscoveredTextureSrc;
        
        public Vector2 screenSize;
        
        public Material material;
        public Material materialGrab;

        int screenSizeX;
        int screenSizeY;

        /// <summary>
        /// Set true only in OnBattleStarted; until then IsVisible reports every position as
        /// visible.
        /// </summary>
        bool inited;

        /// <summary>
        /// Keyed by a hash of the observer's grid cell, so one entry survives per cell; OnLoadEnd
        /// replaces it with a dictionary of capacity 1000.
        /// </summary>
        Dictionary<long, Observer> observers = new Dictionary<long, Observer>();
        public struct Observer
        {

            public int owner;
            public Vector2 position;
            public int range;

        }

        
        public Module(Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root) : base(battle, root)
        {
            
        }

        public override void OnLoadEnd()
        {
            base.OnLoadEnd();

            FogOfWar.Module.fadeOutTime = 3f;
            FogOfWar.Module.fadeInTime = 2f;
            enabled = true;
            inited = false;

            // The layout root's size is the span that the grid's 64 cells cover along each axis.
            this.screenSize = ((RectTransform) this.root.GetWindow().GetLayoutRoot()).sizeDelta;
            this.material = root.fowMaterial;
            this.screenSizeX = (int)this.screenSize.x;
            this.screenSizeY = (int)this.screenSize.y;

            var playersArray = this.battle.players.players;
            this.active = new Texture2D[playersArray.Length];
            this.activeArr = new Color[playersArray.Length][];
            this.undiscovered = new Texture2D[playersArray.Length];
            for (var i = 0; i < this.active.Length; ++i)
            {

                this.active[i] = new Texture2D(WIDTH, HEIGHT, TextureFormat.ARGB32, false);
                this.activeArr[i] = new Color[WIDTH * HEIGHT];
                // Screen-sized, unlike the 64x64 grid; this class only re-applies these textures
                // in Bake.
                this.undiscovered[i] = new Texture2D(screenSizeX, screenSizeY, TextureFormat.ARGB32, false);
                
                for (var j = 0; j < activeArr[i].Length; ++j)
                {
                    // Every cell starts at alpha 1, so it counts as visible until it goes
                    // unobserved for about fadeOutTime seconds.
                    this.activeArr[i][j] = new Color(1f, 1f, 1f, 1f);
                }

                this.active[i].SetPixels(this.activeArr[i]);
                this.active[i].Apply(false, false);

            }

            // The material shows only the first player's grid.
            this.material.SetTexture("_MainTex", this.active[0]);

            this.observers = new Dictionary<long, Observer>(1000);

        }

        public override void OnUnload(System.Action callback)
        {
            base.OnUnload(callback);
        }

        public override void OnBattleStarted()
        {

            base.OnBattleStarted();

            // The explicit cast throws InvalidCastException if the HUD controller is another type.
            var controller = (MW2.UI.Gameplay.HUD.HUDControllerComponent)this.root.hudScreen.GetController();
            controller.ShowFOW(this.material);
            this.inited = true;
            
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // Skips fading and uploading while disabled, with no battle, or while paused or
            // stopped, so the grid keeps its alpha values until play resumes.
            if (FogOfWar.Module.enabled == false) return;
            if (Battle.current == null) return;
            if (Battle.current.status == Battle.Status.Paused || Battle.current.status == Battle.Status.Stopped) return;

            // UpdateData must run before Bake so that this frame's alpha changes reach the
            // textures.
            this.UpdateData(deltaTime);
            this.Bake();

        }

        public void BeginUpdate()
        {

            if (FogOfWar.Module.enabled == false) return;
            if (Battle.current == null) return;
            if (Battle.current.status == Battle.Status.Paused || Battle.current.status == Battle.Status.Stopped) return;

            // Observers are rebuilt each frame; any observer not re-added before the next Update
            // stops revealing, and its cells begin to fade.
            this.observers.Clear();

        }

        public void Bake()
        {

            if (Battle.current == null) return;
            if (Battle.current.status == Battle.Status.Paused || Battle.current.status == Battle.Status.Stopped) return;

            for (int i = 0; i < this.active.Length; ++i)
            {

                // SetPixels copies the whole array, alpha included, and Apply uploads it without
                // mipmaps while keeping the texture readable.
                this.active[i].SetPixels(this.activeArr[i]);
                this.active[i].Apply(updateMipmaps: false, makeNoLongerReadable: false);
                this.undiscovered[i].Apply(updateMipmaps: false, makeNoLongerReadable: false);

            }

        }

        public void Add(Player owner, Vector2 position, int range)
        {

            if (FogOfWar.Module.enabled == false) return;
            // Only units of the local, non-bot, non-neutral player reveal fog; calls for other
            // owners are ignored.
            if (owner.info.isNeutral == true) return;
            if (owner.isLocalNotBot == false) return;

            // The grid cell serves only as the dictionary key; for example, x 640 on a 1280-wide
            // screen gives 640 / 1280 * 64 = 32.
            var x = Mathf.RoundToInt(position.x / this.screenSize.x * WIDTH);
            var y = Mathf.RoundToInt(position.y / this.screenSize.y * HEIGHT);
            var hash = ME.Utilities.GetHash(x, y);
            // Two observers that round to the same cell merge: the first position and owner stay,
            // and the larger range wins.
            if (this.observers.TryGetValue(hash, out var observer) == false) {
                this.observers.Add(hash, new Observer() {
                    owner = owner.index,
                    position = position,
                    range = range
                });
            } else {
                if (range > observer.range) {

                    observer.range = range;
                    // observer is a struct copy, so the raised range must be stored back into the
                    // dictionary.
                    this.observers[hash] = observer;

                }
            }

        }

        public bool IsVisible(Player owner, Vector2 position) {

            float alpha;
            return this.IsVisible(owner, position, out alpha);

        }

        public bool IsVisible(Player owner, Vector2 position, out float alpha)
        {

            alpha = 1f;
            // Before the battle starts, and for neutral owners, every position counts as visible
            // with alpha 1.
            if (this.inited == false) return true;
            if (owner.info.isNeutral == true) return true;
           
            // Positions are taken as centred on the screen, so this offset moves them into a
            // 0-based range before scaling; for example, (0, 0) maps to cell (32, 32), index 32 +
            // 32 * 64 = 2080.
            position.x += this.screenSize.x * 0.5f;
            position.y += this.screenSize.y * 0.5f;

            // Reads the first player's grid whatever owner is passed; clamping keeps off-screen
            // positions on the nearest edge cell.
            var activeArr = this.activeArr[0];
            var x = Mathf.Clamp(Mathf.RoundToInt(position.x / this.screenSize.x * WIDTH), 0, WIDTH - 1);
            var y = Mathf.Clamp(Mathf.RoundToInt(position.y / this.screenSize.y * HEIGHT), 0, HEIGHT - 1);
            var idx = x + y * WIDTH;
            alpha = activeArr[idx].a;
            return alpha > 0f;
        }

        void UpdateData(float deltaTime)
        {

            // Each frame every cell loses fadeOutStep of alpha; a cell inside an observer's
            // ellipse gains fadeInStep = fadeIn step + fadeOutStep first, so its net rise is
            // deltaTime / fadeInTime. With 2s and 3s, a seen cell reaches full in about 2s and an
            // unseen one fades out in about 3s.
            var fadeOutStep = (deltaTime / FogOfWar.Module.fadeOutTime);
            var fadeInStep = (deltaTime / FogOfWar.Module.fadeInTime) + fadeOutStep;
            for (int i = 0; i < this.active.Length; ++i)
            {

                var activeArr = this.activeArr[i];

                // Each observer carries an owner, but it raises alpha in every player's grid.
                foreach (var kv in this.observers)
                {

                    var observer = kv.Value;
                    
                    var range = observer.range;
                    var pos = observer.position;
                    // The horizontal radius is range and the vertical radius half of it, in screen
                    // units; for example, range 200 at the centre of a 1280x720 screen covers
                    // columns 22 to 42 and rows 23 to 41.
                    var kw = range;
                    var kh = (int)(range * 0.5f);
                    pos.x += this.screenSize.x * 0.5f;
                    pos.y += this.screenSize.y * 0.5f;
                    var x = Mathf.RoundToInt(pos.x / this.screenSize.x * WIDTH);
                    var y = Mathf.RoundToInt(pos.y / this.screenSize.y * HEIGHT);
                    var left = Mathf.RoundToInt((pos.x - kw) / this.screenSize.x * WIDTH);
                    var bottom = Mathf.RoundToInt((pos.y - kh) / this.screenSize.y * HEIGHT);
                    var right = Mathf.RoundToInt((pos.x + kw) / this.screenSize.x * WIDTH);
                    var top = Mathf.RoundToInt((pos.y + kh) / this.screenSize.y * HEIGHT);
                    var rr = kw * kw;
                    var k_rr = kh * kh;
                    for (int _x = left; _x <= right; ++_x)
                    {

                        for (int _y = bottom; _y <= top; ++_y)
                        {

                            // The bounding box can run past the grid edge; cells outside are
                            // skipped rather than clamped, so an ellipse at the border is cut off.
                            if (_x < 0 || _y < 0 || _x >= WIDTH || _y >= HEIGHT)
                            {
                                continue;
                            }
                            // Cell offsets are converted back to screen units so they can be
                            // tested against the squared radii rr and k_rr.
                            var dx = (_x - x) * this.screenSize.x / WIDTH;
                            var dy = (_y - y) * this.screenSize.y / HEIGHT;
                            if (MW2.Math.IsInEllipse(dx, dy, rr, k_rr) == true)
                            {
                                var gridIdx = _x + _y * WIDTH;
                                var alpha = activeArr[gridIdx].a;
                                alpha += fadeInStep;
                                // Capped at 1 + fadeOutStep so that after the uniform decay
                                // below the cell sits at exactly 1 while it stays observed.
                                if (alpha > 1f + fadeOutStep)
                                {
                                    alpha = 1f + fadeOutStep;
                                }
                                activeArr[gridIdx].a = alpha;
                            }

                        }

                    }
                    
                }

                // Decay runs after all observers are applied, so overlapping ellipses still only
                // cap at 1 + fadeOutStep before this subtraction; alpha never goes below 0.
                for (int j = 0; j < activeArr.Length; ++j) {
                    var alpha = activeArr[j].a;
                    alpha -= fadeOutStep;
                    if (alpha < 0f) alpha = 0;
                    activeArr[j].a = alpha;
                }

            }

        }
      
    }
}
