/*
 * Holds the plugin's version values as compile-time constants, readable without an instance.
 */
namespace EldeTo
{
	public class PluginVersion
	{
		public const int VersionInt = 16;
		public const string VersionString = "0.10";
		public const string VersionKey = "0010";
		public const string PlayServicesVersionConstraint = "LATEST";
	}
}
