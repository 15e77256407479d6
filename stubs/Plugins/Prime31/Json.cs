// Stand-in for Prime31's JSON helpers (Json, JsonObject, JsonArray).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Prime31
{
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return Json.encode(this);
		}
	}

	public class JsonArray : List<object>
	{
		public JsonArray()
		{
		}

		public JsonArray(int capacity) : base(capacity)
		{
		}

		public override string ToString()
		{
			return Json.encode(this);
		}
	}

	/// <summary>
	/// decode gives JsonObject, JsonArray, string, bool, null and numbers: a whole number is an int when it fits,
	/// else a long, any other number a double. Invalid text decodes to null; encode returns null for a value it
	/// cannot write.
	/// </summary>
	public static class Json
	{
		public static object decode(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return Convert(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string encode(object obj)
		{
			var builder = new StringBuilder();
			return Write(builder, obj) ? builder.ToString() : null;
		}

		static bool Write(StringBuilder builder, object value)
		{
			switch (value)
			{
				case null:
					builder.Append("null");
					return true;
				case string s:
					WriteString(builder, s);
					return true;
				case char c:
					WriteString(builder, c.ToString());
					return true;
				case bool b:
					builder.Append(b ? "true" : "false");
					return true;
				case Enum e:
					builder.Append(System.Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture));
					return true;
				case float f:
					builder.Append(float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0");
					return true;
				case double d:
					builder.Append(double.IsFinite(d) ? d.ToString("R", CultureInfo.InvariantCulture) : "0");
					return true;
				case sbyte or byte or short or ushort or int or uint or long or ulong or decimal:
					builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
					return true;
				case IDictionary dictionary:
					builder.Append('{');
					bool first = true;
					foreach (DictionaryEntry entry in dictionary)
					{
						if (!first)
							builder.Append(',');
						first = false;
						WriteString(builder, entry.Key.ToString());
						builder.Append(':');
						if (!Write(builder, entry.Value))
							return false;
					}
					builder.Append('}');
					return true;
				case IEnumerable list:
					builder.Append('[');
					bool firstItem = true;
					foreach (object item in list)
					{
						if (!firstItem)
							builder.Append(',');
						firstItem = false;
						if (!Write(builder, item))
							return false;
					}
					builder.Append(']');
					return true;
				default:
					return false;
			}
		}

		static void WriteString(StringBuilder builder, string s)
		{
			builder.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						else
							builder.Append(c);
						break;
				}
			}
			builder.Append('"');
		}

		static object Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JsonObject();
					foreach (JsonProperty property in element.EnumerateObject())
						obj[property.Name] = Convert(property.Value);
					return obj;
				case JsonValueKind.Array:
					var array = new JsonArray(element.GetArrayLength());
					foreach (JsonElement item in element.EnumerateArray())
						array.Add(Convert(item));
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					if (element.TryGetInt32(out int i))
						return i;
					if (element.TryGetInt64(out long l))
						return l;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
