/*
 * One player slot row in a custom-game room list. It shows the slot as empty, inviting or
 * occupied, with avatar, name, map flag and ready markers. Taps and hotkeys become invite or
 * remove actions through delegates that the parent list supplies in SetCallbacks. Dragging is
 * vertical only, clamped to the container, and snaps back on release; during and after a drag the
 * parent compares item bounds through Contains to pick a swap target. SetInfo must run before
 * ShowHotKeys, because that method reads the slot data SetInfo stores.
 */
using MW2.Database;
using MW2.Database.Map;
using MW2.Managers;
using MW2.Managers.Input;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Input;
using MW2.UI.Menu.Components;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.CustomPopup.Components
{
    public class PlayerSlotItemComponent : ButtonComponent, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public WindowComponent container;
        public WindowComponent emptyContainer;
        public WindowComponent userInfoContainer;
        public WindowComponent invitingContainer;
        public WindowComponent backReadyContainer;
        public WindowComponent notReadyContainer;
        public WindowComponent readyContainer;
        public LinkerComponent avatarLinker;
        private ProfileAvatarComponent avatar;
        public TextComponent username;
        public WindowComponent backCancelContainer;
        public WindowComponent cancelButton;
        public ImageComponent flag;
        public WindowComponent hovered;
        public ProgressComponent progress;

        /// <summary>
        /// Slot data from the room, assigned only in SetInfo and read by the hotkey, tap and drag
        /// paths.
        /// </summary>
        private CustomGameManager.Room.Slot slotItem;
        private Action onInvite;
        private Action onCancel;
        private Action onDrag;
        private Action onDragEnd;

        public HotKeyComponent hotKey;

        /// <summary>
        /// True only between a begin-drag on a non-empty slot and the end-drag; the empty-slot tap
        /// callback checks it so that releasing a drag does not also send an invite.
        /// </summary>
        private bool dragging;
        /// <summary>
        /// Anchored position captured at drag start and restored on release, so a slot never stays
        /// where it was dropped.
        /// </summary>
        private Vector2 draggingStartPosition;

        /// <summary>
        /// Vertical limits of the drag, in draggingContainer space, as passed to InitDragging.
        /// </summary>
        private Bounds containerBounds;
        /// <summary>
        /// This item's rectangle in draggingContainer space; it is recomputed on init, on every
        /// drag step and after release, and Contains tests against it.
        /// </summary>
        private Bounds bounds;
        private Transform draggingContainer;

        /// <summary>
        /// Mirrors the editable flag from SetInfo; while false, every drag handler returns at once.
        /// </summary>
        private bool draggable = false;

        public void HideHotKeys()
        {
            AppearanceParameters appearanceParameters = AppearanceParameters.Default().ReplaceForced(true);
            if (hotKey != null)
            {
                hotKey.Hide(appearanceParameters);
            }
        }

        public void ShowHotKeys()
        {
            // The local player's own slot never shows a hotkey, matching the hotkey callback,
            // which ignores presses on that slot.
            if (slotItem.userInfo != null && slotItem.userInfo.id == SocialUtils.GetActive().GetLocalProfile().serverUserId)
            {
                HideHotKeys();
                return;
            }

            if (hotKey != null)
            {
                hotKey.Apply();
            }
        }

        /// <summary>
        /// Both bounds must be in the same container space, otherwise the clamping in OnDrag and
        /// the Contains tests compare unrelated coordinates.
        /// </summary>
        public void InitDragging(Transform draggingContainer, Bounds containerBounds)
        {
            this.draggingContainer = draggingContainer;
            this.containerBounds = containerBounds;
            RectTransform rectTransform = GetRectTransform();
            bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(this.draggingContainer, rectTransform);
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (!draggable)
                return;

            // Empty slots cannot be dragged, so dragging stays false and the other handlers do
            // nothing for them.
            if (!slotItem.IsEmpty())
            {
                RectTransform rectTransform = GetRectTransform();
                draggingStartPosition = rectTransform.anchoredPosition;
                dragging = true;
            }
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (!draggable)
                return;

            if (dragging)
            {
                Vector2 value = WindowSystem.ConvertPointScreenToWindow(eventData.delta, this);
                // The screen delta is converted to window units and its x part is dropped, so the
                // row moves only up and down.
                value.x = 0f;

                RectTransform rectTransform = GetRectTransform();
                rectTransform.anchoredPosition = rectTransform.anchoredPosition + value;

                bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(draggingContainer, rectTransform);
                // For example, if the container's min.y is -500 and the item's min.y is -520,
                // lowerDelta is -20, and adding down * -20 moves the item up by 20 so its bottom
                // sits on the container edge.
                float lowerDelta = bounds.min.y - this.containerBounds.min.y;
                if (lowerDelta < 0)
                {
                    rectTransform.anchoredPosition += Vector2.down * lowerDelta;
                }
                float upperDelta = this.containerBounds.max.y - bounds.max.y;
                if (upperDelta < 0)
                {
                    rectTransform.anchoredPosition += Vector2.up * upperDelta;
                }

                if (onDrag != null)
                    onDrag();
            }
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (!draggable)
                return;

            if (dragging)
            {
                RectTransform rectTransform = GetRectTransform();
                // The position resets before onDragEnd, but bounds is refreshed only afterwards,
                // so the parent's Contains checks inside onDragEnd still see the dropped position.
                rectTransform.anchoredPosition = draggingStartPosition;

                if (onDragEnd != null)
                    onDragEnd();

                bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(draggingContainer, rectTransform);
            }
            dragging = false;
        }

        public bool Contains(PlayerSlotItemComponent other)
        {
            // True when the other item's centre lies inside this item's bounds, which is how the
            // list decides hover and swap targets.
            return bounds.Contains(other.bounds.center);
        }

        public void ShowHovered()
        {
            hovered.Show();
        }

        public void HideHovered()
        {
            hovered.Hide();
        }

        public void SetShowHide(bool state)
        {
            container.ShowHide(state == true);
            emptyContainer.ShowHide(state == false);
        }

        public void SetHotKey(Manager.InputKey hotKey)
        {
            if (this.hotKey == null)
                return;

            this.hotKey.SetInputKey(hotKey);
            // On press, a non-local slot is removed when occupied and an invite is sent when
            // empty; a release, or a press on the local player's own slot, does nothing.
            this.hotKey.SetCallback((delta, pressed) =>
            {
                if (pressed)
                {
                    if (slotItem.userInfo == null || slotItem.userInfo.id != SocialUtils.GetActive().GetLocalProfile().serverUserId)
                    {
                        if (!slotItem.IsEmpty())
                        {
                            //remove player
                            if (onCancel != null)
                                onCancel();
                        }
                        else
                        {
                            //invite player
                            if (onInvite != null)
                                onInvite();
                        }
                    }
                }
            });

            // The hotkey is hidden when no callbacks are set, so SetCallbacks has to run before
            // SetHotKey.
            if (onCancel == null && onInvite == null)
            {
                this.hotKey.Hide();
            }
        }

        public void SetInfo(MapBaseInfo mapInfo, CustomGameManager.Room.Slot slotItem, int index, bool editable)
        {
            this.slotItem = slotItem;

            // Resolves the avatar component through the linker before it is filled in.
            avatarLinker.Get(ref avatar);

            if (slotItem.userInfo != null)
            {
                username.SetText(slotItem.userInfo.name);
                avatar.SetInfo(slotItem.userInfo.avatarIndex, slotItem.userInfo.avatarBorderIndex);
            }

            bool isEmpty = slotItem.IsEmpty();
            emptyContainer.ShowHide(isEmpty == true);
            userInfoContainer.ShowHide(!isEmpty);

            // index has to be within the map's player list; the flag comes from the map's player
            // entry at that position.
            MapPlayersModule.PlayerInfo playerInfo = mapInfo.GetPlayers()[index];
            flag.SetImage(playerInfo.player.flag);

            // An inviting slot replaces the name and avatar with the invitee's.
            if (slotItem.IsInviting())
            {
                username.SetText(slotItem.invitedUsername);
                avatar.SetInfo(slotItem.invitedAvatarIndex, slotItem.invitedAvatarBorderIndex);

                invitingContainer.Show();
                notReadyContainer.Hide();

                progress.Show();
                // The lambda reads invitationLifetime each time it runs, so the bar follows the
                // countdown; for example, 15 gives 0.5.
                progress.SetValue(() => slotItem.invitationLifetime / 30f);
            }
            else
            {
                progress.Hide();
                invitingContainer.Hide();
                SetReadyState(slotItem.isReady);
            }

            // Old tap handlers are cleared first, so a slot that is no longer editable ends up
            // with no tap action.
            RemoveAllCallbacks();

            if (editable)
                ApplyCallbacks();

            draggable = editable;
        }

        private void ApplyCallbacks()
        {
            if (slotItem.IsEmpty())
            {
                // An empty slot invites on tap; an occupied one first shows the remove button, so
                // removing takes a second tap.
                SetCallback(() =>
                {
                    if (!dragging)
                    {
                        if (onInvite != null)
                            onInvite();
                    }
                });
            }
            else
            {
                SetCallback(() =>
                {
                    ShowRemoveButton();
                });
            }
        }

        public void ShowRemoveButton(float time = 5)
        {
            // Any running hide timer for this item is dropped before a new one starts, so repeated
            // taps restart the countdown.
            TweenerGlobal.instance.removeTweens(this);

            backCancelContainer.Show();
            cancelButton.Show();
            // While the button is visible, a tap removes the player instead of reopening the
            // button.
            SetCallback(() =>
            {
                TweenerGlobal.instance.removeTweens(this);
                if (onCancel != null)
                    onCancel();
            });

            Action hideButton = () =>
            {
                backCancelContainer.Hide();
                cancelButton.Hide();
                ApplyCallbacks();
            };
            // A tween of length time, 5 by default, hides the button and restores the normal tap
            // handlers when it finishes or is cancelled.
            TweenerGlobal.instance.addTween(this, time).tag(this, null).onCancel(hideButton).onComplete(hideButton);
        }

        public void SetCallbacks(Action onInvite, Action onCancel, Action onDrag, Action onDragEnd)
        {
            this.onDrag = onDrag;
            this.onDragEnd = onDragEnd;
            this.onInvite = onInvite;
            this.onCancel = onCancel;
        }

        public void SetReadyState(bool state)
        {
            // notReadyContainer and the two ready containers are always shown in opposite states.
            notReadyContainer.ShowHide(!state);
            readyContainer.ShowHide(state == true);
            backReadyContainer.ShowHide(state == true);
        }
    }
}
