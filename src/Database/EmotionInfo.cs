/*
 * Holds an emotion's view resource and its sound. OnLoad loads the sound first, then resolves and
 * hides the view, then calls back; OnLoadLate releases the view resource, and OnUnload drops the
 * view and unloads the sound.
 */
using MW2.Gameplay.HUD;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.Database
{
    using MW2.Managers;

    public class EmotionInfo : DatabaseItem<EmotionInfo>, ILoadableResource, IResourceReference
    {
        /// <summary>
        /// Экземпляр визуального объекта эмоции
        /// </summary>
        public ResourceMono view;
        public AudioManager.State audioOnUse;

        [System.NonSerialized]
        private EmotionView currentView;

        public EmotionView GetView()
        {
            // Resolved only once and deactivated, so the view stays hidden until something shows
            // it.
            if (this.currentView == null)
            {

                this.currentView = this.view.GetDirectRef<EmotionView>();
                this.currentView.gameObject.SetActive(false);

            }

            return this.currentView;
        }

        public ResourceBase GetResource()
        {
            return this.view;
        }

        public void OnLoad(System.Action callback)
        {
            this.audioOnUse.OnLoad(() =>
            {
                this.GetView();

                if (callback != null) callback();
            });
        }

        public void OnLoadLate()
        {
            WindowSystemResources.Unload(this, this.view);
        }

        public void OnUnload()
        {
            // Clearing the reference makes the next GetView resolve and hide the view again.
            this.currentView = null;

            this.audioOnUse.OnUnload();
        }

        private void LoadView()
        {
        }
    }
}
