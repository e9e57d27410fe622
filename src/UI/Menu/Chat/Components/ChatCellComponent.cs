/*
 * Formats one chat message as rich text and puts it in a text component. GetHeight measures that
 * same string at a given size, so row heights match what SetInfo displays. The sender's color
 * depends on the message type, and on whether the local player sent the message.
 */
namespace MW2.UI.Menu.Chat.Components {

	using MW2.ServerApi.Chat;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;

	public class ChatCellComponent : WindowComponent {

		[Header("Chat Cell Component")]
		public TextComponent text;

		public void SetInfo(ChatMsg msg) {
			
			this.text.SetText(this.GetText(msg));
			
		}

		public float GetHeight(ChatMsg msg, Vector2 size) {

			return this.text.GetContentHeight(this.GetText(msg), size);

		}

		private string GetText(ChatMsg msg) {
			
			// Types outside the switch keep this grey.
			var color = "#ccc";
			var result = string.Empty;
			var msgType = (ChatMessageType)msg.messageType;
			switch (msgType) {

				case ChatMessageType.Common:

					// Common messages from the local player are green; others stay grey. This
					// works by comparing senderId with the server user id of the local profile.
					if (msg.senderId == ((MW2.Managers.SocialPlatforms.IProfile)MW2.Managers.SocialUtils.GetActive().GetLocalProfile(0)).serverUserId) {
					    
						color = "#0f0";

					} else {

						color = "#ccc";

					}
					break;

				case ChatMessageType.Admin:

					color = "#f00";
					break;

				case ChatMessageType.System:

					color = "cyan";
					break;

			}

			// System lines show only the text in cyan. Other lines read as a grey time, the
			// colored sender followed by a colon, then the text, for example
			// "<color=grey>time</color> <color=#0f0>name:</color> hi".
			if (msgType == ChatMessageType.System) {
				result = string.Format("<color={0}>{1}</color>", color, msg.msg);
			} else {
				result = string.Format("<color=grey>{3}</color> <color={0}>{1}:</color> {2}", color, msg.sender, msg.msg, this.GetTime(msg));
			}
			return result;

		}

		public string GetTime(ChatMsg msg) {
			
			// The timestamp is converted to a DateTime and then to display text by TimeManager.
			return MW2.Managers.TimeManager.DateTimeToText(MW2.Managers.TimeManager.JavaTimeStampToDateTime(msg.ts));
			
		}

	}

}
