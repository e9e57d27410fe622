/*
 * Draws flying souls as particles rather than as scene objects. The constructor spawns, for each
 * player with a matching race colour and each available effect source, one stopped particle system
 * per orientation slot, textured with that player's soul image. Emit adds one particle at a new
 * soul's start. UpdateSouls then rewrites every system's particle positions from the current
 * UnitSoul list, matching souls by owner and left/right side. Unload recycles the spawned systems.
 */
namespace MW2.Gameplay.Scene
{
    using MW2.Database.Managers;
    using MW2.Gameplay.Modules;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Modules.Units;
    using MW2.UI.Gameplay.Gameplay;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Extensions;

    public class UnitSoulDrawer
    {
        /// <summary>
        /// Scratch buffer shared by all systems in UpdateSouls. It is sized once from the default
        /// flying source's maxParticles.
        /// </summary>
        private readonly UnityEngine.ParticleSystem.Particle[] souls;
        private readonly float unitSize;
        /// <summary>
        /// Player to effect type to the pair of oriented systems. Missing entries make Emit do
        /// nothing.
        /// </summary>
        private readonly ME.SimpleDictionary<Player, ME.SimpleDictionary<EffectType, ParticleSystemOrientation>> soulsData = new ME.SimpleDictionary<Player, ME.SimpleDictionary<EffectType, ParticleSystemOrientation>>(4, null);

        public UnitSoulDrawer(GameplayComponent root)
        {
            Player[] allPlayers = Battle.current.players.allPlayers;
            ME.SimpleDictionary<EffectType, ParticleSystem> effectsSource = new ME.SimpleDictionary<EffectType, ParticleSystem>(4, null);
            ParticleSystem source = DatabaseManager.GetSource<ParticleSystem>(f=> f.flyingSoulsSource);
            ParticleSystem electroShockSource = DatabaseManager.GetSource<ParticleSystem>(f=> f.electroShockSoulsSource);
            ParticleSystem fireDeathSource = DatabaseManager.GetSource<ParticleSystem>(f=> f.fireDeathSoulsSource);
            effectsSource[EffectType.None] = source;
            effectsSource[EffectType.ElectroShock] = electroShockSource;
            effectsSource[EffectType.FireDeath] = fireDeathSource;
            // The buffer size comes from the default source only, and GetParticles fills at most
            // this many entries.
            this.souls = new UnityEngine.ParticleSystem.Particle[source.main.maxParticles];
            for (int index = 0; index < effectsSource.Count; index++)
            {
                KeyValuePair<EffectType, ParticleSystem> pair = effectsSource.GetAt(index);
                // An effect type whose source is null gets no entry for any player.
                if (pair.Value != null)
                {
                    for (int i = 0; i < allPlayers.Length; i++)
                    {
                        Player player = allPlayers[i];
                        // A player whose colour has no matching colour item is skipped, so souls
                        // of that player are never drawn.
                        MW2.Database.RaceInfo.ColorItem colorItem = player.race.colors.FirstOrDefault<MW2.Database.RaceInfo.ColorItem>(x=> x.playerColor == player.info.color);
                        if (colorItem != null)
                        {
                            ParticleSystemOrientation orientation = new ParticleSystemOrientation();
                            // One instance per orientation slot. The slot index j is passed to
                            // GetSoul, so each side can use its own texture.
                            for (int j = 0; j < orientation.ps.Length; j++)
                            {
                                ParticleSystem instance = pair.Value.Spawn<ParticleSystem>();
                                // Stopped so that particles appear only through explicit Emit
                                // calls.
                                instance.Stop(true);
                                instance.SetParent<ParticleSystem, GameplayComponent>(root, true, true);
                                Renderer component = instance.GetComponent<Renderer>();
                                // A slot is filled only when the instance has a Renderer to take
                                // the texture.
                                if (component != null)
                                {
                                    component.material.mainTexture = colorItem.GetSoul(player.heroInfo, player.skinIndex, j).texture;
                                    orientation.ps[j] = instance;
                                }
                            }
                            ME.SimpleDictionary<EffectType, ParticleSystemOrientation> effects;
                            // The existing per-player map is reused, so a player's entries for
                            // different effect types accumulate in one map.
                            if (!this.soulsData.TryGetValue(player, out effects))
                            {
                                effects = new ME.SimpleDictionary<EffectType, ParticleSystemOrientation>(4, null);
                            }
                            effects[pair.Key] = orientation;
                            this.soulsData[player] = effects;
                        }
                    }
                }
            }
            this.unitSize = Battle.current.parameters.units.unitSize;
        }

