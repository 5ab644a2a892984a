/*
 * A side-menu entry that shows a round icon button over a caption, and a thin bar along its right
 * edge while it is selected. Tapping either the icon button or anywhere on the entry runs Select,
 * which raises Tapped and then applies the selected colours. Deselect restores the idle colours.
 * IsSelected reads the bar's visibility, which only Select and Deselect change.
 */
using System;
using Xamarin.Forms;

namespace GarriNia
{
    public class MenuOptionButton : AbsoluteLayout
    {
		private IconButton button;
		private Label_Light label;
		private BoxView sideLine;

		private Color evtalinNavy;
		private Color evtalinBlue;
		private Color evtalinGray;

        public bool IsSelected => sideLine.IsVisible;

		public event EventHandler Tapped;

        public MenuOptionButton(string labelText, string icon)
        {
			// These colour keys must be in the application resources before an entry is built.
			evtalinNavy = (Color)Application.Current.Resources["EvtalinNavy"];
			evtalinBlue = (Color)Application.Current.Resources["EvtalinBlue"];
			evtalinGray = (Color)Application.Current.Resources["EvtalinGray"];

			HeightRequest = WidthRequest = 100;

            button = new IconButton()
            {
                Margin = new Thickness(25, 0),
                Text = icon,
                TextColor = Color.White,
                FontSize = 30,
                BackgroundColor = evtalinBlue,
                BorderColor = evtalinBlue,
                BorderWidth = 1,
                BorderRadius = 22,
                HeightRequest = 44,
                WidthRequest = 44,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            button.Clicked += (sender, e) => {
                Select();
            };

            TapGestureRecognizer tgr = new TapGestureRecognizer();
            tgr.Tapped += (sender, e) => {
                Select();
            };
            GestureRecognizers.Add(tgr);

            label = new Label_Light
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = labelText,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

			StackLayout stack = new StackLayout();
			stack.Padding = new Thickness(0, 15, 0, 0);
			stack.Children.Add(button);
			stack.Children.Add(label);

			sideLine = new BoxView
			{
				BackgroundColor = evtalinBlue,
				IsVisible = false
			};

			// The stack fills the entry's full size but starts 7 units down.
			Children.Add(stack, new Xamarin.Forms.Rectangle(0, 7, 1, 1), AbsoluteLayoutFlags.SizeProportional);
            // X proportional 1 places the bar at the right edge, 3 units wide and at full height.
            Children.Add(sideLine, new Xamarin.Forms.Rectangle(1, 0, 3, 1), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
        }

        public void Select()
        {
			// Tapped is raised before the restyling, so a handler that deselects every entry still
			// leaves this one selected. It is also raised when the entry is already selected.
			Tapped?.Invoke(this, EventArgs.Empty);
			BackgroundColor = evtalinGray;
			sideLine.IsVisible = true;
			button.BackgroundColor = evtalinGray;
			button.TextColor = evtalinBlue;
		}

        public void Deselect()
        {
			BackgroundColor = Color.Transparent;
			sideLine.IsVisible = false;
			button.BackgroundColor = evtalinBlue;
			button.TextColor = Color.White;
        }
    }
}
