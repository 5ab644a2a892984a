/*
 * Stand-in for the Plugin.Multilingual package, which no registry here serves: the culture the
 * app's texts are looked up in, starting at the device's UI culture.
 */
using System.Globalization;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new Multilingual();
    }

    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }
    }

    class Multilingual : IMultilingual
    {
        public CultureInfo CurrentCultureInfo { get; set; } = CultureInfo.CurrentUICulture;
    }
}
