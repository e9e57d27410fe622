using UnityEngine;

namespace MW2.Gameplay.Scene
{
    public class Special : SceneObject
    {
        /// <summary>
        /// Byte-backed enums; NotSet is the default value 0.
        /// </summary>
        public enum FireMode : byte
        {
            NotSet,
            OnceEffect,
            SceneObject,
        }

        public enum Type : byte
        {
            Freeze,
            Kill,
            Slow,
        }
    }
}