        public void Unload()
        {
            for (int i = 0; i < this.soulsData.Count; i++)
            {
                ME.SimpleDictionary<EffectType, ParticleSystemOrientation> dictionary = this.soulsData.GetValueAt(i);
                for (int j = 0; j < dictionary.Count; j++)
                {
                    ParticleSystemOrientation orientation = dictionary.GetValueAt(j);
                    for (int k = 0; k < orientation.ps.Length; k++)
                    {
                        orientation.ps[k].Recycle<ParticleSystem>();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the owner or the effect type has no systems.
        /// </summary>
        public void Emit(UnitSoul soulInfo, EffectType effectType = EffectType.None)
        {
            ME.SimpleDictionary<EffectType, ParticleSystemOrientation> dictionary;
            ParticleSystemOrientation orientation;
            Player unitOwner = soulInfo.unitOwner;
            if (this.soulsData.TryGetValue(unitOwner, out dictionary) && dictionary.TryGetValue(effectType, out orientation))
            {
                float deltaX = soulInfo.targetPosition.x - soulInfo.sourcePosition.x;
                // The side follows the sign of the horizontal distance. For example, target x 5
                // and source x 8 give −3, so OrientedLeft. Zero also picks left.
                ParticleSystemOrientation.Orientation side = (deltaX > 0f) ? ParticleSystemOrientation.Orientation.OrientedRight : ParticleSystemOrientation.Orientation.OrientedLeft;
                ParticleSystem system = orientation.ps[(int) side];
                // Velocity is zero because UpdateSouls sets each particle's position directly. The
                // lifetime equals the soul's flight time.
                ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams {
                    position = soulInfo.sourcePosition,
                    velocity = Vector3.zero,
                    startSize = this.unitSize,
                    startLifetime = soulInfo.flyDuration,
                    startColor = Color.white
                };
                system.Emit(emitParams, 1);
            }
        }

        /// <summary>
        /// Must be called with the live soul list, because particle positions come only from it.
        /// </summary>
        public void UpdateSouls(List<UnitSoul> unitSouls)
        {
            for (int i = 0; i < this.soulsData.Count; i++)
            {
                Player player = this.soulsData.GetKeyAt(i);
                ME.SimpleDictionary<EffectType, ParticleSystemOrientation> dictionary = this.soulsData.GetValueAt(i);
                for (int j = 0; j < dictionary.Count; j++)
                {
                    ParticleSystemOrientation orientation = dictionary.GetValueAt(j);
                    for (int k = 0; k < orientation.ps.Length; k++)
                    {
                        ParticleSystem system = orientation.ps[k];
                        // Live particles in this system. At most this many souls get positions
                        // this frame.
                        int particleCount = system.GetParticles(this.souls);
                        int count = 0;
                        // Souls are assigned to particles in list order and matched only by owner
                        // and side. Every effect-type system of a player is therefore filled from
                        // the same soul sequence, up to its own particle count.
                        for (int index = 0; (index < unitSouls.Count) && (count < particleCount); index++)
                        {
                            UnitSoul soul = unitSouls[index];
                            if (soul.unitOwner == player)
                            {
                                float deltaX = soul.targetPosition.x - soul.sourcePosition.x;
                                ParticleSystemOrientation.Orientation side = (deltaX > 0f) ? ParticleSystemOrientation.Orientation.OrientedRight : ParticleSystemOrientation.Orientation.OrientedLeft;
                                // The slot index k is compared with the side cast to int, the same
                                // mapping Emit uses to pick a system.
                                if ((int) side == k)
                                {
                                    this.souls[count++].position = soul.currentPosition;
                                }
                            }
                        }
                        // Replaces the system's particles with the first count entries. For
                        // example, 5 live particles and 3 matching souls leave 3 particles.
                        system.SetParticles(this.souls, count);
                    }
                }
            }
        }

        /// <summary>
        /// None selects the default flying-soul source. The other two values select their matching
        /// source.
        /// </summary>
        public enum EffectType
        {
            None,
            ElectroShock,
            FireDeath
        }
    }
}
