/*
 * Shows one social network as a button whose linked look can be switched on and off. SetInfo keeps
 * the network's info and puts its icon on the button. SetRemoveCallback wires the remove button so
 * that a press hands the stored info to the callback; that info is whatever SetInfo last set, or
 * null before any call. The two long-press methods only show or hide the mark and the remove
 * button.
 */
namespace MW2.UI.Menu.ProfilePopup
{
    using System;
    using MW2.Database;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Button of one social network. OnLongPress gives it the linked look (mark and remove button
    /// shown), OnLongPressCancel the normal one.
    /// </summary>
    public class SocialButtonComponent : ButtonComponent
    {
        public WindowComponent linkedMark;
        public ButtonComponent removeButton;

        private SocialInfo info;
        private Action<SocialInfo> onRemove;

        public void SetInfo(SocialInfo info)
        {
            this.info = info;
            this.SetImage(info.icon);
        }

        public void SetRemoveCallback(Action<SocialInfo> onRemove)
        {
            this.onRemove = onRemove;
            this.removeButton.SetCallback(this.OnRemove);
        }

        public void OnLongPress()
        {
            this.linkedMark.Show();
            this.removeButton.Show();
        }

        public void OnLongPressCancel()
        {
            this.linkedMark.Hide();
            this.removeButton.Hide();
        }

        private void OnRemove()
        {
            // With no callback set, a press on remove does nothing.
            if (this.onRemove != null) this.onRemove(this.info);
        }
    }
}
