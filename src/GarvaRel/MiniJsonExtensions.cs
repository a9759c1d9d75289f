/*
 * Extension methods that pass a Hashtable or string dictionary to MiniJSON for encoding, and turn
 * JSON text back into an ArrayList or Hashtable.
 */
using System.Collections;
using System.Collections.Generic;

namespace GarvaRel
{
	public static class MiniJsonExtensions
	{

		public static string toJson( this Hashtable obj )
		{
			return MiniJSON.jsonEncode( obj );
		}


		public static string toJson( this Dictionary<string,string> obj )
		{
			return MiniJSON.jsonEncode( obj );
		}


		public static ArrayList arrayListFromJson( this string json )
		{
			// Because of the as cast, this returns null when the decoded top-level value is not an
			// ArrayList.
			return MiniJSON.jsonDecode( json ) as ArrayList;
		}


		public static Hashtable hashtableFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as Hashtable;
		}
	}
}
