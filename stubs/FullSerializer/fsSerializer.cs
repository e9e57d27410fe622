// Stand-in for FullSerializer, handing on to Newtonsoft.Json: public fields and properties with a setter round-trip, [NonSerialized] fields are skipped.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer {

    /// <summary>A parsed JSON value.</summary>
    public sealed class fsData {

        internal readonly JToken token;

        internal fsData(JToken token) {
            this.token = token ?? JValue.CreateNull();
        }

    }

    public static class fsJsonParser {

        /// <summary>Throws on malformed JSON.</summary>
        public static fsData Parse(string input) {
            using (var reader = new JsonTextReader(new System.IO.StringReader(input)) { DateParseHandling = DateParseHandling.None }) {
                return new fsData(JToken.ReadFrom(reader));
            }
        }

    }

    public static class fsJsonPrinter {

        public static string CompressedJson(fsData data) => data == null ? "null" : data.token.ToString(Formatting.None);

    }

    public class fsSerializer {

        private sealed class Resolver : DefaultContractResolver {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo info) {
                    property.Ignored = info.GetIndexParameters().Length > 0 || info.GetGetMethod() == null || info.GetSetMethod(true) == null;
                    property.Writable = property.Ignored == false;
                }
                return property;
            }
        }

        private static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        });

        /// <summary>
        /// This stub returns a bool, where FullSerializer's TrySerialize returns an fsResult. On a
        /// Json.NET error, the data here holds JSON null.
        /// </summary>
        public bool TrySerialize<T>(T instance, out fsData data) {
            try {
                data = new fsData(instance == null ? JValue.CreateNull() : JToken.FromObject(instance, json));
                return true;
            } catch (JsonException) {
                data = new fsData(null);
                return false;
            }
        }

        public bool TryDeserialize<T>(fsData data, ref T instance) {
            object result = instance;
            if (this.TryDeserialize(data, typeof(T), ref result) == false) return false;
            instance = (T)result;
            return true;
        }

        public bool TryDeserialize(fsData data, Type storageType, ref object result) {
            try {
                result = data.token.ToObject(storageType, json);
                return true;
            } catch (JsonException) {
                return false;
            }
        }

    }

}
