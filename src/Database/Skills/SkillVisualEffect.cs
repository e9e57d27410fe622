/*
 * Controls one pooled skill effect made of a particle system and a list of animators. OnSpawn or
 * SetAlive enter the Spawn state and re-arm the animators. AdvanceTick then adds elapsed time and
 * calls SetProgress, which decides when the effect is dead and recycles it. When animators exist,
 * completion comes from their end callbacks instead: each one raises endedAnimatorsCount, and once
 * all have ended, Die runs. FadeOut moves the effect to Ending, which is what lets looping
 * particles finish. A non-negative timeLimit makes the per-frame Update expire the effect from
 * battle ticks.
 */
using ME;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Network;
using static MW2.Gameplay.Modules.PlayersModule;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Database.Skills {

	public class SkillVisualEffect : DatabaseMonoItem<SkillVisualEffect> {
		
		public float zOffset;

		[Header("Base")]
		public bool playOnHero;
		public Transform root;
		public Canvas canvas;

		[Header("Visibility")]
		public PlayersFilter visibleFilter;
		
		[Header("Particles")]
		public float minDuration = -1f;
		public ME.ParticleSystemCached particlesAnimation;
		public bool forceLoopAnimation;
		public float delayAfterDie;

		[Header("Animation")]
		public List<SkillEffectAnimator> effectAnimators = new List<SkillEffectAnimator>();

		[Header("Effect location")]
		public EffectLocation effectLocation;

		// System
		private Action onDispose;
		/// <summary>
		/// Set by UpdatePosition when the transform it needs is missing, and cleared after a
		/// successful placement.
		/// </summary>
		[NonSerialized] private bool isNull;
		[NonSerialized] private bool hasntTransform;
		[NonSerialized] private bool hasntRoot;
		/// <summary>
		/// Number of animators that reported their end since the last ResetAnimators; reaching
		/// effectAnimators.Count triggers Die.
		/// </summary>
		private int endedAnimatorsCount;
		[NonSerialized]
		public float currentTime;
		[NonSerialized] public float maxDuration;
		private Action<SkillVisualEffect> onFadeOutComplete;
		/// <summary>
		/// currentTime captured at FadeOut; looping particles die delayAfterDie after this point.
		/// </summary>
		private float endingTime;
		[NonSerialized]
		public Player starterPlayer;
		[NonSerialized]
    public long startTick;
    [NonSerialized]
    public long holderStartTick;
		[NonSerialized]
		public float timeLimit = -1;
		[NonSerialized]
		public long tickDuration = -1;
		[NonSerialized]
		public bool isMouseEffect;
		[NonSerialized]
		public bool isHudEffect;
		[NonSerialized]
		public int elementIndex;
		[NonSerialized]
		public SkillVisualEffect source;
		[NonSerialized]
		public Vector2 startPosition;

		private float curParticlesTime;

    public enum EffectLocation {

			GameScene,
			HUD,

		}

		public enum VisualState {

			None,
			Spawn,
			Loop,
			Ending,

		}

		public VisualState state { get; private set; }
    public IModifiable owner;

    public void OnUnload() {

      this.owner = null;

    }

    public void UpdatePosition(Vector2 position) {

			// Unity's bool conversion is false for a destroyed object, so such an object skips
			// positioning.
			if (this) {

				if (this.playOnHero == true) {

					if (this.transform == null) {

						this.hasntTransform = true;
						return;

					}

					this.transform.localPosition = Vector3.zero;
					this.transform.rotation = Quaternion.identity;
					this.transform.localScale = Vector3.one;

				} else {

					if (this.root == null) {

						this.hasntRoot = true;
						return;

					}

					// Uses y as depth, so higher y sits further back. For example, position (3, 2)
					// with zOffset 0.5 gives (3, 2, 2.5).
					this.root.localPosition = new Vector3(position.x, position.y, position.y + this.zOffset);
					
				}

				this.isNull = false;
				this.hasntTransform = false;
				this.hasntRoot = false;

			} else {

				this.isNull = false;

			}

		}

		/// <summary>
		/// Resets the time and records the start tick used by Update and DoRecycle. A canvas is
		/// switched to camera space and re-parented under the active game window or the HUD,
		/// depending on effectLocation.
		/// </summary>
		public void Apply() {

			this.currentTime = 0f;
      this.startTick = Battle.current.GetTick();

			if (this.canvas != null) {

				this.canvas.renderMode = RenderMode.ScreenSpaceCamera;
				if (this.effectLocation == EffectLocation.GameScene) {

					var activeWindow = Battle.current.GetRoot().GetWindow();
					this.canvas.worldCamera = activeWindow.workCamera;
					this.transform.SetParent(activeWindow.transform);

				} else {

					var hud = Battle.current.GetRoot().hudScreen;
					this.canvas.worldCamera = hud.effectCamera;
					this.transform.SetParent(hud.transform);

				}

			}

		}
		
    public void OnSpawn(bool autoStart, Action onDispose) {

			this.onDispose = onDispose;

			this.dead = false;
			this.state = VisualState.Spawn;

			// Particles start only when autoStart is set; otherwise PlayDefault or SetPause(false)
			// starts them later.
			if (autoStart == true && this.particlesAnimation != null) {

				this.particlesAnimation.Play(true);

			}

			this.ResetAnimators();

		}

    public void ResetAnimators() {

			this.endedAnimatorsCount = 0;
			for (int i = 0; i < this.effectAnimators.Count; ++i) {
				
				// Each animator's end callback counts up and checks whether all have ended, so the
				// last one to finish kills the effect.
				this.effectAnimators[i].Reset(() => {

					++this.endedAnimatorsCount;
					this.CheckAnimatorsEnded();

				});

			}

		}
		
		public void SetAlpha(float alpha) {

			if (this.particlesAnimation != null) this.particlesAnimation.SetAlpha(alpha, true);

		}
		public bool dead { get; private set; }
		/// <summary>
		/// Stops particles, restores full alpha and recycles on every call. The callbacks fire only
		/// on the first call, fadeout callback before dispose callback, and are then cleared so
		/// they cannot fire twice.
		/// </summary>
		public void Die() {

			if (this.particlesAnimation != null) {
				this.particlesAnimation.Stop(true, true);
			}

			this.SetAlpha(1f);

			this.DoRecycle();

			if (this.dead == false) {

				this.dead = true;
				
				if (this.onFadeOutComplete != null) this.onFadeOutComplete(this);
				if (this.onDispose != null) this.onDispose();

				this.onFadeOutComplete = null;
				this.onDispose = null;

			}

		}

    public void FadeOut(Action<SkillVisualEffect> onFadeOutComplete = null) {

			// The callback is stored before the early returns, so a later Die still reports to it
			// even if the fade itself is skipped.
			this.onFadeOutComplete = onFadeOutComplete;
			if (this.dead == true) return;
			if (this.state == VisualState.Ending) return;
			
			this.state = VisualState.Ending;

			// If every animator has already ended, CheckAnimatorsEnded calls Die right away and
			// nothing more is needed.
			if (this.effectAnimators.Count > 0 && this.CheckAnimatorsEnded() == true) {
				
				return;

			}

			for (int i = 0; i < this.effectAnimators.Count; ++i) {
				
				this.effectAnimators[i].SetState(SkillEffectAnimator.State.End, this.delayAfterDie);

			}

			// Raises currentTime to at least the particle duration. With duration 2 and
			// currentTime 0.5, endingTime becomes 2, so with delayAfterDie 1 a looping effect dies
			// once curTime reaches 3.
			var timeDuration = (this.particlesAnimation == null ? 0f : this.particlesAnimation.duration);
			if (timeDuration > this.currentTime) {

				this.currentTime = timeDuration;

			}

			if (this.particlesAnimation != null) {

				this.particlesAnimation.Stop(true);

			}

			this.endingTime = this.currentTime;

		}

		public void StopAll() {

			if (this.particlesAnimation != null) {

				this.particlesAnimation.Stop(true);

			}

		}

		public void PlayDefault() {

			if (this.particlesAnimation != null) {

				this.particlesAnimation.Play();

			}

		}

		public void SetPause(bool paused) {

			for (int i = 0; i < this.effectAnimators.Count; ++i) {
				
				this.effectAnimators[i].SetPause(paused);

			}

			if (paused == true) {

				if (this.particlesAnimation != null) this.particlesAnimation.Pause(true);

			} else {

				// Resuming plays, rewinds to the last progress time and plays again, so particles
				// continue from where they were paused.
				if (this.particlesAnimation != null) {
					this.particlesAnimation.Play(true);
					this.particlesAnimation.Rewind(this.curParticlesTime, true, false);
					this.particlesAnimation.Play(true);
				}

			}

		}

		/// <summary>
		/// Dereferences particlesAnimation without a null check, so the effect must have particles.
		/// </summary>
		public void RewindTo(float time) {

			this.curParticlesTime = time;
			this.particlesAnimation.Play(true);
			this.particlesAnimation.Rewind(this.curParticlesTime, true, false);
			this.particlesAnimation.Play(true);

		}

		/// <summary>
		/// Only for effects without animators and with a live battle: the first recycle of a copy
		/// records its tick lifetime on its source.
		/// </summary>
		public void DoRecycle() {
      if (Battle.current != null
          && this.source != null
          && this.source.tickDuration < 0
          && this.effectAnimators.Count == 0) {
        this.source.tickDuration = Battle.current.GetTick() - this.startTick;
      }

			this.Recycle();

		}

    /// <summary>
    /// Decides whether the effect has run its course; maxTime is not used. With animators, nothing
    /// happens here until all have ended, and by then CheckAnimatorsEnded has already called Die.
    /// Without particles, the effect dies at once with the dispose callback first, the reverse of
    /// Die's order.
    /// </summary>
    public void SetProgress(float curTime, float maxTime) {

			this.curParticlesTime = curTime;

			if (this.effectAnimators.Count > 0 && this.CheckAnimatorsEnded() == false) {
				
				return;

			}

			if (this.dead == true) return;
			if (this.particlesAnimation == null) {

				this.dead = true;
				if (this.onDispose != null) this.onDispose();
				if (this.onFadeOutComplete != null) this.onFadeOutComplete(this);
				this.DoRecycle();
				return;

			}

			if (this.particlesAnimation.loop == false) {

				// Reset visual effect when the animation end
				if (curTime < this.particlesAnimation.duration + this.delayAfterDie) return;

			} else {

				// A looping effect runs until FadeOut sets Ending; then it waits delayAfterDie
				// past endingTime.
				if (this.state == VisualState.Ending) {

					if (curTime < this.endingTime + this.delayAfterDie) return;

				} else {

					return;

				}

			}

			// This path marks the effect dead and recycles it without invoking either callback.
			this.dead = true;
			this.DoRecycle();

		}

    /// <summary>
    /// Animators advance first so their end callbacks can fire this tick. While currentTime is
    /// below zero, SetProgress is skipped; for example, -0.3 needs four ticks of 0.1 to reach
    /// progress checks.
    /// </summary>
    public void AdvanceTick(float deltaTime) {

			for (int i = 0; i < this.effectAnimators.Count; ++i) {
				
				this.effectAnimators[i].AdvanceTick(deltaTime);

			}

			this.currentTime += deltaTime;

			if (this.currentTime < 0f) return;

			this.SetProgress(this.currentTime, this.maxDuration);

		}
		
		/// <summary>
		/// Revives the effect and re-arms its animators, but leaves particles, time and callbacks
		/// as they are.
		/// </summary>
		public void SetAlive() {
			
			this.dead = false;
      this.state = VisualState.Spawn;
			this.ResetAnimators();

		}
		
		private bool CheckAnimatorsEnded() {
			
			if (this.effectAnimators.Count > 0 && this.endedAnimatorsCount == this.effectAnimators.Count) {

				this.Die();
				return true;

			}

			return false;

		}

    /// <summary>
    /// Per-frame Unity callback; it does nothing without a current battle.
    /// </summary>
    private void Update() {

			var battle = Battle.current;
			if (battle == null) {

				return;

			}

			if (this.timeLimit < 0) {

				if (this.effectAnimators == null || this.effectAnimators.Count == 0) {

					if (this.state == VisualState.Spawn || this.state == VisualState.Loop) {

						// Restarts stopped particles during replay for effects without animators;
						// skipped when particlesAnimation is not set.
						if (battle.HasMode(Battle.Mode.Replay) == true && this.particlesAnimation != null && this.particlesAnimation.isPlaying == false) {

							this.particlesAnimation.Play(true);

						}

					}

				}

			}

			if (this.timeLimit < 0) return;

			var tick = battle.GetTick();
			var deltaTick = tick - this.startTick;
			// Elapsed time is derived from ticks since Apply. With timeLimit 2 and delayAfterDie
			// 0.5, the effect is recycled once 2.5 seconds have passed, without invoking
			// callbacks.
			var time = MW2.Gameplay.Modules.Network.Module.GetTimeFromTick(deltaTick);
			if (time < this.timeLimit + delayAfterDie) return;
      this.dead = true;
			this.DoRecycle();

		}

  }

}
