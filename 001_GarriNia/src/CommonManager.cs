/*
 * Extension method that looks up any string key through TranslateExtension.GetTranslationString,
 * as in key.GetTranslationString().
 */
using GarriNia.Helpers;

namespace GarriNia
{
    public static class CommonManager
    {
        public static string GetTranslationString(this string key)
        {
            return TranslateExtension.GetTranslationString(key);
        }
    }
}
