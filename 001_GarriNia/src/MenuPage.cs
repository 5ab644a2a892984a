/*
 * Builds a full-screen menu overlay as an absolute layout. It has a navy toolbar holding a back
 * button and a title. Below the toolbar is a white horizontal row with a 100-wide option list, a
 * thin divider and a scrollable content area. The constructor reads colors from the application
 * resources, then builds the toolbar, content area and option list, all before menuStack is
 * assembled from them. Show and Hide animate the overlay in and out, with a different path on iOS
 * than on other platforms, and tell the current content to show or hide through IMenuContent.
 * Tapping an option clears the other selections, retitles the header and swaps the content through
 * SetMenuContent.
 */
using System;
using GarriNia.Helpers;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace GarriNia
{
    public class MenuPage : AbsoluteLayout
    {
        /// <summary>
        /// Read once at construction; Show and Hide use these as absolute sizes for their animated
        /// rectangles.
        /// </summary>
        double screenHeight = Constants.DEVICE_HEIGHT;
        double screenWidth = Constants.DEVICE_WIDTH;

        double toolbarHeight = Constants.TOOLBAR_HEIGHT;
        double sidePadding = 12.0;

        StackLayout toolbar;
        Label headerLabel;
        ScrollView menuOptions;
        ScrollView menuContent;
        StackLayout menuStack;
        AnimatedHamburgerButton backButton;
        ContactsContentView contactsView;
        SupportDocsContentView supportDocsView;

        /// <summary>
        /// Navy wipe over the menu area: on iOS, Show fades it out while growing it, and Hide fades
        /// it back in while collapsing it.
        /// </summary>
        BoxView colorMask;

        /// <summary>
        /// Set at the very start of Show and Hide, so it reflects the requested state before any
        /// animation finishes.
        /// </summary>
        public bool IsShowing;

        /// <summary>
        /// Raised at the start of Hide on every platform, before the hide animation runs.
        /// </summary>
        public event EventHandler Dismissed;

        Color evtalinNavy;
        Color evtalinBlue;
        Color evtalinGray;

        public MenuPage()
        {
            IsShowing = false;

			evtalinNavy = (Color)Application.Current.Resources["EvtalinNavy"];
			evtalinBlue = (Color)Application.Current.Resources["EvtalinBlue"];
			evtalinGray = (Color)Application.Current.Resources["EvtalinGray"];

			contactsView = new ContactsContentView();
			supportDocsView = new SupportDocsContentView();

            InitializeToolbar();
            InitializeMenuContent();
            InitializeMenuOptions();

            // A one-unit-wide light gray vertical divider between the option list and the content
            // area.
            var sep = new BoxView() { WidthRequest = 1, BackgroundColor = Color.FromHex("dddddd"), VerticalOptions = LayoutOptions.FillAndExpand };

            colorMask = new BoxView() { BackgroundColor = evtalinNavy };

            menuStack = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White, Spacing = 0, Children = { menuOptions, sep, menuContent } };

            // menuStack fills the width below the toolbar, and colorMask starts with zero height
            // at the top of that area; the toolbar is added last so it draws above both.
            Children.Add(menuStack, new Rectangle(0, toolbarHeight, 1, Constants.usableScreenHeight - toolbarHeight), AbsoluteLayoutFlags.WidthProportional);
            Children.Add(colorMask, new Rectangle(0, toolbarHeight, 1, 0), AbsoluteLayoutFlags.WidthProportional);
            Children.Add(toolbar, new Rectangle(-1, 0, 1, toolbarHeight), AbsoluteLayoutFlags.WidthProportional);

			var tap = new TapGestureRecognizer();
            tap.Tapped += Tap_Tapped;

            GestureRecognizers.Add(tap);
        }

        void Tap_Tapped(object sender, EventArgs e)
        {
        }
                   
        /// <summary>
        /// The animations are not awaited, so they run together. On iOS, the stack and mask grow
        /// from the toolbar to full height, and menuOptions slides back from the -25 offset that
        /// Hide leaves. On other platforms, the whole layout fades in and menuStack slides back
        /// from the 75 Y offset that Hide leaves.
        /// </summary>
        public async void Show()
        {
            IsShowing = true;

            uint duration = 200;
            var easing = Easing.SinIn;

            var mc = menuContent.Content as IMenuContent;

            if (Device.RuntimePlatform == Device.iOS)
			{
				backButton.AnimateToX();

                IsVisible = true;
                // The mask fades in half the duration, so 100 of the 200 ms.
                colorMask.FadeTo(0, duration / 2 , easing);
				colorMask.LayoutTo(new Rectangle(0, toolbarHeight, screenWidth, screenHeight - toolbarHeight), duration, easing);
				toolbar.FadeTo(1, duration, easing);
				menuStack.LayoutTo(new Rectangle(0, toolbarHeight, screenWidth, screenHeight - toolbarHeight), duration, easing);
				menuStack.FadeTo(1, duration, easing);
                menuOptions.TranslateTo(0, 0, duration, easing);

                mc.Show();
			} 
			else
			{
				backButton.AnimateToX();
				duration = 200;

				IsVisible = true;

				this.FadeTo(1, duration, easing);
				menuStack.TranslateTo(0, 0, duration);
			}
        }

        /// <summary>
        /// On iOS, only the menuStack collapse is awaited, so IsVisible turns false once it ends.
        /// The option list is then pre-offset by -25 for the next Show. Other platforms slide the
        /// stack down 75 while fading out over 200 ms.
        /// </summary>
        public async void Hide()
        {
            IsShowing = false;

            uint duration = 333;
            var easing = Easing.SinOut;

            var mc = menuContent.Content as IMenuContent;

            if (Dismissed != null)
            {
                Dismissed(this, EventArgs.Empty);
            }

            if (Device.RuntimePlatform == Device.iOS)
			{
				toolbar.FadeTo(0, duration, easing);
				menuStack.FadeTo(0, duration, easing);

				// Integer arithmetic on uint: 333 * 2 / 3 = 222 ms.
				colorMask.FadeTo(1, duration * 2 / 3, easing);
				colorMask.LayoutTo(new Rectangle(0, toolbarHeight, screenWidth, 0), duration, easing);
				await menuStack.LayoutTo(new Rectangle(0, toolbarHeight, screenWidth, 0), duration, easing);

				IsVisible = false;
                menuOptions.TranslationX = -25;

                mc.Hide();
			} 
			else
			{
				duration = 200;
				menuStack.TranslateTo(0, 75, duration);
				await this.FadeTo(0, duration);

                IsVisible = false;
			}
        }

        void InitializeToolbar()
        {
			// The title starts as Contact to match the option selected at the end of
			// InitializeMenuOptions.
			headerLabel = new Label_Bold
			{
				Text = TranslateExtension.GetTranslationString("Contact").ToUpper(),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = evtalinGray,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};

			backButton = new AnimatedHamburgerButton
			{
				WidthRequest = 35,
				HeightRequest = 45
			};

			backButton.Tapped += (sender, e) =>
			{
				Hide();
			};

			// On iOS, the top padding is the safe-area inset. Elsewhere it is the toolbar height
			// minus the 45 button height, which pushes the button to the bottom. The trailing
			// transparent 35-wide box balances the 35-wide back button so the title stays
			// centered.
			toolbar = new StackLayout
			{
				Spacing = 0,
				Padding = Device.OS == TargetPlatform.iOS ? new Thickness(10, DependencyService.Get<IInfoService>().GetSafeAreaTop(), 10, 0) : new Thickness(10, Constants.TOOLBAR_HEIGHT - backButton.HeightRequest, 0, 0),
				Orientation = StackOrientation.Horizontal,
				HeightRequest = Constants.TOOLBAR_HEIGHT,
				BackgroundColor = evtalinNavy,
				Children =
				{
					backButton,
					headerLabel,
					new BoxView(){BackgroundColor = Color.Transparent, WidthRequest = 35}
				}
			};
        }

		void InitializeMenuOptions()
		{
			var stack = new StackLayout { Padding = new Thickness(0), Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand };

			// Each child is cast straight to MenuOptionButton, which holds because all four
			// children added below are such buttons. The true result only satisfies Func<bool> and
			// is ignored by callers.
			Func<bool> deselectAll = () =>
			{
				foreach (var child in stack.Children)
				{
					var opbtn = child as MenuOptionButton;
					if (opbtn.IsSelected)
					{
						opbtn.Deselect();
					}
				}

				return true;
			};

			var contactOption = new MenuOptionButton(TranslateExtension.GetTranslationString("Contact"), "\uE92E");
			contactOption.Tapped += (sender, e) =>
			{
				deselectAll();
				headerLabel.Text = TranslateExtension.GetTranslationString("Contact").ToUpper();
				// contactsView and supportDocsView are single instances created in the
				// constructor, so their state survives switching away and back.
				SetMenuContent(contactsView);
			};

			var supportDocsOption = new MenuOptionButton(TranslateExtension.GetTranslationString("Support Documents"), "\uE948");
			supportDocsOption.Tapped += (sender, e) =>
			{
				deselectAll();
				headerLabel.Text = TranslateExtension.GetTranslationString("Support Documents").ToUpper();
				SetMenuContent(supportDocsView);
			};

			var optionsButton = new MenuOptionButton(TranslateExtension.GetTranslationString("Options"), "\uE92C");
			optionsButton.Tapped += (sender, e) =>
			{
				deselectAll();
				headerLabel.Text = TranslateExtension.GetTranslationString("Options").ToUpper();
				// Unlike the other two views, a fresh OptionsContentView is built on every tap.
				SetMenuContent(new OptionsContentView());
			};

			var logoutButton = new MenuOptionButton(TranslateExtension.GetTranslationString("Logout"), "\uE924");
			logoutButton.Tapped += (sender, e) =>
			{
                // Logout clears the stored login date and warning flag, then replaces MainPage
                // with a new navigation stack rooted at LoginPage, which drops the menu and every
                // earlier page.
                Settings.LastLoginDate = string.Empty;
				Settings.DidShowWarning = false;
				Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
						BarTextColor = (Color)Application.Current.Resources["EvtalinNavy"],
                        BarBackgroundColor = (Color)Application.Current.Resources["EvtalinGray"]
                    };

                Analytics.TrackEvent("Logout Tapped");
			};

			stack.Children.Add(contactOption);
            stack.Children.Add(supportDocsOption);
            stack.Children.Add(optionsButton);
            stack.Children.Add(logoutButton);

			menuOptions = new ScrollView { WidthRequest = 100, MinimumWidthRequest = 100, HorizontalOptions = LayoutOptions.Start, BackgroundColor = Color.White, HeightRequest = screenHeight, Content = stack };
           
			// Marks Contact as selected, matching the toolbar title set in InitializeToolbar.
			contactOption.Select();
		}

		void InitializeMenuContent()
		{
			menuContent = new ScrollView
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = new ContentView()
			};
		}

		/// <summary>
		/// The outgoing view is hidden only if it implements IMenuContent, so the placeholder
		/// ContentView from InitializeMenuContent is skipped. The incoming view is cast without a
		/// check, so callers must pass an IMenuContent view.
		/// </summary>
		public void SetMenuContent(View content)
		{
			if (menuContent.Content is IMenuContent)
			{
				(menuContent.Content as IMenuContent).Hide();
			}

			menuContent.Content = content;
			(menuContent.Content as IMenuContent).Show();
		}
	}
}
