/*
 * Converts between JSON text and plain collections with System.Text.Json. jsonEncode serializes
 * any object. jsonDecode parses the text and rebuilds it through toObject as nested Hashtable,
 * ArrayList, string, double, bool or null values, recursing into objects and arrays.
 */
using System.Collections;
using System.Text.Json;

namespace GarvaRel
{
	/// <summary>
	/// Objects decode to Hashtable, arrays to ArrayList, numbers to double; text that is not JSON decodes to null.
	/// </summary>
	public class MiniJSON
	{

		public static string jsonEncode( object json )
		{
			return JsonSerializer.Serialize( json );
		}


		public static object jsonDecode( string json )
		{
			try
			{
				using( JsonDocument document = JsonDocument.Parse( json ) )
				{
					// The tree is copied into ordinary objects before the using block disposes the
					// document.
					return toObject( document.RootElement );
				}
			}
			catch( JsonException )
			{
				// Only JsonException is caught, so a null string is not turned into null here.
				return null;
			}
		}


		private static object toObject( JsonElement element )
		{
			switch( element.ValueKind )
			{
				case JsonValueKind.Object:
					Hashtable table = new Hashtable();
					foreach( JsonProperty property in element.EnumerateObject() )
					{
						// If a key is duplicated, the assignment lets the later value win.
						table[property.Name] = toObject( property.Value );
					}
					return table;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach( JsonElement item in element.EnumerateArray() )
					{
						list.Add( toObject( item ) );
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					// Every number becomes a double; for example, 3 decodes as 3.0.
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
