/*
 * A movie system backed by MediaMovieModule, which plays movies through a pool of MoviePlayer
 * instances.
 */
using UnityEngine.Extensions;

namespace UnityEngine.UI.Windows {

    public class MediaMovieSystem : MovieSystem {

        public MoviePlayer mediaPlayer;
        public Shader customShader;

        public MediaMovieSystem() : base() {

        }

        protected override void InitializeModule_INTERNAL() {

            // The pool is created before the module's Init, so CreatePlayerInstance can spawn
            // players from it.
            mediaPlayer.CreatePool(20);
            this.movieModule = new Movies.MediaMovieModule();
            this.movieModule.Init(this);

        }

    }

}
