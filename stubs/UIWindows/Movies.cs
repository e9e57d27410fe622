// Stand-in for the window framework (UnityEngine.UI.Windows): the movie system and its module base (no playback headless).
using System;
using System.Collections;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>Plays movie textures through its module (made by InitializeModule_INTERNAL on Awake, updated each frame).</summary>
    public class MovieSystem : MonoBehaviour {

        public MovieModuleBase movieModule;

        protected virtual void InitializeModule_INTERNAL() { }

        public void Awake() {

            this.InitializeModule_INTERNAL();

        }

        public void Update() {

            if (this.movieModule != null) this.movieModule.Update();

        }

    }

    /// <summary>A movie back end: the hooks a movie system calls; the base loads nothing and plays nothing.</summary>
    [Serializable]
    public class MovieModuleBase {

        public int counter;
        [NonSerialized] protected MovieSystem system;

        public void Init(MovieSystem system) {

            this.system = system;

        }

        public virtual void Update() { }

        /// <summary>Runs a routine on the movie system's object.</summary>
        protected Coroutine StartCoroutine(IEnumerator routine) {

            return this.system.StartCoroutine(routine);

        }

        public virtual bool IsMovie(Texture texture) { return false; }

        protected virtual IEnumerator LoadTexture_YIELD(ResourceAsyncOperation asyncOperation, Components.IImageComponent component, MovieItem movieItem, ResourceBase resource) {

            asyncOperation.SetValues(true, 1f, null);
            yield break;

        }

        protected virtual void OnUnload(ResourceBase resource) { }
        protected virtual void OnRewind(ResourceBase resource, Texture movie, bool pause) { }
        protected virtual void OnPlay(ResourceBase resource, Texture movie, Action onComplete) { if (onComplete != null) onComplete(); }
        protected virtual void OnPlay(ResourceBase resource, Texture movie, bool loop, Action onComplete) { if (loop == false && onComplete != null) onComplete(); }
        protected virtual void OnPause(ResourceBase resource, Texture movie) { }
        protected virtual void OnStop(ResourceBase resource, Texture movie) { }
        protected virtual bool IsPlaying(ResourceBase resource, Texture movie) { return false; }

    }

    /// <summary>A movie to load (its settings).</summary>
    [Serializable]
    public class MovieItem { }

    /// <summary>A loading in progress: done, progress and the loaded asset; yield it to wait.</summary>
    public class ResourceAsyncOperation : CustomYieldInstruction {

        public bool isDone;
        public float progress;
        public Object asset;

        public override bool keepWaiting { get { return this.isDone == false; } }

        public void SetValues(bool isDone, float progress, Object asset) {

            this.isDone = isDone;
            this.progress = progress;
            this.asset = asset;

        }

    }

}

namespace UnityEngine.UI.Windows.Audio {

    using Action = System.Action;

    /// <summary>A sound of the window framework (its clip id and type); Play hands it to the framework's audio.</summary>
    [Serializable]
    public class Component {

        public ClipType clipType = ClipType.SFX;
        public int id;

        public void Play() {

            WindowSystemLogger.Log(string.Format("Play {0} {1} at volume {2}", this.clipType, this.id, WindowSystem.GetVolume(this.clipType)));

        }

    }

    /// <summary>Inspector list of the clips of a type for an id field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AudioPopupAttribute : Attribute {

        public ClipType clipType;

        public AudioPopupAttribute(ClipType clipType) {

            this.clipType = clipType;

        }

    }

}

namespace UnityEngine.UI.Windows.Audio.Data {

    /// <summary>One audio state of the framework's audio data (an asset's inspector entry).</summary>
    [Serializable]
    public class State {
    }

}
