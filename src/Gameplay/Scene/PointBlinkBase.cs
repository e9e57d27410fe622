/*
 * Cycles the alpha of per-level sprite renderers supplied by a subclass through `blinks`. Only
 * renderers whose level equals the current level are active and tinted. A stack of `BlinkItem`
 * entries keyed by item id supplies the color, with the top entry winning. `AddState` moves the
 * state to `Loop`, removing the last item or `StopAll` moves it to `Ending`, and `Update` finishes
 * `Ending` at the next full-cycle boundary by making the sprites transparent and setting `None`.
 */
using System;
using System.Collections.Generic;
using MW2.Gameplay.Scene.Components;
using UnityEngine;

namespace MW2.Gameplay.Scene {
    [Serializable]
    public abstract class PointBlinkBase {
        public float minAlpha;
        public float maxAlpha = 1f;
        public float period = 1f;
        /// <summary>
        /// Position within one up-and-down cycle of `2 * period`. Subclasses may set it to start
        /// mid-cycle.
        /// </summary>
        protected float timer;
        /// <summary>
        /// Keeps the last top color so blinking can continue after the stack empties.
        /// </summary>
        private Color lastColor;
        private State _state;
        private int _level;
        private readonly List<BlinkItem> states = new List<BlinkItem>();
        public abstract List<IBlinkData> blinks { get; }

        /// <summary>
        /// Each assignment re-applies renderer activation, as does `level`.
        /// </summary>
        protected State state {
            get => _state;
            set {
                _state = value;
                UpdateBlinkView();
            }
        }

        private int level {
            get => _level;
            set {
                _level = value;
                UpdateBlinkView();
            }
        }


        protected void UpdateBlinkView() {
            for (var i = 0; i < blinks.Count; i++) {
                var blinkData = blinks[i];
                // A renderer is active only when the state is not `None` and its level matches.
                blinkData.GetSpriteRenderer().gameObject.SetActive(state != State.None && blinkData.GetLevel() == level);
            }
        }


        protected virtual void OnTimerCameDown(PointVisualComponent pointVisualComponent) {
        }

        public void Update(float deltaTime, PointVisualComponent pointVisualComponent) {
            if (blinks.Count == 0) return;
            if (state == State.None) return;

            timer += deltaTime;
            // With a period of 1 the full cycle is 2. A timer of 0.5 and a timer of 1.5 both give
            // a PingPong of 0.5, so the alpha rises over one period and falls over the next.
            var fullPeriod = period * 2;
            if (timer >= fullPeriod) {
                timer -= fullPeriod;
                OnTimerCameDown(pointVisualComponent);
                // `Ending` completes only at the cycle boundary, where the alpha is back at
                // `minAlpha`. It then makes matching sprites fully transparent, hides them by
                // setting `None` and pops the top item.
                if (state == State.Ending) {
                    var newColor = new Color(0f, 0f, 0f, 0f);
                    for (int i = 0; i < blinks.Count; i++) {
                        if (blinks[i].GetLevel() == level) blinks[i].GetSpriteRenderer().color = newColor;
                    }
                    state = State.None;
                    if (states.Count > 0) {
                        states.RemoveAt(states.Count - 1);
                    }
                    return;
                }
            }

            var mag = Mathf.PingPong(timer, period) / period;
            var targetAlpha = Mathf.Lerp(minAlpha, maxAlpha, mag);

            if (states.Count > 0) lastColor = states[states.Count - 1].color;
            var color = new Color(lastColor.r, lastColor.g, lastColor.b, targetAlpha);
            for (int i = 0; i < blinks.Count; i++) {
                if (blinks[i].GetLevel() == level) blinks[i].GetSpriteRenderer().color = color;
            }
        }

        public void SetLevel(int level) => this.level = level;

        public virtual bool AddState(int itemId, Color color) {
            // Coming from `Ending` discards the leftover items, so the new item starts a fresh
            // stack.
            if (state == State.Ending) states.Clear();
            state = State.Loop;
            int i;
            for (i = 0; i < states.Count; i++) {
                var item = states[i];
                // A duplicate id gets its color updated in place and returns false. If that item
                // is not on top, the shown color does not change.
                if (item.itemId == itemId) {
                    item.color = color;
                    return false;
                }
            }

            states.Add(new BlinkItem {itemId = itemId, color = color});
            return true;
        }

        public void RemoveState(int itemId) {
            if (states.Count == 0) return;

            for (int i = 0; i < states.Count; i++) {
                if (states[i].itemId == itemId) {
                    states.RemoveAt(i);
                    break;
                }
            }

            // When the stack is empty, the state becomes `Ending`. An empty stack at entry returns
            // early and keeps the state.
            state = states.Count != 0 ? State.Loop : State.Ending;
        }

        public void StopAll() {
            if (state == State.None) {
                states.Clear();
                return;
            }

            if (states.Count == 0) {
                if (state == State.Loop) state = State.Ending;
                return;
            }

            // Only the top item is kept, so its color is used until `Update` ends the cycle and
            // removes it.
            state = State.Ending;
            if (states.Count > 1) {
                states.RemoveRange(0, states.Count - 1);
            }
        }

        public class BlinkItem {
            public int itemId;
            public Color color;
        }

        public interface IBlinkData {
            int GetLevel();
            SpriteRenderer GetSpriteRenderer();
        }

        public enum State {
            None,
            Loop,
            Ending,
        }
    }
}
