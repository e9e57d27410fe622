// Stand-in for the ME plug-in's fast sprite renderer: collects sprite data per layer into the particle-system drawer of src/ME each frame; draws nothing itself.
using System.Collections.Generic;
using UnityEngine;

namespace ME {

    public class FSREngineRenderer : Engine {

        /// <summary>Layers the drawer keeps; sprite data for a higher layer is dropped.</summary>
        public uint layersCount = 2;
        public float additiveCameraClipSize;

        private readonly List<FSRSpriteAnimation> animations = new List<FSRSpriteAnimation>();
        private readonly List<FSRSpriteRenderer> renderers = new List<FSRSpriteRenderer>();
        private uint capacity;
        private float scaleFactor = 1f;
        private Vector2 offset;
        private Texture atlas;

        public void Register(FSRSpriteAnimation animation) {
            if (this.animations.Contains(animation) == false) this.animations.Add(animation);
        }

        public void Unregister(FSRSpriteAnimation animation) => this.animations.Remove(animation);

        public void Register(FSRSpriteRenderer renderer) {
            if (this.renderers.Contains(renderer) == false) this.renderers.Add(renderer);
        }

        public void Unregister(FSRSpriteRenderer renderer) => this.renderers.Remove(renderer);

        /// <summary>Makes room for count sprites per layer (a new drawer when the count changes).</summary>
        public new void Emit(uint count) {
            if (this.drawer != null && this.capacity == count) return;
            this.drawer?.Free();
            this.capacity = count;
            this.drawer = new FastSpriteRendererParticles();
            this.drawer.Initialize(count, this.layersCount, RENDER_MODE.RE_DIRECT);
            this.drawer.SetScaleFactor(this.scaleFactor);
            this.drawer.SetOffset(this.offset);
            if (this.atlas != null) this.drawer.SetAtlas(this.atlas);
        }

        /// <summary>The texture the sprite rects (texX, texY, texWidth, texHeight) refer to.</summary>
        public void SetAtlas(Texture texture) {
            this.atlas = texture;
            this.drawer?.SetAtlas(texture);
        }

        /// <summary>Shifts every sprite added from now on.</summary>
        public void SetOffset(Vector2 offset) {
            this.offset = offset;
            this.drawer?.SetOffset(offset);
        }

        /// <summary>One sprite for this frame; the rect is in the atlas given to SetAtlas.</summary>
        public void AddData(Sprite sprite, float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY,
            float texX, float texY, float texWidth, float texHeight, float angle, ushort layer) {
            if (this.drawer == null || layer >= this.layersCount) return;
            this.drawer.AddData(x, y, z, red, green, blue, alpha, scaleX, scaleY, texX, texY, texWidth, texHeight, angle, layer);
        }

        public void ResetCounter() => this.drawer?.ResetCounter();

        public void SetAdditiveCameraClipSize(float size) {
            this.additiveCameraClipSize = size;
            if (this.camera != null) this.camera.farClipPlane = this.cameraClipSize + size;
        }

        public void SetScaleFactor(float scale) {
            this.scaleFactor = scale;
            this.drawer?.SetScaleFactor(scale);
        }

        public new void CleanUp() {
            this.drawer?.Free();
            this.drawer = null;
            this.capacity = 0;
        }

        /// <summary>Animates and collects the registered sprites, then hands every layer to the drawer.</summary>
        private void LateUpdate() {
            var deltaTime = Time.deltaTime;
            foreach (var animation in this.animations.ToArray()) animation.OnFSRUpdate(deltaTime);
            foreach (var renderer in this.renderers.ToArray()) renderer.OnFSRRenderObject();
            if (this.drawer == null) return;
            this.drawer.SetDepth(this.depth);
            this.drawer.Prepare(true);
            for (ushort layer = 0; layer < this.layersCount; ++layer) this.drawer.Update(layer);
            this.drawer.Finish();
        }

        private void OnDestroy() => this.CleanUp();

    }

}
