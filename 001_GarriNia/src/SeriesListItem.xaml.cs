/*
 * Shows one series name in a label, set when constructed and read or replaced through SeriesText.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarriNia
{
	public partial class SeriesListItem : StackLayout
	{
		public string SeriesText {
			get {
				return this.seriesLabel.Text;
			}
			set {
				this.seriesLabel.Text = value;
			}
		}

		public SeriesListItem(string series)
		{
			InitializeComponent();
			this.seriesLabel.Text = series;
			// Follows InitializeComponent, so this reduces the font size set in the XAML by two.
			this.seriesLabel.FontSize -= 2;
		}		
	}
}
