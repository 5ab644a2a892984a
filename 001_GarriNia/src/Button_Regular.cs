/*
 * A Xamarin.Forms button that uses the SourceSansPro-Regular font on iOS and Android.
 */
using Xamarin.Forms;
namespace GarriNia {
	public class Button_Regular : Button {
		public double textSize;
		public Button_Regular(){
			FontFamily = Device.OnPlatform<string>("SourceSansPro-Regular",
				"SourceSansPro-Regular",null);
		}
	}
}
