/*
 * Stand-in for the Plugin.Multilingual package, which no registry here serves: the culture the
 * app's texts are looked up in, starting at the device's UI culture.
 */
using System.Globalization;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static Multilingual Current { get; } = new Multilingual();
    }

    public class Multilingual
    {
        public CultureInfo CurrentCultureInfo { get; set; } = CultureInfo.CurrentUICulture;
    }
}
