/*
 * A label using the SourceSansPro-Bold font on iOS and Android, styled with the device title
 * style.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class Label_Bold : Label
    {
        public Label_Bold()
        {
            FontFamily = Device.OnPlatform("SourceSansPro-Bold", "SourceSansPro-Bold", null);
            Style = Device.Styles.TitleStyle;
        }
    }
}
