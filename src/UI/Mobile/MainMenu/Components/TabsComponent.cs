/*
 * Drives a row of tab buttons and a selector that slides to the chosen tab. Init resolves each
 * tab's button and routes its clicks to OnClick, which moves the selector and then passes the
 * index on to the registered callback. Moving reactivates the previously chosen tab, then either
 * snaps the selector or tweens its position and size, marking the target tab as chosen. The chosen
 * tab's button is disabled and, when it implements the tab interface, shows its selected look.
 */
using System;
using UnityEngine;
using MW2.UI.Mobile.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;

namespace MW2.UI.Mobile.MainMenu.Components
{ 
    public class TabsComponent : ListComponent 
    {
        /// <summary>
        /// A struct, so its methods must be called through the array element, e.g. items[i];
        /// calling Init on a copy would leave the array's button unset.
        /// </summary>
        [Serializable]
        public struct Item
        {
            public bool offlineMode;
            public LinkerComponent linker;
            DefaultButtonComponent button;

            public void Init(int index, Action<int> callback)
            {
                linker.Get(ref button);
                // The index is captured per item so each button reports its own position.
                button.SetCallback(delegate() { callback(index); });
            }

            public DefaultButtonComponent GetButton()
            {
                return button;
            }

            public UnityEngine.Rect GetRect()
            {
                var t = linker.GetRectTransform();
                // Built from the anchored position and size of the linked rect transform, matching
                // the selector's fields it is copied into.
                return new UnityEngine.Rect(t.anchoredPosition, t.sizeDelta);
            }

            public void SetCount(int value)
            {
                button.SetCount(value);
            }

            public void SetInactive()
            {
                button.SetDisabled();
                // The tab interface is optional; plain buttons are only disabled.
                if (button is ITabComponent) (button as ITabComponent).OnSelect();
            }

            public void SetActive()
            {
                button.SetEnabled();
                if (button is ITabComponent) (button as ITabComponent).OnDeselect();
            }

            public void OnOfflineModeChanged(bool offlineMode)
            {

            }
        }

        public Item[] items;
        public WindowComponent selector;
        public float movementTime = 0.5f;

        /// <summary>
        /// Index of the tab currently marked as chosen, or -1 when none is.
        /// </summary>
        int prevIndex = -1;
        Action<int> callback;
        public void Init(Action<int> callback)
        {
            this.callback = callback;
            for (int i = 0; i < items.Length; i++)
            {
                items[i].Init(i, OnClick);
            }

            // Applies the current offline state right after the buttons are wired.
            OnOfflineModeChanged(SocialUtils.IsOfflineMode());
        }

        public void SetCount(int index, int count)
        {
            items[index].SetCount(count);
        }

        public override void OnManualEvent<T>(T data)
        {
            base.OnManualEvent(data);

            // Only offline-mode events are acted on here; other data goes only to the base
            // handler.
            if (data is IOfflineModeChanged)
                OnOfflineModeChanged((data as IOfflineModeChanged).offlineMode);
        }

        public void OnOfflineModeChanged(bool offlineMode)
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].OnOfflineModeChanged(offlineMode);
            }
        }

        void OnClick(int index)
        {
            MoveTo(index);

            if (callback != null)
                callback(index);
        }

        public void MoveTo(int index)
        {
            // Animated by default.
            MoveTo(index, false);
        }

        public void MoveTo(int index, bool immediately)
        {
            var target = items[index].GetRect();
            RectTransform selector_rect = selector.GetRectTransform();

            // Start values are captured before the tween so each update interpolates from where
            // the selector was.
            var pos = selector_rect.anchoredPosition;
            var size = selector_rect.sizeDelta;

            StartWithIndex(index);
            selector.Show();

            // Cancels any tween still running for this component, so a quick second tap does not
            // leave two tweens moving the selector.
            TweenerGlobal.instance.removeTweens(this);
            if (immediately)
            {
                selector_rect.anchoredPosition = target.position;
                selector_rect.sizeDelta = target.size;
                Finalize(index);
            }
            else
            {
                // Tweens a value from 0 to 1 over movementTime seconds, 0.5 by default.
                TweenerGlobal.instance.addTween(selector_rect, movementTime, 0, 1)
                    .tag(this)
                    .onUpdate(delegate (RectTransform obj, float value)
                    {
                        // Stops applying updates once the component has been destroyed.
                        if (this == null) return;
                        // E.g. from (0,0) towards (200,0), a value of 0.5 gives (100,0).
                        obj.anchoredPosition = Vector2.Lerp(pos, target.position, value);
                        obj.sizeDelta = Vector2.Lerp(size, target.size, value);
                        // Runs on every update, so the target tab is marked as chosen from the
                        // first frame of the move.
                        Finalize(index);
                    });
            }
        }

        void StartWithIndex(int index)
        {
            // Reactivates the previously chosen tab, if any; the target is only recorded when
            // Finalize runs.
            if (prevIndex >= 0 && prevIndex < items.Length)
                items[prevIndex].SetActive();

            prevIndex = -1;
        }

        void Finalize(int index)
        {
            items[index].SetInactive();
            prevIndex = index;
        }
    }
}
