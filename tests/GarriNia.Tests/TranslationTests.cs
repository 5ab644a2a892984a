/*
 * Checks that the Sign In text is translated for four cultures; each case sets the process-wide
 * culture and restores it afterwards so other tests keep English.
 */
using System.Globalization;
using GarriNia.Helpers;
using Plugin.Multilingual;
using Xunit;

namespace GarriNia.Tests
{
    public class TranslationTests
    {
        [Theory]
        [InlineData("en", "Sign In")]
        [InlineData("es", "Iniciar sesión")]
        [InlineData("ru", "Войти")]
        [InlineData("zh", "登录")]
        public void TextsComeInEachLanguage(string language, string expected)
        {
            var before = CrossMultilingual.Current.CurrentCultureInfo;
            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo(language);
            try
            {
                Assert.Equal(expected, TranslateExtension.GetTranslationString("Sign In"));
            }
            finally
            {
                CrossMultilingual.Current.CurrentCultureInfo = before;
            }
        }
    }
}
