/*
 * Renders GarriNia.Button_Regular on Android as a native button with a transparent background and
 * a typeface loaded from a bundled font asset.
 */
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using GarriNia.Droid;

[assembly: ExportRenderer(typeof(GarriNia.Button_Regular), typeof(CustomFontButton_Droid))]

namespace GarriNia.Droid
{
    using Button = Xamarin.Forms.Button; // GarriNia.Button would hide it here

    public class CustomFontButton_Droid : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
			base.OnElementChanged(e);

			// Control is the native Android button that base.OnElementChanged creates, so the base
			// call has to run first.
			var label = Control;
			// set the custom font
			Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
			var font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "SourceSansPro-Regular.otf");
			label.Typeface = font;
			
        }
	}
}
