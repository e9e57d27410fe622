/*
 * Shows one player's hero skills as a list of buttons and passes their presses, uses and drags on
 * to callbacks that the caller provides. Init subscribes to the owner's unit-lost, skill-used and
 * skill-canceled events. It then builds one HeroSkillComponent for each non-null hero skill and
 * hands the item this class's own handlers. While a skill is used or dragged, the content
 * container is swapped for a drop container whose variant follows the last input source. Update
 * refreshes the energy bar and every button while the battle is started, and applies any
 * freeze-panel state queued by SetFreezeState. OnDeinit removes the listeners and drops the owner
 * and all callbacks.
 */
using System;
using System.Linq;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Database.Input;
using MW2.Gameplay;
using MW2.Gameplay.HUD.Components;
using MW2.Gameplay.Modules.Input;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows.Components;
using Input = UnityEngine.Input;

namespace MW2.UI.Character.Chooser
{
	public class HeroSkillsComponent : ListComponent
	{
		public ProgressComponent progress;
		public ImageComponent flag;
		public TextComponent caption;
		public UnityEngine.UI.Windows.WindowComponent freezePanel;

        public UnityEngine.UI.Windows.WindowComponent contentContainer;
        public UnityEngine.UI.Windows.WindowComponent dropContainer;
        public DragTipComponent dragTip;
        public UnityEngine.UI.Windows.WindowComponent containerDropMobiles;
        public UnityEngine.UI.Windows.WindowComponent containerDropKeyboard;
        public UnityEngine.UI.Windows.WindowComponent containerDropJoystick;

        private HeroInfo heroInfo;
		private Action<Player, int, SkillData, bool> onUseSkill;
		private Action<Player, int, SkillData, Vector2> onSkillBeginDrag;
		private Action<Player, int, SkillData, Vector2> onSkillDrag;
		private Action<Player, int, SkillData> onSkillCancelDrag;
		private Action<Player, int, SkillData, Vector2> onSkillEndDrag;
		private bool? freezeEffectStatus;
		private SkillData dragTipsSkillDataPrev;
		
		public Player owner { get; private set; }

		public void Init(Player owner)
		{
			// Binds only when there is exactly one local player or the owner is a bot. It passes
			// no use callback, so the progress bar is hidden and the buttons are built with the
			// use flag false.
			if (Battle.current.players.localPlayers.Length == 1 || owner.isBot)
			{
				Init(owner, owner.heroInfo, null);
			}
		}

		/// <summary>
		/// Drag callbacks are stored apart from Init. Each private drag handler below returns at
		/// once while its callback is null, so a drag does nothing, not even drag tips, until this
		/// has been called.
		/// </summary>
		public void InitDragCallbacks(
			Action<Player, int, SkillData, Vector2> onSkillBeginDrag, 
			Action<Player, int, SkillData, Vector2> onSkillDrag,
			Action<Player, int, SkillData> onSkillCancelDrag,
			Action<Player, int, SkillData, Vector2> onSkillDragComplete)
		{
			this.onSkillBeginDrag = onSkillBeginDrag;
			this.onSkillDrag = onSkillDrag;
			this.onSkillCancelDrag = onSkillCancelDrag;
			this.onSkillEndDrag = onSkillDragComplete;
		}

		public override void OnInit()
		{
			base.OnInit();
			
			JoystickInputModule.onLastInputSourceChanged.AddListener(OnInputSourceChanged);
			// Applies player 0's current input source right away, so the right drop container
			// shows before any change event fires.
			OnInputSourceChanged(0, JoystickInputModule.GetLastInputSource(0));
		}

		public void OnInputSourceChanged(int playerIndex, InputSource inputSource)
		{
			// All three containers must be assigned; if one is missing, none is shown or hidden.
			// Joystick shows the joystick container, keyboard and mouse shows the keyboard one,
			// and any other source shows the mobile one.
			if (containerDropMobiles != null &&
			    containerDropKeyboard != null &&
			    containerDropJoystick != null)
			{
				containerDropMobiles.Hide();
				containerDropKeyboard.Hide();
				containerDropJoystick.Hide();

				if (inputSource == InputSource.Joystick)
					containerDropJoystick.Show();
				else if (inputSource == InputSource.KeyboardAndMouse)
					containerDropKeyboard.Show();
				else
					containerDropMobiles.Show();
			}
		}
		
