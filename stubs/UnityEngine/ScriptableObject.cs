// Stand-in for the game engine (UnityEngine): ScriptableObject, a data object; created with its serialized fields filled, Awake/OnEnable sent.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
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
