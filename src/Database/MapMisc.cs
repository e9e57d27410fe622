/*
 * Spawns map particle effects at named placeholders under map objects. MapParticles.Attach looks
 * through the children of each MapMisc for MapParticlesPlaceholder components whose holderName is
 * in holderNames. At each match it spawns an instance of itself, parents that instance's particle
 * system to the placeholder, plays it and adds the instance to the caller's list. Stop halts only
 * this instance's own particle system.
 */
namespace MW2.Database {
    using System.Collections.Generic;
    using System.Linq;
    using Gameplay.Scene;
    using Map;
    using UnityEngine;
    using UnityEngine.Extensions;

    public class MapMisc : MonoBehaviour {
        public Material material;
        public ToadVisualizer toad;
    }
    
    [System.Serializable]
    public class MapParticles : MonoBehaviour {

        public string[] holderNames;
        public ParticleSystem mapParticleSystem;

        public void Attach(List<MapMisc> mapObjects, List<MapParticles> mapParticleInstances) {

            // With no particle system set, nothing is spawned and the list is left unchanged.
            if (this.mapParticleSystem == null) return;

            for (var i = 0; i < mapObjects.Count; ++i) {
                var mapObject = mapObjects[i];
                if (mapObject == null) continue;

                var placeholders = mapObject.GetComponentsInChildren<MapParticlesPlaceholder>();

                // A null holderNames throws here for any map object that has at least one
                // placeholder.
                foreach (var placeholder in placeholders.Where(x => this.holderNames.Contains(x.holderName) == true).ToArray()) {
                    var instView = this.Spawn(placeholder.transform.position);
                    var mainEffectTransform = instView.mapParticleSystem;
                    // Parenting makes the effect follow the placeholder, and the zero local
                    // position then puts it exactly on the placeholder.
                    mainEffectTransform.transform.SetParent(placeholder.transform);
                    mainEffectTransform.transform.localPosition = Vector3.zero;
                    mainEffectTransform.Play();
                    mapParticleInstances.Add(instView);
                }
            }

        }

        public void Stop() {
            
            if (this.mapParticleSystem == null) return;
            
            this.mapParticleSystem.Stop();
            
        }
    }
}
