// Stand-in for the MiniJSON helper: JSON text to and from Hashtable, ArrayList, double, string, bool and null, read and written by LitJson.
using System;
using System.Collections;
using System.Globalization;
using LitJson;

public static class MiniJSON
{
	/// <summary>The value of the JSON text (objects as Hashtable, arrays as ArrayList, numbers as double); null when it is not JSON.</summary>
	public static object jsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			JsonReader reader = new JsonReader(json);
			return reader.Read() ? Read(reader) : null;
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>JSON text of a value: dictionaries as objects, lists as arrays, numbers, strings, bools and null; anything else as its string.</summary>
	public static string jsonEncode(object json)
	{
		JsonWriter writer = new JsonWriter();
		Write(writer, json);
		return writer.ToString();
	}

	static object Read(JsonReader reader)
	{
		switch (reader.Token)
		{
			case JsonToken.ObjectStart:
				Hashtable table = new Hashtable();
				while (reader.Read() && reader.Token == JsonToken.PropertyName)
				{
					string key = (string)reader.Value;
					reader.Read();
					table[key] = Read(reader);
				}
				return table;
			case JsonToken.ArrayStart:
				ArrayList list = new ArrayList();
				while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
					list.Add(Read(reader));
				return list;
			case JsonToken.String:
			case JsonToken.Boolean:
				return reader.Value;
			case JsonToken.Null:
				return null;
			default:
				return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
		}
	}

	static void Write(JsonWriter writer, object value)
	{
		switch (value)
		{
			case null:
				writer.Write((string)null);
				break;
			case bool b:
				writer.Write(b);
				break;
			case IDictionary table:
				writer.WriteObjectStart();
				foreach (DictionaryEntry entry in table)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteObjectEnd();
				break;
			case IList list:
				writer.WriteArrayStart();
				foreach (object item in list)
					Write(writer, item);
				writer.WriteArrayEnd();
				break;
			case sbyte or byte or short or ushort or int or uint or long:
				writer.Write(Convert.ToInt64(value));
				break;
			case ulong u:
				writer.Write(u);
				break;
			case float or double or decimal:
				writer.Write(Convert.ToDouble(value));
				break;
			default:
				writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
				break;
		}
	}
}
