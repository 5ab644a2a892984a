/*
 * Label that draws its text in the icon font on iOS only.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class IconLabel : global::Xamarin.Forms.Label
    {
        public IconLabel()
        {
            this.FontFamily = Device.OnPlatform<string>("EvtalinIconFont", null, null);
        }
    }
}
