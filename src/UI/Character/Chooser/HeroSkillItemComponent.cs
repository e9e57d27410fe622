/*
 * Shows one selectable skill entry. SetInfo fills the description, the icon, a matching random
 * back and border, and a SetSkill hot key for slots 0–2. Directional input goes to the onMove
 * callback. GetNavigation resolves the neighbouring entry through the button's Unity navigation
 * links. OnPointerEnter and OnPointerExit imitate hover with synthetic pointer events and show or
 * hide the hot key. HeroSkillComponent.Move uses these members, with the same parameter types as
 * onMove, to step the hover through a list.
 */
using MW2.Database;
using MW2.Database.Input;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Input;
using MW2.UI.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using ME;

namespace MW2.UI.Character.Chooser
{
    public class HeroSkillItemComponent : ButtonComponent
    {
        [HeaderAttribute("Component")]
        public EventTrigger eventTrigger;

        public IconSize iconSize;

        public InputHotKeyComponent hotKey;

        public TextComponent description;

        public Sprite[] backs;

        public Sprite[] borders;

        public Image[] backImages;
        public Image[] borderImages;

        private SkillInfo skillInfo;

        private System.Action<MoveDirection, HeroSkillItemComponent> onMove;

        public Player owner;

        public void SetInfo(Player owner, int slotIndex, SkillInfo skillInfo, System.Action<MoveDirection, HeroSkillItemComponent> onMove)
        {
            WeakReferenceInfo.Register(this);

            this.owner = owner;
            this.skillInfo = skillInfo;
            this.onMove = onMove;
            
            // With a null skillInfo, the owner and callback are still stored, but the visuals and
            // hot key keep their previous values.
            if (skillInfo == null) return;

            this.description.SetText(this.skillInfo.GetFullText(65));
            this.SetImage(this.skillInfo.GetIcon(this.iconSize));

            if (this.backs.Length > 0)
            {
                // One random index picks both the back and the border, so they always match.
                // borders must be at least as long as backs. With 3 backs, the index is 0, 1 or 2.
                var rnd = Random.Range(0, this.backs.Length);
                var border = this.borders[rnd];
                var back = this.backs[rnd];
                foreach (var item in this.backImages)
                {
                    item.sprite = back;
                }

                foreach (var item in this.borderImages)
                {
                    item.sprite = border;
                }
            }
            
            // Slot indices other than 0–2 keep the previous action, but localPlayerIndex is
            // updated in every case.
            if (slotIndex == 0)
            {
                this.hotKey.action = Database.Input.Action.SetSkill1;
            }

            if (slotIndex == 1)
            {
                this.hotKey.action = Database.Input.Action.SetSkill2;
            }

            if (slotIndex == 2)
            {
                this.hotKey.action = Database.Input.Action.SetSkill3;
            }
            
            this.hotKey.localPlayerIndex = owner.localIndex;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            // The hot key starts hidden and appears once OnPointerEnter runs.
            this.hotKey.Hide(true);
        }

        public SkillInfo GetInfo()
        {
            return this.skillInfo;
        }

        /// <summary>
        /// Does nothing when no callback was given to SetInfo.
        /// </summary>
        public void OnMove(MoveDirection direction)
        {
            if (this.onMove != null) this.onMove(direction, this);
        }

        public void OnMoveUp()
        {
            this.OnMove(MoveDirection.Up);
        }

        public void OnMoveDown()
        {
            this.OnMove(MoveDirection.Down);
        }

        public void OnMoveLeft()
        {
            this.OnMove(MoveDirection.Left);
        }

        public void OnMoveRight()
        {
            this.OnMove(MoveDirection.Right);
        }

        /// <summary>
        /// Returns null for a direction with no link, or for a link to an object without a
        /// HeroSkillItemComponent.
        /// </summary>
        public HeroSkillItemComponent GetNavigation(MoveDirection direction)
        {
            HeroSkillItemComponent item = null;
            switch (direction)
            {
                case MoveDirection.Left:
                {
                    item = this.GetNavigationLeft();
                    break;
                }
                case MoveDirection.Right:
                {
                    item = this.GetNavigationRight();
                    break;
                }
                case MoveDirection.Up:
                {
                    item = this.GetNavigationUp();
                    break;
                }
                case MoveDirection.Down:
                {
                    item = this.GetNavigationDown();
                    break;
                }
            }
            
            return item;
        }

        public HeroSkillItemComponent GetNavigationUp()
        {
            return this.GetNavigation(this.button.navigation.selectOnUp);
        }

        public HeroSkillItemComponent GetNavigationDown()
        {
            return this.GetNavigation(this.button.navigation.selectOnDown);
        }

        public HeroSkillItemComponent GetNavigationLeft()
        {
            return this.GetNavigation(this.button.navigation.selectOnLeft);
        }

        public HeroSkillItemComponent GetNavigationRight()
        {
            return this.GetNavigation(this.button.navigation.selectOnRight);
        }

        private HeroSkillItemComponent GetNavigation(Selectable selectable)
        {
            // Looks for the component on the linked Selectable's own GameObject.
            if (selectable != null) return selectable.GetComponent<HeroSkillItemComponent>();
            return null;
        }

        public void OnPointerEnter()
        {
            // Builds a pointer event for the current EventSystem so the button shows its hover
            // state without a real pointer.
            var customEventData = new PointerEventData(EventSystem.current);
            this.button.OnPointerEnter(customEventData);
            this.hotKey.Show();
        }

        public void OnPointerExit()
        {
            var customEventData = new PointerEventData(EventSystem.current);
            this.button.OnPointerExit(customEventData);
            // The hot key is hidden on exit only when the last input came from a joystick. With
            // any other source it stays visible.
            if (JoystickInputModule.GetLastInputSource(this.owner.localIndex) == InputSource.Joystick)
            {
                this.hotKey.Hide();
            }
        }
    }
}
