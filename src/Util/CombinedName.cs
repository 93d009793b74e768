using ElriVex.Component.Localization;

namespace Util
{
    /// <summary>
    /// A building's name as the server sends it: one number holding two word indices,
    /// first * 1000 + second, each looked up in the localization.
    /// </summary>
    public static class CombinedName
    {
        public static string ToUserString(int combinedName)
        {
            return LocalizationManager.GetLocalizedValue("key.combinedName.first." + combinedName / 1000) + " " +
                   LocalizationManager.GetLocalizedValue("key.combinedName.second." + combinedName % 1000);
        }
    }
}
