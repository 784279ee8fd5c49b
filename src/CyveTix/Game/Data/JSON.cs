/*
 * Converts JSON text to nested dictionaries and back. The string constructor parses with
 * System.Text.Json, and Read walks the element tree recursively, building JSON objects, lists,
 * strings, longs or doubles, booleans and null. The typed getters convert one field on demand with
 * the invariant culture, and give 0, false, null or an empty array when the key is absent. The
 * serialized property runs the reverse path through Write, which maps each stored value back to a
 * JSON token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace CyveTix.Game.Data
{
	/// <summary>
	/// A JSON object: fields by name, with objects as JSON, arrays as lists, whole numbers as long
	/// (so ticks round-trip), other numbers as double. Parsing accepts trailing commas.
	/// </summary>
	public class JSON
	{
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		public JSON()
		{
		}

		public JSON( string json )
		{
			using( JsonDocument document = JsonDocument.Parse( json, new JsonDocumentOptions { AllowTrailingCommas = true } ) )
			{
				// The root must be an object: for any other root Read returns a list or a scalar,
				// and this cast throws. Read copies every value out, so nothing refers to the
				// document after it is disposed.
				fields = ( (JSON)Read( document.RootElement ) ).fields;
			}
		}

		private static object Read( JsonElement element )
		{
			switch( element.ValueKind )
			{
				case JsonValueKind.Object:
					JSON json = new JSON();
					foreach( JsonProperty property in element.EnumerateObject() )
					{
						json.fields[property.Name] = Read( property.Value );
					}
					return json;
				case JsonValueKind.Array:
					return element.EnumerateArray().Select( Read ).ToList();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					// Whole numbers that fit a long stay exact, so 42 gives long 42, while 42.5
					// gives double 42.5.
					return element.TryGetInt64( out whole ) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public object this[string key]
		{
			// A missing key reads as null instead of throwing, so a stored null and an absent key
			// look the same here; HasField tells them apart.
			get { return fields.ContainsKey( key ) ? fields[key] : null; }
			set { fields[key] = value; }
		}

		public bool HasField( string key )
		{
			return fields.ContainsKey( key );
		}

		public int ToInt( string key )
		{
			// A long beyond int range throws OverflowException, and a double is rounded to even,
			// so 2.5 gives 2.
			return HasField( key ) ? Convert.ToInt32( fields[key], CultureInfo.InvariantCulture ) : 0;
		}

		public long ToLong( string key )
		{
			return HasField( key ) ? Convert.ToInt64( fields[key], CultureInfo.InvariantCulture ) : 0;
		}

		public bool ToBoolean( string key )
		{
			return HasField( key ) && Convert.ToBoolean( fields[key], CultureInfo.InvariantCulture );
		}

		public string ToString( string key )
		{
			// A nested object comes back as its JSON text, because Convert falls back to ToString,
			// which this class overrides.
			return HasField( key ) ? Convert.ToString( fields[key], CultureInfo.InvariantCulture ) : null;
		}

		public JSON ToJSON( string key )
		{
			// Gives null both for a missing key and for a field that is not an object.
			return this[key] as JSON;
		}

		public T[] ToArray<T>( string key )
		{
			IEnumerable list = this[key] as IEnumerable;
			// A string is itself enumerable as characters, so it is turned away here rather than
			// split.
			if( list == null || this[key] is string )
			{
				return new T[0];
			}
			// Items already of type T are kept as they are; the others go through ChangeType, so a
			// long 3 asked for as int becomes 3.
			return list.Cast<object>().Select( item => item is T ? (T)item : (T)Convert.ChangeType( item, typeof( T ), CultureInfo.InvariantCulture ) ).ToArray();
		}

		public string serialized
		{
			get
			{
				using( MemoryStream stream = new MemoryStream() )
				{
					// Disposing the writer flushes it, so the stream holds the full text only
					// after this block ends.
					using( Utf8JsonWriter writer = new Utf8JsonWriter( stream ) )
					{
						Write( writer, this );
					}
					return Encoding.UTF8.GetString( stream.ToArray() );
				}
			}
		}

		public override string ToString()
		{
			return serialized;
		}

		private static void Write( Utf8JsonWriter writer, object value )
		{
			switch( value )
			{
				case null: writer.WriteNullValue(); break;
				// Text is matched before the IEnumerable case, so a string is never written as an
				// array.
				case string text: writer.WriteStringValue( text ); break;
				case bool flag: writer.WriteBooleanValue( flag ); break;
				case int number: writer.WriteNumberValue( number ); break;
				case long number: writer.WriteNumberValue( number ); break;
				case float number: writer.WriteNumberValue( number ); break;
				case double number: writer.WriteNumberValue( number ); break;
				case JSON json: Write( writer, json.fields ); break;
				// Dictionaries are enumerable too, so this case must come before the IEnumerable
				// one to be written as an object.
				case IDictionary dictionary:
					writer.WriteStartObject();
					foreach( DictionaryEntry entry in dictionary )
					{
						writer.WritePropertyName( entry.Key.ToString() );
						Write( writer, entry.Value );
					}
					writer.WriteEndObject();
					break;
				case IEnumerable list:
					writer.WriteStartArray();
					foreach( object item in list )
					{
						Write( writer, item );
					}
					writer.WriteEndArray();
					break;
				// Any other value, such as a decimal, is written as invariant text and so parses
				// back as a string.
				default: writer.WriteStringValue( Convert.ToString( value, CultureInfo.InvariantCulture ) ); break;
			}
		}
	}
}
