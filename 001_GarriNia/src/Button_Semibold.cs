/*
 * Button whose semibold font on iOS replaces the Light font that the base constructor sets first.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class Button_Semibold : Button
    {
        public double textSize;

        public Button_Semibold()
        {
            this.FontFamily = Device.OnPlatform<string>("SourceSansPro-Semibold", null, null);
        }

    }
}
