/*
 * Renders SegmentedControl as a two-button bar inflated from a layout resource, with each button
 * half the device width. Tapping a button highlights it, greys the other one, selects its index on
 * the element and then calls SelectionChanged. The bar is built only while no native view exists.
 */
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
		/// <summary>
		/// The grey marks the unselected button, and the navy colour below marks the selected one.
		/// </summary>
		Android.Graphics.Color GreyTextColor = new Android.Graphics.Color(160, 160, 160);
		Android.Graphics.Color EvtalinNavy = new Android.Graphics.Color(22,65,110);

		protected override void OnElementChanged(ElementChangedEventArgs<SegmentedControl> e)
		{
			base.OnElementChanged(e);
			segmentedControl = Element;
			// When an element is attached again, the existing native view and its click handlers
			// are kept.
			if (Control == null)
			{
				// Get our Custom view instance from our Layout file.
				Android.Views.View v = LayoutInflater.From(global::Xamarin.Forms.Forms.Context).Inflate(Resource.Layout.CustomSearchbar, null, false);

				// Get our buttons from Layout
				Android.Widget.Button allVideosButton = v.FindViewById<Android.Widget.Button>(Resource.Id.searchSubMode);
				Android.Widget.Button onDeviceButton = v.FindViewById<Android.Widget.Button>(Resource.Id.storageSubMode);

				//set text
				allVideosButton.Text = TranslateExtension.GetTranslationString("All Videos");
				onDeviceButton.Text = "On Device";

				//Set Width
				allVideosButton.SetWidth((int)Constants.DEVICE_WIDTH/2);
				onDeviceButton.SetWidth((int)Constants.DEVICE_WIDTH/2);

				// Register our listeners
				allVideosButton.Click += (sender, ex) => {
					onDeviceButton.SetTextColor(GreyTextColor);
					allVideosButton.SetTextColor(EvtalinNavy);
					// Index 0 is the all-videos button and index 1 is the on-device button.
					segmentedControl.SelectItem(0);
					Element.SelectionChanged();
				};

				onDeviceButton.Click += (sender, ex) => {
					allVideosButton.SetTextColor(GreyTextColor);
					onDeviceButton.SetTextColor(EvtalinNavy);
					segmentedControl.SelectItem(1);
					Element.SelectionChanged();
				};
				SetNativeControl(v);
			}
		}
	}
}
