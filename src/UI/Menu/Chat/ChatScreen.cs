/*
 * The chat screen. On init it finds the chat view and records the layout root's anchored position.
 * Each show clears the view and fetches the history asynchronously; the messages are added in
 * order before the view is shown and loading ends. Each show also sends a status with the local
 * user's name. OnChatPositionReset moves the layout root back to the recorded position.
 */
namespace MW2.UI.Menu.Chat {
	using MW2.Managers;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;
	using UnityEngine.UI.Windows;
	using MW2.UI.Menu.TopMenu.Components;
	using MW2.UI.Menu.Chat.Components;
	using MW2.ServerApi.Chat;

	public class ChatScreen : ChatScreenBase {
		
		private ChatViewComponent chatComponent;
		private Vector2 rootPosition;

	    public override void OnInit() {
            
			base.OnInit();
			
			// Outside play mode the component lookup is skipped and the root position is left
			// unrecorded.
			if (Application.isPlaying == false) return;
			
			this.GetLayoutComponent<ChatViewComponent>(out this.chatComponent);
			this.rootPosition = this.GetCurrentLayout().GetLayoutInstance().root.rectTransform.anchoredPosition;

	    }

        public override void OnShowBegin() {

			base.OnShowBegin();

			// The chat component stays null when the layout lacks one, and then only the status is
			// sent.
			if (this.chatComponent != null) {
				
				this.chatComponent.Clear();
				this.chatComponent.BeginLoad();
				ChatManager.instance.GetHistory((history) => {

					foreach (var record in history.list) {
						
						this.chatComponent.AddMessage(record);

					}
					this.chatComponent.Show(true);
					this.chatComponent.EndLoad();

				});

			}

			MW2.Managers.TelegramManager.SendStatus(((IUserProfile)MW2.Managers.SocialUtils.GetActive().GetLocalProfile(0)).userName);

		}

		public void OnChatPositionReset() {

			this.GetCurrentLayout().GetLayoutInstance().root.rectTransform.anchoredPosition = this.rootPosition;

		}

	}

}
