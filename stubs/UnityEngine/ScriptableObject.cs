// Stand-in for the game engine (UnityEngine): ScriptableObject, a data object; created with its serialized fields filled, Awake/OnEnable sent.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return Create(type, true); }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Create(typeof(T), true); }

        internal static ScriptableObject Create(Type type, bool awake)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(so);
            PlayerLoop.Register(so);
            if (awake) Awake(so);
            return so;
        }

        internal static void Awake(ScriptableObject so)
        {
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
        }

        internal override void DestroyNow() { PlayerLoop.DestroyScriptableObject(this); }
    }
}