		public override void OnDeinit(System.Action callback)
		{
			base.OnDeinit(callback);

			// Items are cleared while owner is still set. The owner is dropped only after its
			// listeners have been removed below.
			Clear();
			
			JoystickInputModule.onLastInputSourceChanged.RemoveListener(OnInputSourceChanged);
			// Owner stays null when the single-argument Init chose not to bind, so there are no
			// listeners to remove.
			if (owner != null)
			{
				owner.onUnitLost.RemoveListener(OnUnitLost);
				owner.onSkillUsed.RemoveListener(OnSkillUsed);
				owner.onSkillCanceled.RemoveListener(OnSkillCanceled);
			}

			onUseSkill = null;

			owner = null;
			heroInfo = null;
			this.onSkillBeginDrag = null;
			this.onSkillDrag = null;
			this.onSkillCancelDrag = null;
			this.onSkillEndDrag = null;
		}
		
		public void Init(Player owner, HeroInfo heroInfo, Action<Player, int, SkillData, bool> onUseSkill)
		{
			this.owner = owner;
			this.owner.onUnitLost.AddListener(OnUnitLost);
			this.owner.onSkillUsed.AddListener(OnSkillUsed);
			this.owner.onSkillCanceled.AddListener(OnSkillCanceled);

            this.heroInfo = heroInfo;
			this.onUseSkill = onUseSkill;
			
			// The progress bar is shown only when a use callback was given.
			if (this.onUseSkill == null)
				this.progress.Hide();
			else
				this.progress.Show();

			if (this.heroInfo != null)
			{
				// Null skill slots are dropped from the count, and the item callback indexes the
				// same filtered array.
				var heroSkillInfos = this.heroInfo.skills.Where(x => x != null).ToArray();
				SetItems<HeroSkillComponent>(heroSkillInfos.Length, (item, index) =>
				{
					var skill = heroSkillInfos[index].GetSkill();
					// Looks up the battle's SkillItem for this owner and skill id. The item gets
					// that, not the hero's static skill.
					var skillItem = Battle.current.skills.FindItem(owner, skill.id);
					item.Init(owner, index, skillItem, this.heroInfo, OnPressDown, OnUse, this.onUseSkill!=null);
					// Arguments go in end-then-cancel order. This class's own InitDragCallbacks
					// takes cancel before the completion callback.
					item.InitDragCallbacks(OnSkillBeginDrag, OnSkillDrag, OnSkillEndDrag, OnSkillCancelDrag);
				});
			}

			if (caption != null)
				caption.SetText(string.Format("P{0}", this.owner.index + 1));
			
			if (flag != null)
				flag.SetImage(this.owner.info.flag);
		}

		public void ShowDragTips(SkillData skillData)
		{
			// Records the skill even when tips are turned off in settings, so that HideDragTips
			// can still match it.
			this.dragTipsSkillDataPrev = skillData;
			
			if (UsersManager.instance.settings.drawTipsSkills)
			{
				if (this.contentContainer != null)
					this.contentContainer.Hide();
					
				if (this.dropContainer != null)
					this.dropContainer.Show();
                    
				if (this.dragTip != null)
				{
					this.dragTip.SetInfo(skillData);
					this.dragTip.ShowHide(true);
				}

				// Re-applies the input source so the drop container that was just shown has the
				// matching variant visible.
				OnInputSourceChanged(0, JoystickInputModule.GetLastInputSource(0));
			}
		}

		public void HideDragTips(SkillData skillData)
		{
			// Restores the content only when the hide is for the same skill last passed to
			// ShowDragTips. A hide for any other skill leaves the drop container up. The drag tip
			// itself is not hidden here.
			bool changeInfoDropState = this.dragTipsSkillDataPrev != skillData;
			if (changeInfoDropState == false)
			{
				if (this.contentContainer != null)
					this.contentContainer.Show();
					
				if (this.dropContainer != null)
					this.dropContainer.Hide();
			}
		}

		private void OnSkillBeginDrag(HeroSkillComponent button)
		{
			if (onSkillBeginDrag == null)
				return;
            
			ShowDragTips(button.GetInfo());
			this.onSkillBeginDrag(owner, button.slotIndex, button.GetInfo(), button.dragPosition);
		}
        
