// Stand-in for the game engine (UnityEngine): ScriptableObject, a data object; created with its serialized fields filled, Awake/OnEnable sent.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { ScriptableObject so = Create(type); Awake(so); return so; }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        // Awake/OnEnable follow once its fields are read (Awake below).
        internal static ScriptableObject Create(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(so);
            PlayerLoop.Register(so);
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
