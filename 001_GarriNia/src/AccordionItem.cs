/*
 * Builds a collapsible section from a tappable header row, a hidden content area and a one-pixel
 * bottom separator. Tapping the header raises Expanded and then toggles between Expand and
 * Collapse. Those two methods animate the header colour, the rotation of the arrow icon and the
 * content's children. SetAccordionContent should supply the content stack before the first Expand,
 * because the constructor's placeholder children never get the hidden starting offset. Both
 * animations cast the content to a StackLayout.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GarriNia
{
    public class AccordionItem : ContentView
    {
        public Label Header { get; set; }
        public BoxView BottomSeparator;
        public ContentView AccordionContent;
        /// <summary>
        /// Only Expand and Collapse set this, and only after their awaited steps finish, so it
        /// reflects the last completed transition.
        /// </summary>
        public bool IsExpanded { get; protected set; }
        IconLabel arrow;
        Color evtalinBlue;
        public event EventHandler Expanded;

        public AccordionItem(string header = "")
        {
            IsExpanded = false;
            evtalinBlue = (Color) Application.Current.Resources["EvtalinBlue"];
            arrow = new IconLabel
            {
                Text = "\uEF70",
                TextColor = Color.FromHex("bbbbbb"),
                HorizontalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                Rotation = 90
            };
            Header = new Label
            {
                Text = header,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            var headerStack = new StackLayout {
                Padding = new Thickness(25,15,15,15),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { Header, arrow }
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnHeaderTapped;
            headerStack.GestureRecognizers.Add(tapGestureRecognizer);
            AccordionContent = new ContentView {
                IsVisible = false,
                Content = new StackLayout { Children = { new Label { Text = "Content goes here" } } }
            };
            BottomSeparator = new BoxView
            {
                BackgroundColor = Color.FromHex("dddddd"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            var mainStack = new StackLayout {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                Children = { headerStack, AccordionContent, BottomSeparator }
            };

            Content = mainStack;
        }

        /// <summary>
        /// Raises Expanded on every tap, including one that collapses, and before toggling, so
        /// handlers still see the old IsExpanded.
        /// </summary>
        void OnHeaderTapped(object sender, EventArgs e)
        {
            if (Expanded != null)
                Expanded(this, EventArgs.Empty);

            if (IsExpanded)
                Collapse();
            else
                Expand();
        }

        public async void Expand(){
            uint animationTime = 250;
            Easing easing = Easing.SinIn;
            int stagger = 25;
            // The content must be a StackLayout; otherwise stack is null and the loop throws.
            StackLayout stack = AccordionContent.Content as StackLayout;

            Header.TextColor = evtalinBlue;
            AccordionContent.IsVisible = true;
            AccordionContent.FadeTo(1, animationTime, easing);

            arrow.RotateTo(-90, 125);
            // Each child slides from its preset offset back to zero and fades in, with a 25 ms
            // pause before the next one starts. With three children the last one starts about 50
            // ms after the first, and IsExpanded turns true after about 75 ms.
            foreach (VisualElement v in stack.Children) {
                v.TranslateTo(0.0, 0.0, animationTime, easing);
                v.FadeTo(1, animationTime);
                await Task.Delay(stagger);
            }

            IsExpanded = true;
        }

        public async void Collapse(){
            uint animationTime = 175;
            Easing easing = Easing.SinOut;
            StackLayout stack = AccordionContent.Content as StackLayout;

            Header.TextColor = Color.Black;

            arrow.RotateTo(90, 125);

            // Awaiting the fade keeps the content visible until it has faded out, and only then
            // hides it so it stops taking layout space.
            await AccordionContent.FadeTo(0, animationTime, easing);
            AccordionContent.IsVisible = false;

            IsExpanded = false;

            // Moves each child 25 units to the left and makes it transparent, so the next Expand
            // has a slide-in to play.
            foreach (VisualElement v in stack.Children) {
                v.TranslationX = -25;
                v.Opacity = 0;
            }
        }

        /// <summary>
        /// Gives the new children the same hidden starting state that Collapse leaves behind;
        /// children added to the stack later are not reset.
        /// </summary>
        internal void SetAccordionContent(StackLayout stack){
            foreach (VisualElement v in stack.Children) {
                v.TranslationX = -25;
                v.Opacity = 0;
            }
            AccordionContent.Content = stack;
        }
    }
}
