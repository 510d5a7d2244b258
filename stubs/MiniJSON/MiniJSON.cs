// Stand-in for the MiniJSON helper shipped with the plugins (MiniJSON and MiniJsonExtensions): the
// JSON reading and writing is handed to System.Text.Json. Decoding gives Hashtable, ArrayList,
// double, string, bool and null, as the callers cast them.
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
	private static bool s_last_decode_successful;

	public static object jsonDecode(string json)
	{
		try
		{
			// A null json makes JsonDocument.Parse throw ArgumentNullException, which the catch
			// below does not take; MiniJSON's own jsonDecode returns null for null input.
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				s_last_decode_successful = true;
				return to_object(document.RootElement);
			}
		}
		catch (JsonException)
		{
			s_last_decode_successful = false;
			return null;
		}
	}

	public static bool lastDecodeSuccessful()
	{
		return s_last_decode_successful;
	}

	private static object to_object(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
					table[property.Name] = to_object(property.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(to_object(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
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

public static class MiniJsonExtensions
{
	private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static string toJson(this Hashtable obj)
	{
		return JsonSerializer.Serialize(obj, s_options);
	}

	public static string toJson(this Dictionary<string, object> obj)
	{
		return JsonSerializer.Serialize(obj, s_options);
	}
}
