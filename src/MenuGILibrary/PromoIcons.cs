namespace MenuGILibrary
{
	/// <summary>
	/// Whether the promotion icons of the menus show; off once ads are removed.
	/// </summary>
	public static class PromoIcons
	{
		public static bool IsEnabled { get; set; } = true;
	}
}
