// Stand-in for the game engine (UnityEngine): audio types; they keep their values and play nothing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float m_Length;

        public float length { get { return this.m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        internal AudioClip m_Clip;
        internal float m_Volume = 1f;

        public AudioClip clip { get { return this.m_Clip; } set { this.m_Clip = value; } }
        public float volume { get { return this.m_Volume; } set { this.m_Volume = Mathf.Clamp01(value); } }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
