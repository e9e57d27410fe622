// Stand-in for the ME plug-in: the other half of FastSpriteRendererParticles (src/ME) that makes each layer's particle system and its buffers.
using System.Collections.Generic;
using UnityEngine;

namespace ME {

    public partial class FastSpriteRendererParticles {

        private partial class ParticleEntity {

            /// <summary>A hidden object holding one layer's particle system; the sprite buffers are made once with capacity slots.</summary>
            private ParticleSystem CreateParticleSystem(uint id, uint capacity, Material material) {
                var go = new GameObject("FSR Layer " + id);
                var system = go.AddComponent<ParticleSystem>();
                var renderer = go.GetComponent<ParticleSystemRenderer>();
                if (renderer == null) renderer = go.AddComponent<ParticleSystemRenderer>();
                renderer.sharedMaterial = material;

                if (this.data == null) {
                    this.data = new ParticleSystem.Particle[capacity];
                    this.customData = new List<Vector4>(new Vector4[capacity]);
                }
                return system;
            }

        }

    }

}
