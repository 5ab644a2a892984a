/*
 * Title-styled label in SourceSansPro-Black on iOS and Android; its explicitly set font outranks
 * the style's font.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class Label_Black : Label
    {
        public Label_Black()
        {
            this.FontFamily = Device.OnPlatform<string>("SourceSansPro-Black", "SourceSansPro-Black", null);
            this.Style = Device.Styles.TitleStyle;
        }
    }
}
