/*
 * Keeps the messages list in step with the list view's items. AddMessage appends a message and
 * adds an item whose fill callback reads the message at that item's index. GetRowHeight measures
 * the same message with the source cell at contentWidth. Clear empties both together, so the
 * indexes keep matching.
 */
namespace MW2.UI.Menu.Chat.Components {

	using System.Collections.Generic;
	using MW2.ServerApi.Chat;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;

	/// <summary>
	/// Chat history, oldest first; each row is as high as its message needs.
	/// </summary>
	public class ChatViewComponent : ListViewComponent {

		[Header("Chat View Component")]
		public float contentWidth = 450f;

		private readonly List<ChatMsg> messages = new List<ChatMsg>();

		public override float GetRowHeight(int row) {

			var template = this.source as ChatCellComponent;
			return template.GetHeight(this.messages[row], new Vector2(this.contentWidth, 0f));

		}

		public new void Clear() {

			this.messages.Clear();
			base.Clear();

		}

		public void AddMessage(ChatMsg msg) {

			this.messages.Add(msg);
			this.AddItem((IComponent element, int index) => {

				(element as ChatCellComponent).SetInfo(this.messages[index]);

			});

		}

	}

}
