/*
 * Implements the sprite-renderer interface on top of Unity particle systems. Each layer gets its
 * own ParticleEntity, which owns one particle system, a particle array and per-particle custom
 * data holding the atlas rectangle. SetData and AddData apply the shared offset, depth and scale
 * factor before storing a sprite in a layer. Update then pushes that layer's filled particles to
 * its system. Prepare only switches distance sorting on each layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ME {
    public partial class FastSpriteRendererParticles : IFastSpriteRenderer {
        private Material particleMat;
        private ParticleEntity[] particleSystems;

        private float depth;
        private Vector2 offset;

        public uint layersCount;
        public uint capacity;

        private float scaleFactor = 1;

        /// <summary>
        /// A layersCount of 0 is raised to 1, so there is always at least one layer. All layers
        /// share one material built from the Particles/CustomUV shader.
        /// </summary>
        bool IFastSpriteRenderer.Initialize(uint capacity, uint layersCount, RENDER_MODE mode) {
            this.capacity = capacity;
            if (layersCount == 0) layersCount = 1;
            this.layersCount = layersCount;

            particleMat = new Material(Shader.Find("Particles/CustomUV"));
            particleSystems = new ParticleEntity[layersCount];

            void AddNewParticleSystem(uint id) {
                particleSystems[id] = new ParticleEntity(id, capacity, particleMat);
            }

            for (uint i = 0; i < this.layersCount; ++i) {
                AddNewParticleSystem(i);
            }

            return true;
        }

        void IFastSpriteRenderer.SetScaleFactor(float scale) {
            this.scaleFactor = scale;
        }

        /// <summary>
        /// Destroys each layer's particle system object and drops the arrays. Afterwards, every
        /// method that indexes particleSystems throws until Initialize runs again.
        /// </summary>
        void IFastSpriteRenderer.Free() {
            for (uint i = 0; i < this.layersCount; ++i) {
                particleSystems[i].Free();
            }

            particleSystems = null;
            particleMat = null;
        }

        void IFastSpriteRenderer.SetDepth(float depth) {
            this.depth = depth;
        }

        void IFastSpriteRenderer.SetOffset(Vector2 offset) {
            this.offset = offset;
        }

        /// <summary>
        /// Always returns 0. ToggleSort skips layers whose sort flag already matches doSort.
        /// </summary>
        long IFastSpriteRenderer.Prepare(bool doSort) {
            for (uint i = 0; i < layersCount; ++i) {
                particleSystems[i].ToggleSort(doSort);
            }

            return 0;
        }

        void IFastSpriteRenderer.Finish() {
        }

        /// <summary>
        /// layer must be below layersCount. Only this call hands a layer's first counter particles
        /// to its particle system.
        /// </summary>
        void IFastSpriteRenderer.Update(ushort layer) {
            particleSystems[layer].Update();
        }

        /// <summary>
        /// Sets the texture on the shared material, so every layer uses the same atlas.
        /// </summary>
        void IFastSpriteRenderer.SetAtlas(Texture texture) {
            particleMat.mainTexture = texture;
        }

        void IFastSpriteRenderer.SetAtlas(System.IntPtr texturePtr) {
        }

        void IFastSpriteRenderer.ToggleBlending(bool doBlending) {
        }

        void IFastSpriteRenderer.SetTransform(ref Matrix4x4 worldMatrix, ref Matrix4x4 projectionMatrix) {
        }

        void IFastSpriteRenderer.Render(Camera camera) {
        }

        /// <summary>
        /// Sets every layer's fill position back to 0, so AddData starts overwriting from the first
        /// slot. Old particle values stay in the arrays.
        /// </summary>
        void IFastSpriteRenderer.ResetCounter() {
            for (uint i = 0; i < layersCount; ++i) {
                particleSystems[i].counter = 0;
            }
        }

        /// <summary>
        /// SetData never moves counter. Slots it writes past counter reach the particle system
        /// through Update only after this call covers them. count is cast to int, so values above
        /// int.MaxValue become negative.
        /// </summary>
        void IFastSpriteRenderer.IncreaseCounter(ushort layer, uint count) {
            particleSystems[layer].counter += (int) count;
        }

        /// <summary>
        /// Adds offset to x and y and depth to z, and multiplies both sizes by scaleFactor. The
        /// values are then written into the given slot of the layer. The layer's counter is not
        /// changed.
        /// </summary>
        void IFastSpriteRenderer.SetData(uint index, float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX,
            float texY, float texWidth, float texHeight, float angle, ushort layer) {
            if (index > capacity) return;

            particleSystems[layer].SetData(index, x + offset.x, y + offset.y, z + depth, red, green, blue, alpha, scaleX * scaleFactor, scaleY * scaleFactor, texX, texY,
                texWidth, texHeight, angle);
        }

        /// <summary>
        /// Applies the same adjustments as SetData, but writes at the layer's counter and advances
        /// it. Once the layer stops accepting sprites, further calls are dropped without notice.
        /// </summary>
        void IFastSpriteRenderer.AddData(float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX, float texY,
            float texWidth, float texHeight, float angle, ushort layer) {
            particleSystems[layer].AddData(x + offset.x, y + offset.y, z + depth, red, green, blue, alpha, scaleX * scaleFactor, scaleY * scaleFactor, texX, texY, texWidth,
                texHeight, angle);
        }

        private partial class ParticleEntity {
            /// <summary>
            /// Id, capacity and material are kept so the particle system can be rebuilt with the
            /// same settings after its object is destroyed.
            /// </summary>
            private uint _id;
            private uint _capacity;
            private Material _material;
            private ParticleSystem _particleSystemResource;

            public ParticleEntity(uint id, uint capacity, Material mat) {
                _id = id;
                _capacity = capacity;
                _material = mat;
                this.particleSystem = CreateParticleSystem(id, capacity, mat);
            }

            /// <summary>
            /// The getter relies on Unity's object truthiness. A system that is null or already
            /// destroyed is recreated from the saved id, capacity and material on the next access.
            /// </summary>
            private ParticleSystem particleSystem {
                get {
                    if (!_particleSystemResource) {
                        _particleSystemResource = CreateParticleSystem(_id, _capacity, _material);
                    }

                    return _particleSystemResource;
                }

                set => _particleSystemResource = value;
            }

            /// <summary>
            /// Indexed in step with customData: slot i of each describes the same sprite.
            /// </summary>
            private ParticleSystem.Particle[] data;
            private List<Vector4> customData;
            /// <summary>
            /// Count of filled slots from the start of the arrays. Update sends this many
            /// particles, and AddData writes at this index.
            /// </summary>
            public int counter;

            /// <summary>
            /// Goes through the property, so a system that is already destroyed is first recreated
            /// and then destroyed again. Object.Destroy removes the object at the end of the frame.
            /// </summary>
            public void Free() {
                Object.Destroy(particleSystem.gameObject);

                data = null;
                customData = null;
            }

            /// <summary>
            /// Starts true, so ToggleSort(true) returns early until a ToggleSort(false) has run.
            /// Until then, the renderer's initial sort mode stays in place.
            /// </summary>
            private bool doSort = true;

            public void ToggleSort(bool doSort) {
                if (this.doSort == doSort) return;

                this.doSort = doSort;

                particleSystem.GetComponent<ParticleSystemRenderer>().sortMode = this.doSort ? ParticleSystemSortMode.Distance : ParticleSystemSortMode.None;
            }

            /// <summary>
            /// SetParticles takes the first counter entries of data. The custom data list goes to
            /// the Custom1 stream, carrying each particle's atlas rectangle.
            /// </summary>
            public void Update() {
                particleSystem.SetParticles(data, counter);

                particleSystem.SetCustomParticleData(customData, ParticleSystemCustomData.Custom1);
            }

            /// <summary>
            /// Writes the given slot directly. It does not move counter.
            /// </summary>
            public void SetData(uint index, float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX, float texY, float texWidth, float texHeight,
                float angle) {
                // Infinite remaining lifetime keeps the particle from expiring between updates.
                data[index].remainingLifetime = float.PositiveInfinity;
                data[index].position = new Vector3(x, y, z);
                // The angle is taken as radians: 1.5708 becomes about 90 degrees.
                data[index].rotation = angle * Mathf.Rad2Deg;
                data[index].startSize3D = new Vector3(scaleX, scaleY, 1);
                // Each channel is scaled to 0..255 and cast to byte, so 1.0 gives 255 and 0.5
                // gives 127. Values outside 0..1 are not clamped before the cast.
                data[index].startColor = new Color32((byte) (255 * red), (byte) (255 * green), (byte) (255 * blue), (byte) (255 * alpha));

                // The atlas rectangle is packed as x, y, width, height.
                customData[(int) index] = new Vector4(texX, texY, texWidth, texHeight);
            }

            public void AddData(float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX, float texY, float texWidth, float texHeight,
                float angle) {
                // Stops accepting sprites once counter reaches data.Length - 1.
                if (counter == data.Length - 1)
                {
                    return;
                }
                data[counter].remainingLifetime = float.PositiveInfinity;
                data[counter].position = new Vector3(x, y, z);
                data[counter].rotation = angle * Mathf.Rad2Deg;
                data[counter].startSize3D = new Vector3(scaleX, scaleY, 1);
                data[counter].startColor = new Color32((byte) (255 * red), (byte) (255 * green), (byte) (255 * blue), (byte) (255 * alpha));
                customData[counter] = new Vector4(texX, texY, texWidth, texHeight);
                counter++;
            }
        }
    }
}
