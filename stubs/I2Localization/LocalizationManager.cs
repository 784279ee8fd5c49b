// Stand-in for I2 Localization.
namespace I2.Loc
{
    public static class LocalizationManager
    {
    }
}
