using Xamarin.Forms;
using Xamarin.Forms.Platform;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics;
using Android.Views;
using GarriNia.Droid;

[assembly:ExportRenderer(typeof(GarriNia.IconButton), typeof(GarriNia.Droid.IconButton_Droid))]
namespace GarriNia.Droid
{
	public class IconButton : ButtonRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.Button> e)
		{
			base.OnElementChanged(e);
			// set the padding because when we read the button width to our 20x20 button the text is cut off!
			Control.SetPadding(0, 0, 0, 0);
		}
	}
}
