namespace MW2.UI.EditorTools.EditorHUD
{
    using MW2.Gameplay;
    using MW2.UI.EditorTools.Components;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// HUD of an editor battle: the category list and the panel of the chosen category (villages,
    /// zones or automatic skill paths). Opened once the battle has loaded.
    /// </summary>
    public class EditorHUDScreen : EditorToolsContainer
    {
        private const int CATEGORY_VILLAGES = 1;
        private const int CATEGORY_ZONES = 3;
        private const int CATEGORY_AUTOSKILLS = 5;

        private CategoriesComponent categories;
        private VillagesComponent villages;
        private ZonesComponent zones;
        private AutoSkillsComponent autoSkills;

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.categories);
            this.GetLayoutComponent(out this.villages);
            this.GetLayoutComponent(out this.zones);
            this.GetLayoutComponent(out this.autoSkills);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.categories.Init(Battle.current, this.OnCategory);
            this.autoSkills.Init(Battle.current);
            this.OnCategory(-1);
        }

        private void OnCategory(int index)
        {
            this.villages.ShowHide(index == CATEGORY_VILLAGES);
            this.zones.ShowHide(index == CATEGORY_ZONES);
            this.autoSkills.ShowHide(index == CATEGORY_AUTOSKILLS);
        }
    }
}
