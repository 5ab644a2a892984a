/*
 * Exposes the icon and bold label of the horizontal layout through pass-through properties that
 * read and write the child views directly, so the control keeps no state of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarriNia
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LabelWithIcon : StackLayout
	{
		public double LabelFontSize
		{
			get { return label.FontSize; }
			set { label.FontSize = value; }
		}

		public double IconFontSize
		{
			get { return icon.FontSize; }
			set { icon.FontSize = value; }
		}

		public string LabelText
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		public string IconText
		{
			get { return icon.Text; }
			set { icon.Text = value; }
		}

		public Color IconTextColor
		{
			get { return icon.TextColor; }
			set { icon.TextColor = value; }
		}

		public Color LabelTextColor
		{
			get { return label.TextColor; }
			set { label.TextColor = value; }
		}

		public Label_Bold LabelView
		{
			get { return label; }
		}

		public IconLabel IconView
		{
			get { return icon; }
		}

		public double IconWidth
		{
			get { return icon.Width; }
			// Setting both requests keeps the icon from shrinking below the given width; the
			// getter returns the laid-out Width, which can differ from the requested value until
			// layout runs.
			set { icon.MinimumWidthRequest = icon.WidthRequest = value; }
		}

		public LabelWithIcon()
		{
			// Assigns the icon and label fields from the markup, so the properties only work after
			// this call.
			InitializeComponent();
		}
	}
}
