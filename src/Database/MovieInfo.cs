/*
 * Database entry for a movie with a localized title plus preview and movie resources. Unload
 * releases both resources, while IsValid depends only on the movie resource being loadable.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;

namespace MW2.Database {
    using UnityEngine;

    public class MovieInfo : DatabaseItem<MovieInfo> {
        public LocalizationKey title;
        public ResourceAuto preview;
        public ResourceAuto movie;
        public bool playAuto = true;

        public void Unload() {
            this.preview.Unload();
            this.movie.Unload();
        }
        
        public bool IsValid() {
            return this.movie.IsLoadable(true);
        }

    }
    
}
