// Stand-in for the ME plug-in (tweener): float tweens over time with easing, delay, repeat, tags and callbacks, advanced by the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ME {

    public class Tweener : MonoBehaviour {

        /// <summary>A tag made of two objects; equal when both parts are equal.</summary>
        public sealed class MultiTag {

            public object tag1;
            public object tag2;

            public override bool Equals(object obj) => obj is MultiTag other && Equals(this.tag1, other.tag1) && Equals(this.tag2, other.tag2);

            public override int GetHashCode() => HashCode.Combine(this.tag1, this.tag2);

        }

        public abstract class TweenBase {

            internal object tagObject;
            internal object groupObject;
            internal bool removed;

            internal abstract void Advance(float deltaTime);
            internal abstract void Cancel();

        }

        public sealed class Tween<T> : TweenBase {

            private readonly T obj;
            private readonly float duration;
            private readonly float from;
            private readonly float to;
            private readonly Action<T, float> apply;
            private float elapsed;
            private float delayLeft;
            private bool begun;
            private bool repeating;
            private bool reflecting;
            private bool backwards;
            private Ease easing = Ease.Linear;
            private Action<T, float> updateCallback;
            private Action<T> beginCallback;
            private Action<T> completeCallback;
            private Action<T> cancelCallback;

            internal Tween(T obj, float duration, float from, float to, Action<T, float> apply) {
                this.obj = obj;
                this.duration = duration;
                this.from = from;
                this.to = to;
                this.apply = apply;
                this.tagObject = obj;
            }

            public Tween<T> tag(object tag) {
                this.tagObject = tag;
                return this;
            }

            public Tween<T> tag(object tag, object group) {
                this.tagObject = tag;
                this.groupObject = group;
                return this;
            }

            public Tween<T> onUpdate(Action<T, float> callback) {
                this.updateCallback += callback;
                return this;
            }

            public Tween<T> onBegin(Action<T> callback) {
                this.beginCallback += callback;
                return this;
            }

            /// <summary>For onComplete(Action&lt;T&gt;), which is an extension method (TweenerGlobalExtensions).</summary>
            internal Tween<T> onCompleteWith(Action<T> callback) {
                this.completeCallback += callback;
                return this;
            }

            public Tween<T> onComplete(Action callback) {
                if (callback != null) this.completeCallback += _ => callback();
                return this;
            }

            /// <summary>Called when the tween is removed by tag or group before it completes.</summary>
            public Tween<T> onCancel(Action callback) {
                if (callback != null) this.cancelCallback += _ => callback();
                return this;
            }

            /// <summary>For onCancel(Action&lt;T&gt;), which is an extension method (TweenerGlobalExtensions).</summary>
            internal Tween<T> onCancelWith(Action<T> callback) {
                this.cancelCallback += callback;
                return this;
            }

            public Tween<T> ease(Ease ease) {
                this.easing = ease ?? Ease.Linear;
                return this;
            }

            public Tween<T> delay(float seconds) {
                this.delayLeft = seconds;
                return this;
            }

            /// <summary>Starts over at each end, forever.</summary>
            public Tween<T> repeat() {
                this.repeating = true;
                return this;
            }

            /// <summary>With repeat: every other pass runs from the end back to the start.</summary>
            public Tween<T> reflect() {
                this.reflecting = true;
                return this;
            }

            /// <summary>Moves the tween to the point where its (linear) value is value.</summary>
            public Tween<T> setValue(float value) {
                var range = this.to - this.from;
                var part = range == 0f ? 0f : Mathf.Clamp01((value - this.from) / range);
                this.elapsed = part * this.duration;
                return this;
            }

            private float Value() {
                var t = this.backwards == true ? this.duration - this.elapsed : this.elapsed;
                return this.easing.interpolate(this.from, this.to, t, this.duration);
            }

            private void Update(float value) {
                this.apply?.Invoke(this.obj, value);
                this.updateCallback?.Invoke(this.obj, value);
            }

            internal override void Advance(float deltaTime) {
                if (this.delayLeft > 0f) {
                    this.delayLeft -= deltaTime;
                    if (this.delayLeft > 0f) return;
                    deltaTime = -this.delayLeft;
                    this.delayLeft = 0f;
                }
                if (this.begun == false) {
                    this.begun = true;
                    this.beginCallback?.Invoke(this.obj);
                    if (this.removed == true) return;
                }

                this.elapsed += deltaTime;
                if (this.elapsed < this.duration) {
                    this.Update(this.Value());
                    return;
                }

                if (this.repeating == true && this.duration > 0f) {
                    while (this.elapsed >= this.duration) {
                        this.elapsed -= this.duration;
                        if (this.reflecting == true) this.backwards = !this.backwards;
                    }
                    this.Update(this.Value());
                    return;
                }

                this.elapsed = this.duration;
                this.Update(this.backwards == true ? this.from : this.to);
                if (this.removed == true) return;
                this.removed = true;
                this.completeCallback?.Invoke(this.obj);
            }

            internal override void Cancel() {
                this.cancelCallback?.Invoke(this.obj);
            }

        }

        /// <summary>Scaled frame time when true, unscaled otherwise.</summary>
        public bool useGameTime;

        private readonly List<TweenBase> tweens = new List<TweenBase>();

        public int count => this.tweens.Count;

        public Tween<T> addTween<T>(T obj, float duration, float from = 0f, float to = 0f) {
            return this.Add(new Tween<T>(obj, duration, from, to, null));
        }

        /// <summary>Fades a CanvasGroup, SpriteRenderer or UI Graphic from its current alpha.</summary>
        public Tween<T> addTweenAlpha<T>(T obj, float duration, float to) where T : Component {
            return this.addTweenAlpha(obj, duration, GetAlpha(obj), to);
        }

        public Tween<T> addTweenAlpha<T>(T obj, float duration, float from, float to) where T : Component {
            return this.Add(new Tween<T>(obj, duration, from, to, (o, value) => SetAlpha(o, value)));
        }

        /// <summary>Scales x and y of localScale from its current value; z is kept.</summary>
        public Tween<T> addTweenScaleXY<T>(T transform, float duration, Vector3 to) where T : Transform {
            return this.addTweenScaleXY(transform, duration, transform.localScale, to);
        }

        public Tween<T> addTweenScaleXY<T>(T transform, float duration, Vector3 from, Vector3 to) where T : Transform {
            return this.Add(new Tween<T>(transform, duration, 0f, 1f, (o, value) => {
                if (o == null) return;
                var scale = o.localScale;
                scale.x = Mathf.LerpUnclamped(from.x, to.x, value);
                scale.y = Mathf.LerpUnclamped(from.y, to.y, value);
                o.localScale = scale;
            }));
        }

        /// <summary>Moves anchoredPosition; the update value runs from 0 to 1.</summary>
        public Tween<RectTransform> addTweenAnchoredPosition(RectTransform transform, float duration, Vector2 from, Vector2 to) {
            return this.Add(new Tween<RectTransform>(transform, duration, 0f, 1f, (o, value) => {
                if (o != null) o.anchoredPosition = Vector2.LerpUnclamped(from, to, value);
            }));
        }

        /// <summary>Removes every tween with this tag (the tag defaults to the tweened object); their onCancel runs.</summary>
        public void removeTweens(object tag) {
            if (tag == null) return;
            this.Remove(x => Equals(x.tagObject, tag));
        }

        public void removeGroup(object group) {
            if (group == null) return;
            this.Remove(x => Equals(x.groupObject, group));
        }

        public bool hasTag(object tag) => this.tweens.Exists(x => x.removed == false && Equals(x.tagObject, tag));

        /// <summary>Drops every tween without calling back.</summary>
        public void ClearAll() {
            foreach (var tween in this.tweens) tween.removed = true;
            this.tweens.Clear();
        }

        private Tween<T> Add<T>(Tween<T> tween) {
            this.tweens.Add(tween);
            return tween;
        }

        private void Remove(Predicate<TweenBase> match) {
            foreach (var tween in this.tweens.ToArray()) {
                if (tween.removed == true || match(tween) == false) continue;
                tween.removed = true;
                this.tweens.Remove(tween);
                try {
                    tween.Cancel();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        private void Update() {
            if (this.tweens.Count == 0) return;
            var deltaTime = this.useGameTime == true ? Time.deltaTime : Time.unscaledDeltaTime;
            foreach (var tween in this.tweens.ToArray()) {
                if (tween.removed == true) continue;
                try {
                    tween.Advance(deltaTime);
                } catch (Exception e) {
                    tween.removed = true;
                    Debug.LogException(e);
                }
            }
            this.tweens.RemoveAll(x => x.removed);
        }

        private static float GetAlpha(Component obj) {
            switch (obj) {
                case CanvasGroup group: return group.alpha;
                case SpriteRenderer sprite: return sprite.color.a;
                case UnityEngine.UI.Graphic graphic: return graphic.color.a;
                default: return 1f;
            }
        }

        private static void SetAlpha(Component obj, float alpha) {
            if (obj == null) return;
            switch (obj) {
                case CanvasGroup group:
                    group.alpha = alpha;
                    break;
                case SpriteRenderer sprite:
                    var color = sprite.color;
                    color.a = alpha;
                    sprite.color = color;
                    break;
                case UnityEngine.UI.Graphic graphic:
                    var graphicColor = graphic.color;
                    graphicColor.a = alpha;
                    graphic.color = graphicColor;
                    break;
            }
        }

    }

}
