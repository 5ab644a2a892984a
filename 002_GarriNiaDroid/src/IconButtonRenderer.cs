using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GarriNia.Droid;
using Android.Graphics;

[assembly: ExportRenderer(typeof(GarriNia.IconLabel), typeof(IconLabel_Droid))]

namespace GarriNia.Droid
{
    using Button = Xamarin.Forms.Button; // GarriNia.Button and GarriNia.Label would hide them here
    using Label = Xamarin.Forms.Label;

    public class IconButton_Droid : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // set the padding because when we read the button width to our 20x20 button the text is cut off!
            Control.SetPadding(0, 0, 0, 0);
            var label = Control;
            var font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "EvtalinIconFont.ttf");
            label.Typeface = font;
            label.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)Element.FontSize);
        }
    }

    public class IconLabel_Droid : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            var label = Control;
            var font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "EvtalinIconFont.ttf");
            label.Typeface = font;
        }
	}

}
