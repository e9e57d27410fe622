/*
 * UI image that follows the pointer and shows the large icon of a skill. SetInfo changes the image
 * only when a different skill is given. Enable and Disable toggle the GameObject, and SetPosition
 * records the last screen position even while hidden, so Enable places the icon where the pointer
 * last was. The position is mapped from screen space to viewport space and then across the HUD
 * layout's size.
 */
using MW2.Database;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Gameplay.Gameplay.Components
{
	using Database.EnergySkills;
	using MW2.Gameplay;
	using UnityEngine;

	public class SkillCursorIcon : ImageComponent
	{
		public RectTransform rectTransform;
		public Vector2 cursorOffset;

		public bool isActive { get; private set; }
		public SkillData skillInfo { get; private set; }

		private Vector2 lastPosition;

		public void SetInfo(SkillData skillInfo) {
			if (this.skillInfo == skillInfo) return;
			this.skillInfo = skillInfo;
			this.SetImage(skillInfo.GetIcon(IconSize.Large));
		}

		public void Enable() {
			if (this.isActive) return;
			this.isActive = true;
			this.gameObject.SetActive(true);
			this.SetPosition(this.lastPosition);
		}

		public void Disable() {
			this.isActive = false;
			this.gameObject.SetActive(false);
		}

		public void SetPosition(Vector2 position) {
			this.lastPosition = position;
			if (this.isActive == false) return;
			position += this.cursorOffset;
			// Example: a 1920×1080 layout and viewport (0.25, 1) give (−480, 540). Mathf.Lerp
			// clamps its factor to [0, 1], so a pointer off screen pins the icon to the layout
			// edge.
			position = this.GetWindow().workCamera.ScreenToViewportPoint(position);
			var sizeDelta = (Battle.current.GetRoot().hudScreen.GetCurrentLayout().GetLayoutInstance().transform as RectTransform).sizeDelta;
			var halfDelta = sizeDelta * 0.5f;
			var localX = Mathf.Lerp(-halfDelta.x, halfDelta.x, position.x);
			var localY = Mathf.Lerp(-halfDelta.y, halfDelta.y, position.y);
			position = new Vector2(localX, localY);
			
			this.rectTransform.anchoredPosition = position;
		}

	}

}
