namespace MW2.UI.Menu.ArenaTab.Components
{
    using MW2.Managers;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// The conditions of the current arena, one item each with its icon and text.
    /// </summary>
    public class ArenaConditionsComponent : ListComponent
    {
        public void SetInfo(ArenaManager.Arena arena)
        {
            var infos = arena.infos;
            this.SetItems<ButtonComponent>(infos == null ? 0 : infos.Length, (item, index) =>
            {
                item.SetText(infos[index].text);
                item.SetImage(infos[index].iconResource);
            });
        }
    }
}
