/*
 * Converts the play state to and from a map of attribute to JSON token. The constructor walks
 * PlayState's public fields by reflection and stores each field whose name maps to an attribute.
 * It sorts the items of the durables and pending-notification lists into one array per attribute
 * that their runtime type maps to. Deploy reverses this with a serializer that holds the
 * reference, so the two converters can turn written ids back into entities. Fields and items with
 * no matching attribute are dropped in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game
{
	/// <summary>
	/// The play state in the form that goes to and from the server and the offline save: one value
	/// per PlayStateAttribute, with every reference entity written as its id. Durables and
	/// notifications go under the attribute of their kind. Deploy builds the play state back,
	/// resolving the ids against the reference.
	/// </summary>
	public class PlayStateTransferable
	{
		/// <summary>
		/// A mapped field's value is a single token, while all items of one kind share one JArray.
		/// </summary>
		public Dictionary<PlayStateAttribute, JToken> attributes = new Dictionary<PlayStateAttribute, JToken>();

		/// <summary>
		/// Field names whose attribute is not spelled like them; this map is checked before the
		/// name match.
		/// </summary>
		static readonly Dictionary<string, PlayStateAttribute> fieldAttributes = new Dictionary<string, PlayStateAttribute>()
		{
			{ "lastEventState", PlayStateAttribute.PVEEventState },
		};

		/// <summary>
		/// Kinds whose attribute name is none of the forms that TryGetKindAttribute builds from the
		/// type name.
		/// </summary>
		static readonly Dictionary<Type, PlayStateAttribute> kindAttributes = new Dictionary<Type, PlayStateAttribute>()
		{
			{ typeof(RankPointsBuff), PlayStateAttribute.RankBonusBuffs },
			{ typeof(WinStreakAchieveNotification), PlayStateAttribute.WinStreakAcheiveNotifications },
		};

		public PlayStateTransferable()
		{
		}

		public PlayStateTransferable(PlayState state)
		{
			// Writing needs no reference, because the converters only read each entity's id.
			JsonSerializer serializer = CreateSerializer(null);
			foreach (FieldInfo field in typeof(PlayState).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object value = field.GetValue(state);
				if (field.Name == "durables" || field.Name == "pendingNotifications")
				{
					if (value == null) continue;
					foreach (object item in (IEnumerable)value)
					{
						PlayStateAttribute attribute;
						// An item whose runtime type maps to no attribute is left out of the
						// transfer.
						if (!TryGetKindAttribute(item.GetType(), out attribute)) continue;
						// The array is created for the first item of an attribute, and later items
						// of that kind are appended to it.
						if (!attributes.ContainsKey(attribute)) attributes[attribute] = new JArray();
						((JArray)attributes[attribute]).Add(JToken.FromObject(item, serializer));
					}
					continue;
				}
				PlayStateAttribute fieldAttribute;
				if (TryGetFieldAttribute(field.Name, out fieldAttribute))
				{
					// A null field is stored as an explicit JSON null, and Deploy reads it back as
					// null.
					attributes[fieldAttribute] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
				}
			}
		}

		public PlayState Deploy(IReference reference)
		{
			PlayState state = new PlayState();
			JsonSerializer serializer = CreateSerializer(reference);
			JToken token;
			foreach (FieldInfo field in typeof(PlayState).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				PlayStateAttribute attribute;
				if (TryGetFieldAttribute(field.Name, out attribute) && attributes.TryGetValue(attribute, out token))
				{
					// Only attributes present in the map are set; all other fields keep what new
					// PlayState gives them.
					field.SetValue(state, token.ToObject(field.FieldType, serializer));
				}
			}
			// Both lists are always replaced, and they come back empty when no kind's array was
			// stored.
			state.durables = Kinds<Durable>(serializer);
			state.pendingNotifications = Kinds<Notification>(serializer);
			return state;
		}

		List<T> Kinds<T>(JsonSerializer serializer)
		{
			List<T> items = new List<T>();
			// Each non-abstract subtype of T in T's assembly is a candidate. Each item is read
			// with its own kind's type, so items come back as concrete kinds, in type order and
			// then in array order.
			foreach (Type kind in typeof(T).Assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract))
			{
				PlayStateAttribute attribute;
				JToken token;
				if (TryGetKindAttribute(kind, out attribute) && attributes.TryGetValue(attribute, out token) && token is JArray)
				{
					foreach (JToken item in (JArray)token)
					{
						items.Add((T)item.ToObject(kind, serializer));
					}
				}
			}
			return items;
		}

		static bool TryGetFieldAttribute(string fieldName, out PlayStateAttribute attribute)
		{
			if (fieldAttributes.TryGetValue(fieldName, out attribute)) return true;
			// The parse ignores case, so a camel-case field name matches a member with the same
			// spelling. IsDefined keeps only values that are named members.
			return Enum.TryParse(fieldName, true, out attribute) && Enum.IsDefined(typeof(PlayStateAttribute), attribute);
		}

		/// <summary>
		/// A kind goes under the attribute named like it: "VehicleDelivery" under VehicleDeliveries,
		/// "FTBOffer" under FTBOffer.
		/// </summary>
		static bool TryGetKindAttribute(Type kind, out PlayStateAttribute attribute)
		{
			if (kindAttributes.TryGetValue(kind, out attribute)) return true;
			string name = kind.Name;
			// For "VehicleDelivery" this tries VehicleDelivery, VehicleDeliverys,
			// VehicleDeliveryes, then VehicleDeliveries. A name with no trailing y repeats itself
			// as the fourth candidate, and the first defined member wins.
			string[] names = { name, name + "s", name + "es", name.EndsWith("y") ? name.Substring(0, name.Length - 1) + "ies" : name };
			foreach (string candidate in names)
			{
				if (Enum.TryParse(candidate, false, out attribute) && Enum.IsDefined(typeof(PlayStateAttribute), attribute)) return true;
			}
			return false;
		}

		static JsonSerializer CreateSerializer(IReference reference)
		{
			// Replace makes read collections replace the ones the constructors created instead of
			// being merged into them. Ignore skips reference loops while writing instead of
			// throwing.
			JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings()
			{
				ObjectCreationHandling = ObjectCreationHandling.Replace,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			});
			serializer.Converters.Add(new RefDictionaryConverter(reference));
			serializer.Converters.Add(new RefConverter(reference));
			return serializer;
		}

		static EntityRef Resolve(IReference reference, Type type, string id)
		{
			// A missing id, or no reference as when writing, yields null.
			if (id == null || reference == null) return null;
			// Find is generic, so it is bound to the requested entity type at run time.
			MethodInfo find = typeof(IReference).GetMethod("Find").MakeGenericMethod(type);
			return (EntityRef)find.Invoke(reference, new object[] { id });
		}

		/// <summary>
		/// Writes a reference entity as its id and reads the id back as the entity.
		/// </summary>
		class RefConverter : JsonConverter
		{
			readonly IReference reference;

			public RefConverter(IReference reference)
			{
				this.reference = reference;
			}

			public override bool CanConvert(Type objectType)
			{
				return typeof(EntityRef).IsAssignableFrom(objectType);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteValue(((EntityRef)value).id);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				// A token that is not a string reads as null.
				return Resolve(reference, objectType, reader.Value as string);
			}
		}

		/// <summary>
		/// Writes a dictionary keyed by reference entities as an object keyed by their ids.
		/// </summary>
		class RefDictionaryConverter : JsonConverter
		{
			readonly IReference reference;

			public RefDictionaryConverter(IReference reference)
			{
				this.reference = reference;
			}

			public override bool CanConvert(Type objectType)
			{
				// This applies to generic dictionaries whose key type is an entity reference; the
				// value type is left to the serializer.
				return objectType.IsGenericType && typeof(IDictionary).IsAssignableFrom(objectType) && typeof(EntityRef).IsAssignableFrom(objectType.GetGenericArguments()[0]);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					// The value goes through the same serializer, so any entities inside it are
					// also written as ids.
					writer.WritePropertyName(((EntityRef)entry.Key).id);
					serializer.Serialize(writer, entry.Value);
				}
				writer.WriteEndObject();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				Type[] types = objectType.GetGenericArguments();
				// objectType must be a concrete type with a parameterless constructor.
				IDictionary result = (IDictionary)Activator.CreateInstance(objectType);
				foreach (JProperty property in JObject.Load(reader).Properties())
				{
					EntityRef key = Resolve(reference, types[0], property.Name);
					// An id that no longer resolves drops its entry.
					if (key != null) result[key] = property.Value.ToObject(types[1], serializer);
				}
				return result;
			}
		}
	}
}
