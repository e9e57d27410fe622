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
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
