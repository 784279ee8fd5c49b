namespace EldeTo.Localization
{
    /// <summary>
    /// The services' texts in the game's current language.
    /// </summary>
    public static class LocalizationService
    {
        public static string Translate(string term)
        {
            return I2.Loc.LocalizationManager.GetTranslation(term) ?? term;
        }
    }
}
