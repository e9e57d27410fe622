/*
 * Progress bar built from a row of items: each scales up when its horizontal position falls inside
 * the filled span and scales down when it leaves. OnInit records the container width and routes
 * every progress value to SetProgress. SetProgress turns the value into start and end fractions,
 * with continuous mode giving a moving window, and passes them to every item. An item tweens only
 * when its state flips, unless an immediate update forces its scale. The canvas is forced to
 * rebuild after each update.
 */
namespace MW2.UI.Other.MainLoader.Components {

    using UnityEngine;
    using UnityEngine.UI.Windows;

    public class LoaderComponent : UnityEngine.UI.Windows.Components.ProgressComponent {

        public const float ITEM_DURATION = 0.3f;

        [System.Serializable]
        public class Item {

            public RectTransform childTransform;
            public RectTransform transform;
            /// <summary>
            /// Horizontal position in the container's units, compared with fractions of the full
            /// width. For example, with width 400 and value 0.5, an item at 150 is shown and one at
            /// 250 is hidden.
            /// </summary>
            public float position;

            /// <summary>
            /// Whether the item is currently shown, so tweens start only on a state change.
            /// </summary>
            private bool playing;
            
            public void SetProgress(float fullWidth, float minValue, float value, bool immediately = false) {

                var endWidth = fullWidth * value;
                var startWidth = fullWidth * minValue;
                
                // Both bounds are inclusive, so an item exactly on an edge counts as inside.
                if (startWidth <= this.position && endWidth >= this.position) {

                    if (this.playing == false || immediately == true) {
                        
                        // Earlier tweens tagged with this transform are removed so a show and a
                        // hide never run at once.
                        TweenerGlobal.instance.removeTweens(this.childTransform);
                        
                        if (immediately == true) {
                            
                            this.childTransform.localScale = Vector3.one;
                            
                        } else {
                            
                            // Showing bounces in over ITEM_DURATION seconds, while hiding shrinks
                            // linearly.
                            TweenerGlobal.instance.addTweenScaleXY(this.childTransform, ITEM_DURATION, Vector3.one).tag(this.childTransform).ease(ME.Ease.OutBounce);
                            
                        }
                        this.playing = true;
                        
                    }

                } else {

                    if (this.playing == true || immediately == true) {
                        
                        TweenerGlobal.instance.removeTweens(this.childTransform);
                        
                        if (immediately == true) {
                            
                            // Only x and y scale are zeroed; z stays 1.
                            this.childTransform.localScale = new Vector3(0f, 0f, 1f);
                            
                        } else {
                            
                            TweenerGlobal.instance.addTweenScaleXY(this.childTransform, ITEM_DURATION, Vector3.zero).tag(this.childTransform).ease(ME.Ease.Linear);
                            
                        }
                        this.playing = false;

                    }

                }
                
            }
            
        }

        public Item[] items;
        private float containerWidth;
        public Canvas canvasLayout;

        public override void OnInit() {
            
            base.OnInit();

            // Width is read once at init from sizeDelta, so later resizes are not reflected.
            this.containerWidth = this.GetRectTransform().sizeDelta.x;

            this.SetCallback((value) => {
                
                this.SetProgress(value);
                
            });
            this.SetValue(0f);
            // The immediate pass snaps every item to its scale without tweens.
            this.SetProgress(0f, immediately: true);

        }

        public void SetProgress(float value, bool immediately = false) {

            float minValue = 0f;
            if (this.continious == true) {
                
                if (this.GetContiniousDirection() > 0f) {

                    // With a positive direction, the filled window trails the value. For example,
                    // value 0.6, continiousWidth 0.2 and direction 1 give the span 0.4 to 0.6.
                    minValue = value - (this.GetContiniousDirection() * this.continiousWidth);
                    
                } else {

                    // Otherwise the window starts at the value and extends continiousWidth ahead,
                    // so 0.6 gives 0.6 to 0.8.
                    minValue = value;
                    value = minValue + this.continiousWidth;
                    
                }

            }

            for (int i = 0; i < this.items.Length; ++i) {
                
                this.items[i].SetProgress(this.containerWidth, minValue, value, immediately);
                
            }

            UnityEngine.UI.Extensions.CanvasUpdater.ForceUpdate(this.canvasLayout);
            
        }

    }

}
