/*
 * Button that uses the SourceSansPro-Light font on iOS and the platform default font elsewhere.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class Button : global::Xamarin.Forms.Button
    {

        public Button()
        {
            this.FontFamily = Device.OnPlatform<string>("SourceSansPro-Light", null, null);
        }
    }
}
