namespace MW2.Menu.MultiplayerCustomTabHero.Components
{
    using MW2.Managers;
    using MW2.UI.Components;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// The slots of the custom room for the hero choice: one entry per player of the map, showing
    /// who sits in it.
    /// </summary>
    public class SlotsComponent : ListComponent
    {
        public void SetInfo(ConnectedGroup group)
        {
            var room = CustomGameManager.GetRoom();
            this.SetItems<UserInfoComponent>(group.playersCount, (item, index) =>
            {
                item.SetInfo(room.GetSlot(index).userInfo);
            });
        }

        /// <summary>
        /// True once every player of the room is ready.
        /// </summary>
        public bool IsAllReady()
        {
            return CustomGameManager.IsInRoom() == true && CustomGameManager.GetRoom().IsAllReady();
        }
    }
}
