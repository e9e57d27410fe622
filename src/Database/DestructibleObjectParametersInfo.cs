/*
 * Loads the destructible object's view through a reference-counted load, keeps one instantiated
 * copy in tempView and destroys it on unload. The callback runs whether the load succeeds or
 * fails.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database
{
    using MW2.Gameplay.Scene;

    public class DestructibleObjectParametersInfo : DatabaseItem<DestructibleObjectParametersInfo>, IResourceReference
    {
        /// <summary>
        /// Экземпляр визуального объекта объекта уничтожения
        /// </summary>
        [Header("Visual")]
        public ResourceMono viewResource;

        public DestructibleObjectView tempView { get; protected set; }

        public void OnLoad(System.Action callback)
        {

            WindowSystemResources.LoadRefCounter<DestructibleObjectView>(this, this.viewResource, (view) =>
            {

                // A repeated OnLoad keeps the existing copy; the loaded source is released right
                // away because only the copy is used.
                if (this.tempView == null)
                {

                    this.tempView = Instantiator.Instantiate(view);
                    UnityEngine.UI.Windows.WindowSystemResources.Unload(this, this.viewResource);

                }

                if (callback != null) callback();
            }, () =>
            {
                if (callback != null) callback();
            });
        }

        public void OnUnload()
        {
            if (this.tempView != null)
            {
                // The view gets its own OnUnload before it is destroyed.
                this.tempView.OnUnload();

                Instantiator.Destroy(this.tempView);
            }

            this.tempView = null;
        }
    }
}
