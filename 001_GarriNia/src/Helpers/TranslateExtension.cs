/*
 * Translates resource keys into strings for the culture currently chosen through the Multilingual
 * plugin. XAML uses it as a markup extension through Text, and code uses the static
 * GetTranslationString. Both paths share one ResourceManager, which is built on the first lookup.
 * If a key has no translation, the key itself is returned.
 */
using System;
using System.Reflection;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarriNia.Helpers
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "GarriNia.Resources.Translations";

        /// <summary>
        /// Lazy postpones loading the resource set until the first translation and then reuses the
        /// same manager for every later lookup.
        /// </summary>
        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(
            () => new ResourceManager(
                ResourceId,
                typeof(TranslateExtension).GetTypeInfo().Assembly
            )
        );

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null Text returns an empty string before GetString is reached, which would
            // otherwise throw ArgumentNullException.
            if (Text == null)
            {
                return "";
            }

            // The culture is read on every call, so a culture change affects later lookups but
            // does not refresh values that were already provided.
            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            string translation = resmgr.Value.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }

        public static string GetTranslationString(string key)
        {
            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            string translation = resmgr.Value.GetString(key, ci);

            if (translation == null)
            {
                translation = key; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
    }
}
