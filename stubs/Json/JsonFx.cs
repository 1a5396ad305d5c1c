// JsonFx.Json replacement handing on to Newtonsoft.Json: public instance fields, [NonSerialized] ones skipped; SimpleJSON is only imported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SimpleJSON { }

namespace JsonFx.Json
{
	class PublicFieldsResolver : DefaultContractResolver
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new PublicFieldsResolver() };

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			// Only public fields without [NonSerialized] count; unlike JsonFx, this skips public
			// properties.
			return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance)
				.Where(f => !f.IsNotSerialized).Cast<MemberInfo>().ToList();
		}
	}

	public class JsonReader
	{
		public static T Deserialize<T>(string value) { return JsonConvert.DeserializeObject<T>(value, PublicFieldsResolver.Settings); }
	}

	public class JsonWriter
	{
		public static string Serialize(object value) { return JsonConvert.SerializeObject(value, PublicFieldsResolver.Settings); }
	}
}