		private void OnSkillDrag(HeroSkillComponent button)
		{
			if (onSkillDrag == null)
				return;

			this.onSkillDrag(owner, button.slotIndex, button.GetInfo(), button.dragPosition);
		}
        
		private void OnSkillEndDrag(HeroSkillComponent button)
		{
			if (onSkillEndDrag == null)
				return;
            
			HideDragTips(button.GetInfo());
			this.onSkillEndDrag(owner, button.slotIndex, button.GetInfo(), button.dragPosition);
		}
        
		private void OnSkillCancelDrag(HeroSkillComponent button)
		{
			if (onSkillCancelDrag == null)
				return;
            
			HideDragTips(button.GetInfo());
			this.onSkillCancelDrag(owner, button.slotIndex, button.GetInfo());
		}

		/// <summary>
		/// Hides the tips, then tells every button whose skill data equals the canceled skill; more
		/// than one button can match.
		/// </summary>
		private void OnSkillCanceled(Player player, SkillItem skillItem)
		{
			HideDragTips(skillItem.skillData);
			
			for (int i = 0; i < this.Count(); i++)
			{
				var button = this.GetItem<HeroSkillComponent>(i);
				if (button.GetInfo() == skillItem.skillData)
				{
					button.OnSkillCancel();
				}
			}
		}
		
		private void OnSkillUsed(Player player, SkillItem skillItem)
		{
			HideDragTips(skillItem.skillData);

			for (int i = 0; i < this.Count(); i++)
			{
				var button = this.GetItem<HeroSkillComponent>(i);
				if (button.GetInfo() == skillItem.skillData)
				{
					button.OnSkillUsed();
				}
			}
		}

		/// <summary>
		/// Forwards a press to every button, each with its own index.
		/// </summary>
		private void OnPressDown()
		{
			for (int i = 0; i < this.Count(); i++)
			{
				this.GetItem<HeroSkillComponent>(i).OnPressDown(i);
			}
		}

		public void OnUse(HeroSkillComponent button, bool use)
		{
			// While any touch is on the screen, the press is ignored completely: no tips and no
			// use callback.
			if (UnityEngine.Input.touchCount > 0)
				return;

			// Tips are shown even when no use callback was given.
			ShowDragTips(button.GetInfo());
			
			if (onUseSkill != null)
			{
				this.onUseSkill(this.owner, button.slotIndex, button.GetInfo(), use);
			}
		}
		
		public void SetInfo(SkillItem skillItem, int slotIndex)
		{
		}

		public void RefreshItems(Player player)
		{
			if (this.progress != null && (player != null))
			{
				// Sets the bar to the ratio of current to maximum skill energy.
				this.progress.SetValue(player.skillEnergy / player.maxSkillEnergy);
			}
			
			for (int i = 0; i < this.Count(); i++)
			{
				var button = this.GetItem<HeroSkillComponent>(i);
				
				button.UpdateInfo(player);
			}
		}

		public void Update()
		{
			// Nothing is refreshed and no queued freeze state is applied unless a battle exists
			// and has started.
			if (Battle.current == null || Battle.current.status != Battle.Status.Started)
				return;

			if (owner != null)
			{
				RefreshItems(owner);
			}
			
			UpdateFreezeEffect();
		}
	
		public void OnUnitLost(Player player)
		{
			this.RefreshItems(player);
		}
		    
        public void UpdateSkillImages(Player player)
        {
            for (int i = 0; i < this.Count(); i++)
            {
                var button = this.GetItem<HeroSkillComponent>(i);
				
                button.UpdateSkillImages(player);
            }
        }

        /// <summary>
        /// Queues the state only when a freeze panel exists. UpdateFreezeEffect applies it on a
        /// later Update during a started battle.
        /// </summary>
        public void SetFreezeState(bool state)
        {
            if (freezePanel == null)
                return;
            
            freezeEffectStatus = state;
        }

        #region Private methods

        private void UpdateFreezeEffect()
        {
            if (freezePanel == null)
                return;

            // Null means nothing is pending. The value is cleared after it is applied, so each
            // queued state shows or hides the panel once.
            if (freezeEffectStatus.HasValue == false)
                return;

            this.freezePanel.ShowHide(freezeEffectStatus.Value);
            freezeEffectStatus = null;
        }
        #endregion
	}
}
