/*
 * Spawns floating tip items over world pivot points: one per parameter tip, or a single cloud tip
 * carrying a count. A per-pivot counter offsets each new item by eachItemOffset times the number
 * of items already live there, so tips on one pivot stack instead of overlapping. Each item shows
 * its content, hides it once shown, then decrements the counter and is recycled.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using System.Collections.Generic;
using UnityEngine.Extensions;

namespace MW2.Gameplay.HUD.Components
{
    public class TipsComponent : WindowComponent
    {
        public TipItemComponent tipParameterSource;
        public TipItemComponent tipCloudSource;
        /// <summary>
        /// Live tip count per pivot; entries are never removed, only decremented down to zero.
        /// </summary>
        private Dictionary<Transform, int> items = new Dictionary<Transform, int>();

        public Vector3 baseOffset;
        public Vector3 eachItemOffset;

        public void Add(Transform pivotPoint, Camera uiCamera, Camera gameplayCamera, BuildingParametersInfo.Tips tips, bool showDelta)
        {
            for (int i = 0; i < tips.items.Length; ++i)
            {
                this.Add(this.tipParameterSource, pivotPoint, uiCamera, gameplayCamera, tips.items[i], showDelta);
            }
        }

        public void Add(Transform pivotPoint, Camera uiCamera, Camera gameplayCamera, int count)
        {
            this.Add(this.tipCloudSource, pivotPoint, uiCamera, gameplayCamera, new BuildingParametersInfo.Tips.Tip() { value = count }, false);
        }

        public void Add(TipItemComponent source, Transform pivotPoint, Camera uiCamera, Camera gameplayCamera, BuildingParametersInfo.Tips.Tip tip, bool showDelta)
        {
            var instance = source.Spawn();
            instance.transform.SetParent(this.transform);

            int cnt;

            // The first tip on a pivot gets index 0 and later ones get the current count. With two
            // live tips, the third sits at baseOffset plus twice eachItemOffset.
            if (this.items.TryGetValue(pivotPoint, out cnt) == false)
            {
                this.items.Add(pivotPoint, 1);
                cnt = 0;
            }
            else
            {
                this.items[pivotPoint] += 1;
            }
            
            instance.SetInfo(pivotPoint, uiCamera, gameplayCamera, tip.icon, tip.value, tip.delta, this.baseOffset + this.eachItemOffset * cnt, showDelta);

            // Hiding starts from the show completion callback, so each tip disappears as soon as
            // its show animation ends.
            instance.content.Show(AppearanceParameters.Default().ReplaceCallback(() => {

                instance.content.Hide(AppearanceParameters.Default().ReplaceCallback(() => {

                    this.items[pivotPoint] -= 1;

                    instance.Recycle();
                    
                }));
                
            }));
        }
    }
}
