// Stands in for the vendor's JSON helpers (MiniJSON, MiniJsonExtensions, Prime31 model mapping and
// ResultLogger), handing on to System.Text.Json. Objects become Hashtable (Dictionary<string,object>
// for dictionaryFromJson), arrays ArrayList (List<object>), integers long or ulong, other numbers double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Prime31;

public static class MiniJSON
{
	static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

	/// <summary>
	/// Null on null, empty or invalid input.
	/// </summary>
	internal static object Decode(string json, bool hashtables)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json, s_Options))
			{
				return Read(doc.RootElement, hashtables);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Read(JsonElement e, bool hashtables)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			IDictionary dict = hashtables ? (IDictionary)new Hashtable() : new Dictionary<string, object>();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				dict[p.Name] = Read(p.Value, hashtables);
			}
			return dict;
		case JsonValueKind.Array:
			IList list = hashtables ? (IList)new ArrayList() : new List<object>();
			foreach (JsonElement item in e.EnumerateArray())
			{
				list.Add(Read(item, hashtables));
			}
			return list;
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		// Prime31's MiniJSON gives every number as a double. Here integers come back as long or
		// ulong, so unboxing one straight to double throws InvalidCastException.
		case JsonValueKind.Number:
			long l;
			ulong u;
			if (e.TryGetInt64(out l)) return l;
			if (e.TryGetUInt64(out u)) return u;
			return e.GetDouble();
		default: return null;
		}
	}

	public static string jsonEncode(object json)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				Write(writer, json);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static void Write(Utf8JsonWriter w, object value)
	{
		if (value == null) { w.WriteNullValue(); return; }
		if (value is string || value is char) { w.WriteStringValue(value.ToString()); return; }
		if (value is bool) { w.WriteBooleanValue((bool)value); return; }
		if (value is IDictionary)
		{
			w.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				Write(w, entry.Value);
			}
			w.WriteEndObject();
			return;
		}
		if (value is IEnumerable)
		{
			w.WriteStartArray();
			foreach (object item in (IEnumerable)value)
			{
				Write(w, item);
			}
			w.WriteEndArray();
			return;
		}
		switch (Type.GetTypeCode(value.GetType()))
		{
		case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64:
			w.WriteNumberValue(Convert.ToInt64(value)); return;
		case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64:
			w.WriteNumberValue(Convert.ToUInt64(value)); return;
		case TypeCode.Single: case TypeCode.Double:
			w.WriteNumberValue(Convert.ToDouble(value)); return;
		case TypeCode.Decimal:
			w.WriteNumberValue((decimal)value); return;
		}
		w.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
	}
}

public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON.Decode(json, true) as Hashtable;
	}

	public static Dictionary<string, object> dictionaryFromJson(this string json)
	{
		return MiniJSON.Decode(json, false) as Dictionary<string, object>;
	}

	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}
}

namespace Prime31
{
	/// <summary>
	/// Maps a JSON key onto a field; with isList the value is a list of elemType objects.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class P31DeserializeableFieldAttribute : Attribute
	{
		public readonly string key;
		public readonly Type type;
		public readonly bool isCollection;

		public P31DeserializeableFieldAttribute(string key) : this(key, null, false) { }

		public P31DeserializeableFieldAttribute(string key, Type type) : this(key, type, false) { }

		public P31DeserializeableFieldAttribute(string key, Type type, bool isCollection)
		{
			this.key = key;
			this.type = type;
			this.isCollection = isCollection;
		}
	}

	public static class DeserializationExtensions
	{
		public static T toClass<T>(this IDictionary dict)
		{
			return (T)ToClass(typeof(T), dict);
		}

		static object ToClass(Type type, IDictionary dict)
		{
			object obj = Activator.CreateInstance(type);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				P31DeserializeableFieldAttribute attr = field.GetCustomAttribute<P31DeserializeableFieldAttribute>();
				if (attr == null || !dict.Contains(attr.key) || dict[attr.key] == null)
				{
					continue;
				}
				object value = dict[attr.key];
				try
				{
					if (attr.isCollection)
					{
						IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(attr.type));
						foreach (object item in (IList)value)
						{
							list.Add(item is IDictionary ? ToClass(attr.type, (IDictionary)item) : Convert.ChangeType(item, attr.type, CultureInfo.InvariantCulture));
						}
						field.SetValue(obj, list);
					}
					else
					{
						field.SetValue(obj, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
					}
				}
				catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
				{
					// An unconvertible value keeps the field's default.
				}
			}
			return obj;
		}

		public static Hashtable toHashtable(this object obj)
		{
			Hashtable table = new Hashtable();
			foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				P31DeserializeableFieldAttribute attr = field.GetCustomAttribute<P31DeserializeableFieldAttribute>();
				if (attr != null)
				{
					table[attr.key] = field.GetValue(obj);
				}
			}
			return table;
		}
	}

	public static class ResultLogger
	{
		/// <summary>
		/// Debug dump of a result as JSON.
		/// </summary>
		public static void logObject(object result)
		{
			UnityEngine.Debug.Log(MiniJSON.jsonEncode(result));
		}
	}
}
