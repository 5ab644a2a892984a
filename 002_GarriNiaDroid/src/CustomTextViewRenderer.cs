/*
 * Renders Label_Regular with the regular-font renderer. On every resize it sets the maximum line
 * count from the new pixel height.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics;
using GarriNia.Droid;

[assembly:ExportRenderer(typeof(GarriNia.Label_Regular), typeof(CustomTextViewRenderer))]
namespace GarriNia.Droid
{
	public class CustomTextViewRenderer : CustomFontLabel_Regular_Droid
	{
		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);

			if(Element.HeightRequest < 0)
			{
				Control.SetMaxLines(100);
				return;
			}
			// Integer division. For example, h 200 px with LineHeight 48 gives 4 lines.
			int newMaxLine = h / Control.LineHeight;
			Control.SetMaxLines(newMaxLine);
		}
	}
}
