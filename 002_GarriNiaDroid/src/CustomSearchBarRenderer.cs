using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using GarriNia.Helpers;
using GarriNia.Droid;

[assembly: ExportRenderer(typeof(GarriNia.SegmentedControl), typeof(CustomSearchBarRenderer))]

namespace GarriNia.Droid
{
	public class CustomSearchBarRenderer : ViewRenderer<SegmentedControl, Android.Views.View>
	{
		SegmentedControl segmentedControl;
		Android.Graphics.Color GreyTextColor = new Android.Graphics.Color(160, 160, 160);
		Android.Graphics.Color EvtalinNavy = new Android.Graphics.Color(22,65,110);

		protected override void OnElementChanged(ElementChangedEventArgs<SegmentedControl> e)
		{
			base.OnElementChanged(e);
			segmentedControl = Element;
			if (Control == null)
			{
				// Get our Custom view instance from our Layout file.
				Android.Views.View v = LayoutInflater.From(global::Xamarin.Forms.Forms.Context).Inflate(Resource.Layout.CustomSearchbar, null, false);

				// Get our buttons from Layout
				Android.Widget.Button downButton = v.FindViewById<Android.Widget.Button>(Resource.Id.searchSubMode);
				Android.Widget.Button upButton = v.FindViewById<Android.Widget.Button>(Resource.Id.storageSubMode);

				//set text
				downButton.Text = TranslateExtension.GetTranslationString("All Videos");
				upButton.Text = "On Device";

				//Set Width
				downButton.SetWidth((int)Constants.DEVICE_WIDTH/2);
				upButton.SetWidth((int)Constants.DEVICE_WIDTH/2);

				// Register our listeners
				downButton.Click += (sender, ex) => {
					upButton.SetTextColor(GreyTextColor);
					downButton.SetTextColor(EvtalinNavy);
					segmentedControl.SelectItem(0);
					Element.SelectionChanged();
				};

				upButton.Click += (sender, ex) => {
					downButton.SetTextColor(GreyTextColor);
					upButton.SetTextColor(EvtalinNavy);
					segmentedControl.SelectItem(1);
					Element.SelectionChanged();
				};
				SetNativeControl(v);
			}
		}
	}
}
