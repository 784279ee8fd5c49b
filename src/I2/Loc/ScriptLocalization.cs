/*
 * Gives each term a property that looks up its translation in the current language on every read.
 * Nothing is cached, so the text follows a change of language.
 */
namespace I2.Loc
{
	/// <summary>
	/// The game's terms in the current language.
	/// </summary>
	public static class ScriptLocalization
	{
		public static string Logout { get { return LocalizationManager.GetTranslation( "Logout" ); } }
		/// <summary>
		/// A name with an underscore reads the term with a space: Log_in looks up "Log in".
		/// </summary>
		public static string Log_in { get { return LocalizationManager.GetTranslation( "Log in" ); } }
		public static string spin { get { return LocalizationManager.GetTranslation( "spin" ); } }
		public static string collect { get { return LocalizationManager.GetTranslation( "collect" ); } }
		public static string Already_found { get { return LocalizationManager.GetTranslation( "Already found" ); } }
	}
}
