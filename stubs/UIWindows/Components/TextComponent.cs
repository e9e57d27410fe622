// Stand-in for the window framework (UnityEngine.UI.Windows): text and image components (values kept, nothing drawn).
using System;
using System.Globalization;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace UnityEngine.UI.Windows.Components {

    using Action = System.Action;

    /// <summary>A text: keeps its text (localized keys are resolved again when the language changes) and colour.</summary>
    public class TextComponent : WindowComponent, ITextComponent {

        /// <summary>A text with its colour; a localized text remembers its key.</summary>
        internal class Data {

            /// <summary>
            /// TextComponent keeps its text and colour in Data, which remembers a localization key
            /// and its parameters so that OnLocalizationChanged can resolve the text again, while a
            /// plain SetText turns that off. Numbers are turned to text through FormatValue with
            /// the invariant culture, and MeasureHeight estimates height from a fixed glyph width
            /// and line height. ImageComponent keeps its sprite or texture, colour and material in
            /// its own Data. Play schedules completion for the next frame, and the playId counter
            /// makes that completion skip itself when Stop or a later Play has run first.
            /// </summary>
            public string text = string.Empty;
            public Color color = Color.white;
            private bool localized;
            private LocalizationKey key;
            private object[] parameters;

            public void SetText(string text) {

                this.localized = false;
                this.text = text ?? string.Empty;

            }

            public void SetText(LocalizationKey key, object[] parameters) {

                this.localized = true;
                this.key = key;
                this.parameters = parameters;
                this.text = LocalizationSystem.Get(key, parameters);

            }

            public void Relocalize() {

                if (this.localized == true) this.text = LocalizationSystem.Get(this.key, this.parameters);

            }

        }

        /// <summary>Average glyph size used to measure text (no font is loaded headless).</summary>
        private const float CharWidth = 10f;
        private const float LineHeight = 20f;

        [NonSerialized] private readonly Data data = new Data();
        [NonSerialized] private FullTextFormat fullTextFormat;
        [NonSerialized] private bool valueAnimate;

        public ITextComponent SetText(string text) {

            this.data.SetText(text);
            return this;

        }

        public ITextComponent SetText(LocalizationKey key, params object[] parameters) {

            this.data.SetText(key, parameters);
            return this;

        }

        public string GetText() {

            return this.data.text;

        }

        public ITextComponent SetValue(long value) {

            return this.SetValue(value, TextValueFormat.None);

        }

        /// <summary>Shows the value; noChanges marks it as not a change (no change highlight; nothing animates headless).</summary>
        public ITextComponent SetValue(long value, TextValueFormat format, bool noChanges = false) {

            this.data.SetText(FormatValue(value, format));
            return this;

        }

        public ITextComponent SetValue(double value, TextValueFormat format = TextValueFormat.None, bool noChanges = false) {

            this.data.SetText(FormatValue(value, format));
            return this;

        }

        /// <summary>Whether SetValue counts up to the new value (there is no animation headless).</summary>
        public void SetValueAnimate(bool state) {

            this.valueAnimate = state;

        }

        public void SetFullTextFormat(FullTextFormat format) {

            this.fullTextFormat = format;

        }

        public void SetHyphenSymbol() {

            this.data.SetText(GetHyphenSymbol());

        }

        public void SetTextColor(Color color) {

            this.data.color = color;

        }

        public void SetColor(Color color) {

            this.data.color = color;

        }

        public Color GetColor() {

            return this.data.color;

        }

        public float GetContentHeight(string text, Vector2 size) {

            return MeasureHeight(text, size);

        }

        public override void OnLocalizationChanged() {

            base.OnLocalizationChanged();
            this.data.Relocalize();

        }

        public static string GetHyphenSymbol() {

            return "\u2014";

        }

        /// <summary>Height of the text wrapped to the given width (fixed glyph size).</summary>
        internal static float MeasureHeight(string text, Vector2 size) {

            if (string.IsNullOrEmpty(text) == true) return 0f;
            var perLine = Mathf.Max(1, Mathf.FloorToInt(size.x / CharWidth));
            var lines = 0;
            foreach (var line in text.Split('\n')) lines += Mathf.Max(1, Mathf.CeilToInt(line.Length / (float)perLine));
            return lines * LineHeight;

        }

        public static string FormatValue(double value, TextValueFormat format = TextValueFormat.None) {

            var culture = CultureInfo.InvariantCulture;
            switch (format) {

                case TextValueFormat.Int:
                    return Math.Round(value).ToString("0", culture);

                case TextValueFormat.SmallNumber:
                    var abs = Math.Abs(value);
                    if (abs >= 1000000d) return (value / 1000000d).ToString("0.#", culture) + "M";
                    if (abs >= 1000d) return (value / 1000d).ToString("0.#", culture) + "K";
                    return value.ToString("0.#", culture);

                case TextValueFormat.Time:
                    return FormatTime(value / 1000d, false);

                case TextValueFormat.Timer:
                    return FormatTime(value, true);

                case TextValueFormat.TimeMSFromSeconds:
                case TextValueFormat.MINUTES_SECONDS:
                    return FormatTime(value, false);

                case TextValueFormat.TimeDHMSFromSeconds:
                    var time = TimeSpan.FromSeconds(Math.Max(0d, value));
                    if (time.Days > 0) return string.Format("{0}d {1}h {2}m {3}s", time.Days, time.Hours, time.Minutes, time.Seconds);
                    if (time.Hours > 0) return string.Format("{0}h {1}m {2}s", time.Hours, time.Minutes, time.Seconds);
                    if (time.Minutes > 0) return string.Format("{0}m {1}s", time.Minutes, time.Seconds);
                    return string.Format("{0}s", time.Seconds);

                default:
                    return value.ToString(culture);

            }

        }

        /// <summary>Seconds as mm:ss (hh:mm:ss with hours).</summary>
        private static string FormatTime(double seconds, bool withHours) {

            var time = TimeSpan.FromSeconds(Math.Max(0d, Math.Floor(seconds)));
            if (withHours == true || time.TotalHours >= 1d) return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
            return string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);

        }

    }

    /// <summary>An image: keeps its sprite or texture, colour and material; a movie texture plays through its length (instant headless).</summary>
    public class ImageComponent : WindowComponent, IImageComponent {

        /// <summary>An image source with its colour and material.</summary>
        internal class Data {

            public Sprite sprite;
            public Texture texture;
            public Color color = Color.white;
            public Material material;
            private UnityEngine.UI.Image source;

            public void Set(Sprite sprite, Texture texture, Action onDataLoaded, Action onComplete, Action onFailed) {

                this.sprite = sprite;
                this.texture = (sprite != null ? sprite.texture : texture);
                if (this.source != null) this.source.sprite = sprite;
                if (onDataLoaded != null) onDataLoaded();
                if (onComplete != null) onComplete();

            }

            /// <summary>Loads the resource; onFailed runs when it holds no image.</summary>
            public void Set(ResourceAuto resource, Action onDataLoaded, Action onComplete, Action onFailed) {

                var asset = (resource != null ? resource.GetDirectRef<Object>() : null);
                if (asset is Sprite || asset is Texture) {

                    this.Set(asset as Sprite, asset as Texture, onDataLoaded, onComplete, onFailed);

                } else if (onFailed != null) {

                    onFailed();

                }

            }

            public UnityEngine.UI.Image GetSource(GameObject gameObject) {

                if (this.source == null) this.source = gameObject.GetComponent<UnityEngine.UI.Image>() ?? gameObject.AddComponent<UnityEngine.UI.Image>();
                return this.source;

            }

        }

        public bool loop;
        [NonSerialized] private readonly Data data = new Data();
        [NonSerialized] private ResourceAuto movie;
        [NonSerialized] private bool playing;
        [NonSerialized] private int playId;

        public void SetImage(Sprite sprite, Action onLoaded = null, Action onComplete = null, Action onFailed = null) {

            this.movie = null;
            this.data.Set(sprite, null, onLoaded, onComplete, onFailed);

        }

        public void SetImage(ResourceAuto resource, Action onLoaded = null, Action onComplete = null, Action onFailed = null) {

            this.movie = null;
            this.data.Set(resource, onLoaded, onComplete, onFailed);

        }

        /// <summary>The image at the Resources path the key's text names (in the current language).</summary>
        public void SetImage(LocalizationKey key) {

            var path = LocalizationSystem.Get(key);
            var asset = WindowSystemResources.Load<Object>(path);
            var texture = asset as Texture;
            var sprite = asset as Sprite;
            if (sprite != null || texture != null) this.data.Set(sprite, texture, null, null, null);

        }

        /// <summary>Takes a movie resource (its texture, if any, is the image); onFailed when it cannot be loaded.</summary>
        public void SetMovieTexture(ResourceAuto resource, Action onComplete, Action onFailed = null) {

            if (resource == null || resource.IsLoadable(true) == false) {

                if (onFailed != null) onFailed();
                return;

            }

            this.Stop();
            this.movie = resource;
            this.data.texture = resource.GetDirectRef<Texture>();
            if (onComplete != null) onComplete();

        }

        public Sprite GetSprite() { return this.data.sprite; }

        public Texture GetTexture() { return this.data.texture; }

        public UnityEngine.UI.Image GetImageSource() {

            return this.data.GetSource(this.gameObject);

        }

        public void SetColor(Color color) {

            this.data.color = color;

        }

        public void SetMaterial(Material material, bool withChilds = true) {

            this.data.material = material;

        }

        public bool IsLoop() {

            return this.loop;

        }

        public bool IsPlaying() {

            return this.playing;

        }

        public void Play() {

            this.Play(this.loop, null);

        }

        /// <summary>
        /// Plays the movie. A movie has no frames headless: a single play ends on the next frame (then
        /// onComplete runs); a loop plays until Stop.
        /// </summary>
        public void Play(bool loop, Action onComplete = null) {

            this.loop = loop;
            this.playing = true;
            var id = ++this.playId;
            if (loop == true) return;
            WindowSystem.Runner().NextFrame(() => {
                if (this == null || this.playing == false || this.playId != id) return;
                this.playing = false;
                if (onComplete != null) onComplete();
            });

        }

        public void Stop() {

            this.playing = false;
            ++this.playId;

        }

        public override void OnDeinit(Action callback) {

            this.Stop();
            base.OnDeinit(callback);

        }

    }

}
