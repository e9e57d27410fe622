/*
 * A button showing one player of a history entry: avatar, flag, name, winner mark and hero icon.
 * OnInit resolves the avatar through its linker, so SetInfo must run after it. A click passes the
 * player's user info to the handler given in SetInfo.
 */
using MW2.Managers;
using MW2.ServerApi;
using MW2.UI.Menu.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile.Replays.Components
{
    public class ReplaysItemPlayerComponent : ButtonComponent
    {
        public LinkerComponent avatarLinker;
        private ProfileAvatarComponent avatar;
        public ImageComponent winner;
        public ImageComponent flag;
        public TextComponent username;
        public ImageComponent heroIcon;

        private System.Action<UserInfoSocialBaseTO> onClick;

        public ReplaysItemPlayerComponent() {  }

        public override void OnInit()
        {
            base.OnInit();

            this.avatarLinker.Get<ProfileAvatarComponent>(ref this.avatar);
        }

        public void SetInfo(int mapId, HistoryListTO.HistoryItem.Player playerItem, System.Action<UserInfoSocialBaseTO> onClick)
        {
            this.onClick = onClick;

            var mapInfo = MapsManager.instance.LoadMap(mapId);

            // Without map data the flag cannot be resolved. The visuals hide and the method
            // returns before any click callback is set.
            if (mapInfo == null)
            {
                this.avatar.Hide();
                this.flag.Hide();
                this.username.Hide();
                this.winner.Hide();

                return;
            }
            else
            {
                this.avatar.Show();
                this.flag.Show();
                this.username.Show();
                this.winner.Show();
            }

            this.avatar.SetInfo(playerItem.userInfo.avatarIndex, playerItem.userInfo.avatarBorderIndex);

            // The flag comes from the map's player slot whose colour matches this player's colour.
            this.flag.SetImage(mapInfo.GetPlayerByColor(playerItem.playerInfo.GetColor()).player.flag);

            this.username.SetText(playerItem.userInfo.name);

            this.winner.ShowHide(playerItem.win == true);

            // Only players with a positive user id can be clicked; for example, id 0 leaves the
            // button disabled.
            this.SetEnabledState(playerItem.userInfo.userId > 0);

            // heroIcon is optional, and it is the only visual left as is when the map is unknown.
            if (this.heroIcon != null)
            {
                this.heroIcon.SetImage(HeroesManager.GetInfo(playerItem.heroClientId, playerItem.heroLevel).GetIcon(Database.IconSize.Small));
            }

            this.SetCallback(() =>
            {
                this.DoClick(playerItem.userInfo);
            });
        }

        private void DoClick(UserInfoSocialBaseTO serverInfo)
        {
            this.onClick(serverInfo);
        }
    }
}
