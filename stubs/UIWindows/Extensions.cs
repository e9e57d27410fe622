// Stand-in for the window framework (UnityEngine.UI.Windows): extension interfaces, transition parameters, flow data and the Tiny JSON coder.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine.UI.Windows.Extensions {

    /// <summary>Marks an asset that belongs to the project's dependency set.</summary>
    public interface IProjectDependency { }

    /// <summary>An item that frees what it loaded.</summary>
    public interface IUnloadableItem {
        void Unload();
    }

}

namespace UnityEngine.UI.Windows.Extensions.Tiny {

    /// <summary>JSON of public instance fields (as the engine serializes objects).</summary>
    public static class Json {

        private class FieldsResolver : DefaultContractResolver {

            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType) {

                var result = new System.Collections.Generic.List<MemberInfo>();
                foreach (var field in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public)) {

                    if (field.IsDefined(typeof(NonSerializedAttribute), false) == false) result.Add(field);

                }

                return result;

            }

        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings() { ContractResolver = new FieldsResolver(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        public static string Encode(object data) {

            return JsonConvert.SerializeObject(data, settings);

        }

        public static T Decode<T>(string json) {

            return JsonConvert.DeserializeObject<T>(json, settings);

        }

    }

}

namespace UnityEngine.UI.Windows.Animations {

    /// <summary>Input settings of a transition (its delays; nothing animates headless).</summary>
    [Serializable]
    public class TransitionInputParameters {

        [Serializable]
        public class Parameters {

            public float inDelay;

        }

        public Parameters parameters = new Parameters();

        public Parameters GetParameters() {

            return this.parameters;

        }

    }

}

namespace UnityEngine.UI.Windows.Plugins.Flow {

    /// <summary>The flow graph asset (its windows and links are not needed headless).</summary>
    public class FlowData : ScriptableObject { }

}
