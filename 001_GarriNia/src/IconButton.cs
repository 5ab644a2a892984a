/*
 * Button with a transparent background that draws its text in the icon font on iOS, replacing the
 * inherited Light font.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class IconButton : Button
    {
        public double textSize;
        public bool transparentBackground;

        public IconButton()
        {
            this.BackgroundColor = Color.Transparent;
            this.FontFamily = Device.OnPlatform<string>("EvtalinIconFont", null, null);
        }
    }
}
