/*
 * A three-line menu button that turns into an X when tapped and back into three lines when tapped
 * again. A tap first raises Tapped and then picks the direction from the top line's current
 * rotation. The X is formed by turning the outer lines ±45° and sliding them toward the centre
 * while the middle line fades out. Each animation starts without being awaited, so all of them run
 * together for 333 ms.
 */
using System;
using Xamarin.Forms;

namespace GarriNia
{
    public class AnimatedHamburgerButton : ContentView
    {
		private BoxView topLine;
		private BoxView middleLine;
		private BoxView bottomLine;
		private StackLayout stack;

		/// <summary>
		/// Forwards to the inner stack's padding.
		/// </summary>
		public Thickness Padding { 
			get { return stack.Padding; }
			set { stack.Padding = value; }
		}
		
		public double Thickness
		{
			get
			{
				// This returns the laid-out height, not the requested one, so before layout it can
				// differ from the value just set.
				return topLine.Height;
			}
			set
			{
				topLine.HeightRequest = value;
				middleLine.HeightRequest = value;
				bottomLine.HeightRequest = value;
			}
		}

		public event EventHandler Tapped;

		public AnimatedHamburgerButton()
        {
            VerticalOptions = LayoutOptions.Center;

            topLine = new BoxView()
            {
                BackgroundColor = Color.White,
                HeightRequest = 2,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.EndAndExpand
            };
            middleLine = new BoxView()
            {
                BackgroundColor = Color.White,
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center
            };
            bottomLine = new BoxView()
            {
                BackgroundColor = Color.White,
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.StartAndExpand
            };
            
			stack = new StackLayout()
            {
                Padding = new Thickness(5,10),
                HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
                Spacing = 5
            };
            stack.Children.Add(topLine);
            stack.Children.Add(middleLine);
            stack.Children.Add(bottomLine);

            Content = stack;

            TapGestureRecognizer tgr = new TapGestureRecognizer();
			tgr.Tapped += (sender, e) => {
				Tapped?.Invoke(sender, e);
				// Any rotation other than zero, including one partway through an animation, sends
				// the button back toward three lines.
				if (topLine.Rotation == 0)
                    AnimateToX();
                else
                    AnimateToHamburger();
			};
            GestureRecognizers.Add(tgr);
		}

		public void AnimateToX()
		{
			var time = 333u;

			var h = Height;
			// On Android a fixed 45 is always used. On iOS it is used only while Height is still
			// negative, before the first layout.
			if (Device.RuntimePlatform == Device.Android)
				h = 45;

			if (h < 0 && Device.RuntimePlatform == Device.iOS)
				h = 45;

			var d = h / 3 / 2;

			topLine.RotateTo(45, time);
			topLine.TranslateTo(0, d, time);

			bottomLine.RotateTo(-45, time);
			bottomLine.TranslateTo(0, -d, time);
			middleLine.FadeTo(0, time);
		}

		public void AnimateToHamburger()
		{
			var time = 333u;

			topLine.RotateTo(0, time);
			topLine.TranslateTo(0, 0, time);

			bottomLine.RotateTo(0, time);
			bottomLine.TranslateTo(0, 0, time);
			middleLine.FadeTo(1, time);
		}

	}
}
