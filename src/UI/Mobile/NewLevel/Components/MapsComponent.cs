/*
 * Rebuilds a list of map previews unlocked by an award, grouped under separator captions by player
 * count.
 */
using MW2.Database;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.NewLevel.Components
{
    public class MapsComponent : ListComponent
    {
        public TextComponent separatorSource;
        public ImageComponent mapSource;
        public LocalizationKey[] keySeparators;

        public void SetInfo(ILocalProfile userInfo, AwardInfo awardInfo)
        {
            // The list is cleared first, so it stays empty when maps are disabled.
            this.Clear();
            if (awardInfo.maps.enabled)
            {
                int lastCount = 0;
                foreach (MapBaseInfo mapInfo in EnumerableExtensions.Reverse(awardInfo.maps.list))
                {
                    int count = mapInfo.GetPlayers().Count;
                    // Maps are walked in reverse order, and a caption is added whenever the player
                    // count differs from the previous map's, so consecutive maps with equal counts
                    // share one caption.
                    if (count != lastCount)
                    {
                        this.source = this.separatorSource;
                        TextComponent textComponent = this.AddItem<TextComponent>();
                        // Captions are indexed by player count minus two: a 2-player map reads
                        // keySeparators[0] and a 4-player map reads keySeparators[2].
                        textComponent.SetText(this.keySeparators[count-2]);
                        lastCount = count;
                    }
                    this.source = this.mapSource;
                    ImageComponent imageComponent = this.AddItem<ImageComponent>();
                    imageComponent.SetImage(mapInfo.preferences.preview);
                }
            }
        }
    }
}
