// Stand-in for the FullSerializer library (namespace FullSerializer): hands the work on to Json.NET
// (Newtonsoft.Json) with FullSerializer's member rules: public fields, non-public fields marked
// [SerializeField], and auto-properties, private setters included. Enums are written by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    public sealed class fsData
    {
        internal fsData(JToken token) { Token = token; }

        internal JToken Token { get; }

        public override string ToString() => Token.ToString(Formatting.None);
    }

    public struct fsResult
    {
        private readonly Exception error;

        private fsResult(Exception error) { this.error = error; }

        public static readonly fsResult Success = new fsResult(null);

        public static fsResult Fail(Exception error) => new fsResult(error);

        public bool Failed => error != null;

        public fsResult AssertSuccessWithoutWarnings()
        {
            if (error != null) throw new Exception("fsResult failed: " + error.Message, error);
            return this;
        }
    }

    public sealed class fsSerializer
    {
        private readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new MemberRules(),
            Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        });

        /// <summary>
        /// storageType is ignored here; FullSerializer compares it with the instance's type and
        /// writes a $type entry when they differ, so derived types come back as themselves, which
        /// this stub does not do.
        /// </summary>
        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            try
            {
                data = new fsData(instance == null ? JValue.CreateNull() : JToken.FromObject(instance, serializer));
                return fsResult.Success;
            }
            catch (Exception exception)
            {
                data = null;
                return fsResult.Fail(exception);
            }
        }

        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            try
            {
                result = data.Token.ToObject(storageType, serializer);
                return fsResult.Success;
            }
            catch (Exception exception)
            {
                return fsResult.Fail(exception);
            }
        }

        private sealed class MemberRules : UnityEngine.ListedMembersResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    var fields = t.GetFields(flags).Where(f => !f.IsNotSerialized && !f.Name.Contains("k__BackingField") &&
                        (f.IsPublic || f.GetCustomAttribute<UnityEngine.SerializeField>() != null));
                    var properties = t.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0 && p.CanRead && p.CanWrite &&
                        t.GetField("<" + p.Name + ">k__BackingField", flags) != null);
                    members.InsertRange(0, fields.Cast<MemberInfo>().Concat(properties));
                }
                return members;
            }
        }
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string input) => new fsData(JToken.Parse(input));
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data) => data.Token.ToString(Formatting.None);
    }
}
