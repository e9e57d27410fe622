/*
 * A grid of hero buttons built from heroes with a positive client id, optionally preceded by an
 * empty "common" entry. It keeps the profile and the selected index. Every selection rebuilds the
 * whole list so only the chosen item shows as selected, and then reports that hero to the
 * callback.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using System.Linq;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile.Statistics.Components
{
    public class HeroesGridComponent : WindowComponent
    {
        public ListComponent list;
        public bool addFirstCommon = false;

        /// <summary>
        /// -1 means nothing is selected. Indices count the common entry when addFirstCommon is set,
        /// so the first hero is then 1.
        /// </summary>
        private int selectedIndex = -1;
        private IProfile profile;
        private System.Action<HeroesManager.HeroItem> onSelect;

        public void SetInfo(IProfile profile)
        {
            this.profile = profile;
            this.selectedIndex = -1;
            this.UpdateAll();
        }

        public void UpdateAll()
        {
            this.UpdateView(this.profile);
        }

        public void SetCallback(System.Action<HeroesManager.HeroItem> onSelect)
        {
            this.onSelect = onSelect;
        }

        public void Select(int index)
        {
            this.selectedIndex = index;
            this.UpdateAll();
        }

        public void UpdateView(IProfile profile)
        {
            var heroes = HeroesManager.GetItems((x) => x.info.clientId > 0);
            if (this.addFirstCommon == true)
            {
                var heroesList = heroes.ToList();
                // An empty HeroItem has no info, which HeroGridItemComponent shows as the "all"
                // entry.
                heroesList.Insert(0, new HeroesManager.HeroItem());

                heroes = heroesList.ToArray();
            }

            this.list.SetItems<HeroGridItemComponent>(heroes.Length, (item, index) =>
            {
                var heroItem = heroes[index];
                
                // Items are reused across rebuilds, so old callbacks are cleared before the new
                // one is added.
                item.RemoveAllCallbacks();

                item.SetInfo(profile, heroItem, (this.selectedIndex == index));
                item.SetCallback(() =>
                {
                    this.DoSelectHero(index, item, heroItem);
                });
            });
        }

        public void DoSelectHero(int index, HeroGridItemComponent item, HeroesManager.HeroItem heroItem)
        {
            this.Select(index);

            if (this.onSelect != null) this.onSelect(heroItem);
        }
    }
}
