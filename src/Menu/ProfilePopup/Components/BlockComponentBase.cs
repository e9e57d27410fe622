/*
 * Base for profile popup blocks that share a loader indicator and an optional show-more button.
 * OnInit resolves the button from its linker and, unless a subclass turns the default off, makes
 * it select this block's tab in the profile popup. SetInfo then shows or hides the button,
 * depending on whether it is limited to the local player's own profile.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using System;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.UI.Menu.ProfilePopup;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class BlockComponentBase : WindowComponent
    {
        /// <summary>
        /// When true, show-more appears only if the shown profile's server user id equals the local
        /// profile's.
        /// </summary>
        public bool showMoreMeOnly = false;
        public LinkerComponent showMoreLinker;
        private ButtonComponent showMore;

        public int tabIndex;

        public WindowComponent loader;

        public override void OnInit()
        {
            base.OnInit();

            if (this.showMoreLinker != null)
            {
                this.showMoreLinker.Get(out this.showMore);
            }

            // Subclasses that return false install their own callback through SetShowMoreCallback.
            if (this.IsShowMoreDefault() == true)
            {
                this.SetShowMoreCallback(() => {
                    
                    this.GetWindow<ProfilePopupScreen>().SelectTab(this.tabIndex);
                    
                });
            }
        }

        public void BeginLoad()
        {
            this.loader.Show(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceForced());
        }

        public void EndLoad()
        {
            this.loader.Hide(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceForced());
        }

        public virtual void SetInfo(IProfile profile)
        {
            if (this.showMoreLinker != null)
            {
                if (this.showMoreMeOnly == false ||
                    this.showMoreMeOnly == true && SocialUtils.GetActive().GetLocalProfile().serverUserId == profile.serverUserId)
                {
                    this.showMoreLinker.Show();
                } else {
                    this.showMoreLinker.Hide();
                }
            }
        }

        public virtual bool IsShowMoreDefault()
        {
            return true;
        }
        
        public void SetShowMoreCallback(Action callback)
        {
            // Does nothing when no linker is set, since showMore then stays null.
            if (this.showMore != null) this.showMore.SetCallback(callback);
        }
    }
}
