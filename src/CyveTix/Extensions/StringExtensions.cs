using System.Text;

namespace CyveTix.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// The text's UTF-8 bytes in lowercase hex: the same text gives the same name, safe in a
		/// file name.
		/// </summary>
		public static string Encode( this string text )
		{
			StringBuilder hex = new StringBuilder();
			foreach( byte b in Encoding.UTF8.GetBytes( text ) )
			{
				hex.Append( b.ToString( "x2" ) );
			}
			return hex.ToString();
		}
	}
}
