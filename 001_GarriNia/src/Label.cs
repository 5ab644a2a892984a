/*
 * Label using SourceSansPro-Semibold on iOS and Android, and the default font on Windows Phone.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class Label : global::Xamarin.Forms.Label
    {
        public Label()
        {
            this.FontFamily = Device.OnPlatform<string>("SourceSansPro-Semibold", "SourceSansPro-Semibold", null);
        }
    }
}
