/*
 * Title-styled label in SourceSansPro-Regular on iOS and Android, carrying an AutoSize flag that
 * starts false.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class Label_Regular : global::Xamarin.Forms.Label
    {
        bool autosize;
        /// <summary>
        /// Only stores the flag; nothing shown here reads it to resize the label.
        /// </summary>
        public bool AutoSize
        {
            get
            {
                return autosize;
            }
            set
            {
                autosize = value;
            }
        }

        public Label_Regular()
        {
            this.FontFamily = Device.OnPlatform<string>("SourceSansPro-Regular", "SourceSansPro-Regular", null);
            this.Style = Device.Styles.TitleStyle;
            autosize = false;
        }
    }
}
