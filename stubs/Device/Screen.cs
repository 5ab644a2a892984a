/*
 * Stand-in for the phone's glass: reads what the shown page and any open alert display as a
 * numbered list (a download's progress ring as its percentage), and turns touches (tap, type,
 * search, swipe, toggle, pick, slide) on an entry of that list into what Android and the Forms
 * renderers would send the app.
 */
namespace GarriNia.DeviceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Xamarin.Forms;

    public class ScreenItem
    {
        public int Number { get; internal set; }
        public string Kind { get; internal set; }
        public string Text { get; internal set; }
        public Element Element { get; internal set; }
        internal Alert Alert { get; set; }
        internal ScrollView Host { get; set; }

        public override string ToString()
        {
            return Number + ". [" + Kind + "] " + Text;
        }
    }

    class Alert
    {
        public string Title;
        public string Message;
        public List<string> Buttons;
        public Action<string> Answer;
        public Action Dismiss;
    }

    static class Screen
    {
        class Node
        {
            public VisualElement Element;
            public Rectangle Visible;
            public bool InView;
            public bool Reachable;
            public Node Host;
            public bool Opaque;
            public int End;
        }

        public static List<string> Header()
        {
            var lines = new List<string>();
            var page = Phone.ShownPages().LastOrDefault();
            if (page == null)
            {
                return lines;
            }
            lines.Add("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + (Phone.IsLandscape ? " (landscape)" : "") + " ==");
            var navigation = page.Parent as NavigationPage;
            if (navigation != null && NavigationPage.GetHasNavigationBar(page))
            {
                lines.Add(("(navigation bar" + (navigation.StackDepth > 1 ? " with back arrow" : "") + ") " + page.Title).Trim());
            }
            return lines;
        }

        // What the screen shows; with outOfView also what a shown scroll view holds out of its view.
        public static List<ScreenItem> Read(bool outOfView = false)
        {
            var items = new List<ScreenItem>();
            var nodes = Nodes();
            foreach (var node in nodes)
            {
                var inView = node.InView && !Covered(node, nodes);
                var scrolledAway = outOfView && !node.InView && node.Reachable && node.Host != null && node.Host.InView && !Covered(node.Host, nodes);
                if (!inView && !scrolledAway)
                {
                    continue;
                }
                var item = Describe(node.Element);
                if (item != null)
                {
                    item.Host = inView ? null : (ScrollView)node.Host.Element;
                    items.Add(item);
                }
            }
            foreach (var alert in Phone.OpenAlerts())
            {
                items.Add(new ScreenItem { Kind = "alert", Text = alert.Title ?? "", Alert = alert });
                if (!string.IsNullOrEmpty(alert.Message))
                {
                    items.Add(new ScreenItem { Kind = "text", Text = OneLine(alert.Message), Alert = alert });
                }
                foreach (var button in alert.Buttons)
                {
                    items.Add(new ScreenItem { Kind = "answer", Text = button, Alert = alert });
                }
            }
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Number = i + 1;
            }
            return items;
        }

        // Scrolls the scroll view that holds the item out of view until the item shows.
        public static void ScrollIntoView(ScreenItem item)
        {
            if (item.Host != null)
            {
                var place = ((IScrollViewController)item.Host).GetScrollPositionForElement((VisualElement)item.Element, ScrollToPosition.MakeVisible);
                // Unlike a finger, this reaches the place in one step, so the app sees one
                // Scrolled report rather than a run of them.
                Renderers.ScrollTo(item.Host, place.X, place.Y);
                item.Host = null;
            }
        }

        // The shown page's views in drawing order, each with its place on the screen.
        static List<Node> Nodes()
        {
            var nodes = new List<Node>();
            var page = Phone.ShownPages().LastOrDefault();
            if (page != null)
            {
                var screen = new Rectangle(0, 0, Phone.ScreenSize.Width, Phone.ScreenSize.Height);
                Walk(page, Point.Zero, screen, screen, null, 1, nodes);
            }
            return nodes;
        }

        // The view on top at the middle of the element that takes the touch.
        static VisualElement HitTest(Element element, Func<VisualElement, bool> takes)
        {
            var nodes = Nodes();
            var target = nodes.FirstOrDefault(n => n.Element == element);
            if (target == null || !target.InView)
            {
                return null;
            }
            var point = target.Visible.Center;
            return nodes.LastOrDefault(n => n.InView && n.Visible.Contains(point) && takes(n.Element))?.Element;
        }

        // clip: what can be seen; reach: what scrolling can bring into view; host: the scroll view around.
        static void Walk(Element element, Point origin, Rectangle clip, Rectangle reach, Node host, double opacity, List<Node> nodes)
        {
            var visual = element as VisualElement;
            if (visual == null || visual is Page)
            {
                foreach (var child in element.LogicalChildren)
                {
                    Walk(child, origin, clip, reach, host, opacity, nodes);
                }
                return;
            }
            if (!visual.IsVisible || visual.Opacity <= 0)
            {
                return;
            }
            opacity *= visual.Opacity;
            // Scale, Rotation and the anchors are not applied here, so a scaled or rotated view is
            // placed and hit-tested by its plain layout box, where on Android the renderer passes
            // them on to the native view and both drawing and touches follow them.
            var bounds = new Rectangle(origin.X + visual.X + visual.TranslationX, origin.Y + visual.Y + visual.TranslationY, visual.Width, visual.Height);
            var node = new Node
            {
                Element = visual,
                Visible = Rectangle.Intersect(bounds, clip),
                InView = Overlaps(bounds, clip),
                Reachable = Overlaps(bounds, reach),
                Host = host,
                Opaque = opacity >= 0.99 && (visual.BackgroundColor.A >= 1 || (visual is BoxView box && box.Color.A >= 1))
            };
            nodes.Add(node);
            origin = bounds.Location;
            if (visual is ScrollView scrollView)
            {
                origin = new Point(origin.X - scrollView.ScrollX, origin.Y - scrollView.ScrollY);
                clip = Rectangle.Intersect(clip, bounds);
                reach = scrollView.Orientation == ScrollOrientation.Horizontal
                    ? new Rectangle(-1e9, clip.Y, 2e9, clip.Height)
                    : new Rectangle(clip.X, -1e9, clip.Width, 2e9);
                host = node;
            }
            foreach (var child in element.LogicalChildren)
            {
                Walk(child, origin, clip, reach, host, opacity, nodes);
            }
            node.End = nodes.Count;
        }

        static bool Overlaps(Rectangle bounds, Rectangle clip)
        {
            return bounds.Width > 0 && bounds.Height > 0 && bounds.Right > clip.Left && bounds.Left < clip.Right && bounds.Bottom > clip.Top && bounds.Top < clip.Bottom;
        }

        // Its middle lies under an opaque view drawn later that is not inside it.
        static bool Covered(Node node, List<Node> nodes)
        {
            var middle = node.Visible.Center;
            for (int j = node.End; j < nodes.Count; j++)
            {
                var other = nodes[j];
                if (other.Opaque && other.InView && other.Visible.Contains(middle))
                {
                    return true;
                }
            }
            return false;
        }

        static ScreenItem Describe(VisualElement element)
        {
            var view = element as View;
            var gestures = view == null ? "" : Gestures(view);
            string kind = null;
            string text = null;
            if (element is PlaybackControls)
            {
                kind = "tap, swipe down";
                text = "video controls";
            }
            else if (element is CircularProgressControl ring)
            {
                kind = "progress";
                text = "progress ring " + (ring.Progress * 100).ToString("0") + "%";
            }
            else if (element is SwipableAbsoluteLayout)
            {
                kind = "drag";
                text = "SwipableAbsoluteLayout";
            }
            else if (element is Button button)
            {
                kind = button.IsEnabled ? "button" : "button, disabled";
                text = Visible(button.Text);
                if (string.IsNullOrEmpty(text) || text.StartsWith("<"))
                {
                    // an icon alone: its class names it
                    text = (button.GetType().Name + " " + text).Trim();
                }
            }
            else if (element is Label label)
            {
                text = LabelText(label);
                if (string.IsNullOrEmpty(text) && gestures == "")
                {
                    return null;
                }
                kind = gestures == "" ? "label" : gestures;
            }
            else if (element is SearchBar searchBar)
            {
                kind = "search";
                text = Field(searchBar.Placeholder, searchBar.Text, false);
            }
            else if (element is Entry entry)
            {
                kind = "entry";
                text = Field(entry.Placeholder, entry.Text, entry.IsPassword);
            }
            else if (element is Editor editor)
            {
                kind = "entry";
                text = Field(editor.Placeholder, editor.Text, false);
            }
            else if (element is Switch toggle)
            {
                kind = "switch";
                text = Caption(toggle) + (toggle.IsToggled ? "on" : "off");
            }
            else if (element is Picker picker)
            {
                kind = "picker";
                text = (string.IsNullOrEmpty(picker.Title) ? Caption(picker) : picker.Title + ": ") + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-") + " (" + string.Join(" | ", picker.Items) + ")";
            }
            else if (element is Slider slider)
            {
                kind = "slider";
                text = Caption(slider) + slider.Value.ToString("0.#") + " of " + slider.Minimum.ToString("0.#") + ".." + slider.Maximum.ToString("0.#");
            }
            else if (element is SegmentedControl segments)
            {
                kind = "segments";
                var names = SegmentNames();
                text = string.Join(" | ", names) + ", selected: " + names[Math.Max(0, Math.Min(segments.selected, 1))];
            }
            else if (element is WebView web)
            {
                kind = "web page";
                text = web.Source is UrlWebViewSource url ? url.Url : "page";
            }
            else if (element is ActivityIndicator indicator)
            {
                if (!indicator.IsRunning)
                {
                    return null;
                }
                kind = "busy";
                text = "loading";
            }
            else if (element is ScrollView scrollView)
            {
                kind = "scroll";
                text = element.GetType().Name + " at " + scrollView.ScrollY.ToString("0") + " of " + Math.Max(0, scrollView.ContentSize.Height - scrollView.Height).ToString("0");
            }
            else if (element is VideoPlayerView player)
            {
                kind = gestures == "" ? "player" : gestures;
                text = Renderers.Player(player)?.Describe() ?? "video player";
            }
            else if (gestures != "")
            {
                kind = gestures;
                text = FirstText(element) ?? ImageFile(element) ?? element.GetType().Name;
            }
            else if (element is Image image && ImageFile(image) != null)
            {
                kind = "image";
                text = ImageFile(image);
            }
            if (kind == null)
            {
                return null;
            }
            return new ScreenItem { Kind = kind, Text = text ?? "", Element = element };
        }

        static string Gestures(View view)
        {
            var kinds = new List<string>();
            if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                kinds.Add("tap");
            }
            var directions = view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Select(s => s.Direction.ToString().ToLowerInvariant().Replace(", ", "/")).ToList();
            if (directions.Count > 0)
            {
                kinds.Add("swipe " + string.Join("/", directions));
            }
            return string.Join(", ", kinds);
        }

        public static List<string> SegmentNames()
        {
            // as the Android renderer labels the two buttons
            return new List<string> { Helpers.TranslateExtension.GetTranslationString("All Videos"), "On Device" };
        }

        static string Field(string placeholder, string text, bool password)
        {
            var shown = password && !string.IsNullOrEmpty(text) ? new string('*', text.Length) : OneLine(text);
            return string.IsNullOrEmpty(shown) ? (placeholder ?? "") : (string.IsNullOrEmpty(placeholder) ? shown : placeholder + ": " + shown);
        }

        // The text of the last label before the control in the same layout, as "text: ".
        static string Caption(View control)
        {
            var layout = control.Parent as Layout<View>;
            if (layout == null)
            {
                return "";
            }
            var before = layout.Children.TakeWhile(c => c != control).OfType<Label>().LastOrDefault(l => l.IsVisible && !string.IsNullOrEmpty(LabelText(l)));
            return before == null ? "" : LabelText(before).TrimEnd(':', ' ') + ": ";
        }

        static string LabelText(Label label)
        {
            return Visible(label.FormattedText != null ? label.FormattedText.ToString() : label.Text);
        }

        // The first text shown inside, words before icons.
        static string FirstText(Element element)
        {
            var texts = new List<string>();
            Texts(element, texts);
            return texts.FirstOrDefault(t => !t.StartsWith("<")) ?? texts.FirstOrDefault();
        }

        static void Texts(Element element, List<string> texts)
        {
            foreach (var child in element.LogicalChildren)
            {
                var visual = child as VisualElement;
                if (visual == null || !visual.IsVisible || visual.Opacity <= 0)
                {
                    continue;
                }
                var text = child is Label label ? LabelText(label) : child is Button button ? Visible(button.Text) : null;
                if (!string.IsNullOrEmpty(text))
                {
                    texts.Add(text);
                }
                Texts(child, texts);
            }
        }

        static string ImageFile(Element element)
        {
            if (element is Image image && image.Source is FileImageSource file && !string.IsNullOrEmpty(file.File))
            {
                return file.File;
            }
            foreach (var child in element.LogicalChildren)
            {
                var visual = child as VisualElement;
                var name = visual != null && visual.IsVisible && visual.Opacity > 0 ? ImageFile(child) : null;
                if (name != null)
                {
                    return name;
                }
            }
            return null;
        }

        // Icon-font glyphs show as their code, e.g. <EEBA>; lines join with " / ".
        static string Visible(string text)
        {
            if (text == null)
            {
                return null;
            }
            var result = new StringBuilder();
            foreach (var c in text)
            {
                if (c >= '\uE000' && c <= '\uF8FF')
                {
                    result.Append('<').Append(((int)c).ToString("X4")).Append('>');
                }
                else
                {
                    result.Append(c);
                }
            }
            return OneLine(result.ToString());
        }

        static string OneLine(string text)
        {
            return text == null ? null : text.Replace("\r\n", "\n").Replace("\n", " / ").Trim();
        }

        // Touches; each returns null when done, or what stopped it.
        public static string Act(ScreenItem item, string action, string argument)
        {
            if (item.Alert != null)
            {
                if (action != "tap" || item.Kind != "answer")
                {
                    return "only the alert's buttons can be tapped";
                }
                Phone.AnswerAlert(item.Alert, item.Text);
                return null;
            }
            if (Phone.OpenAlerts().Count > 0)
            {
                return "an alert is open: answer it first";
            }
            switch (action)
            {
                case "tap": return Tap(item.Element);
                case "type": return Type(item.Element, argument);
                case "search": return Search(item.Element);
                case "swipe": return Swipe(item.Element, argument);
                case "toggle": return Toggle(item.Element);
                case "pick": return Pick(item.Element, argument);
                case "slide": return Slide(item.Element, argument);
                default: return "unknown action " + action;
            }
        }

        static string Tap(Element element)
        {
            var target = HitTest(element, e => e is Button || e is PlaybackControls || e is InputView || e is Picker || e is Switch
                || (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));
            if (target == null)
            {
                return "nothing there takes a tap";
            }
            // a disabled view takes the touch itself, and its children get none
            for (Element current = target; current != null; current = current.Parent)
            {
                if (current is VisualElement visual && !visual.IsEnabled)
                {
                    return "that is disabled";
                }
            }
            if (target is Switch)
            {
                return Toggle(target);
            }
            if (target is InputView || target is Picker)
            {
                Renderers.SetFocus(target, true);
                return null;
            }
            if (target is Button button)
            {
                var controller = (IButtonController)button;
                controller.SendPressed();
                controller.SendReleased();
                controller.SendClicked();
                return null;
            }
            if (target is PlaybackControls controls)
            {
                controls.OnTapped();
                return null;
            }
            foreach (var tap in ((View)target).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                tap.SendTapped((View)target);
            }
            return null;
        }

        static string Type(Element element, string text)
        {
            var visual = element as VisualElement;
            // The whole text is set in one assignment, replacing what was there, and neither
            // IsEnabled nor a hit test is checked; on Android a disabled field takes no typing.
            if (element is InputView input)
            {
                Renderers.SetFocus(visual, true);
                input.Text = text;
                return null;
            }
            return "that takes no text";
        }

        static string Search(Element element)
        {
            if (element is SearchBar searchBar)
            {
                ((ISearchBarController)searchBar).OnSearchButtonPressed();
                return null;
            }
            if (element is Entry entry)
            {
                ((IEntryController)entry).SendCompleted();
                return null;
            }
            return "that has no search key";
        }

        // The finger's direction: "up" moves a list's content up, showing what is below.
        static string Swipe(Element element, string argument)
        {
            SwipeDirection direction;
            if (!Enum.TryParse(argument ?? "", true, out direction) || (direction != SwipeDirection.Left && direction != SwipeDirection.Right && direction != SwipeDirection.Up && direction != SwipeDirection.Down))
            {
                return "swipe left, right, up or down";
            }
            var target = HitTest(element, e => e is SwipableAbsoluteLayout || (e is ScrollView && e.IsEnabled)
                || (e is View view && view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any(g => (g.Direction & direction) != 0)));
            if (target is SwipableAbsoluteLayout layout)
            {
                Drag(layout, direction);
                return null;
            }
            if (target is ScrollView scrollView)
            {
                // The scroll jumps 80% of the view at once with a single Scrolled report, where an
                // Android fling moves through many positions and reports each. For example, a
                // 500-high view at 0 goes to 400, or to less when the content ends sooner.
                var pageX = scrollView.Width * 0.8;
                var pageY = scrollView.Height * 0.8;
                switch (direction)
                {
                    case SwipeDirection.Up: Renderers.ScrollTo(scrollView, scrollView.ScrollX, scrollView.ScrollY + pageY); break;
                    case SwipeDirection.Down: Renderers.ScrollTo(scrollView, scrollView.ScrollX, scrollView.ScrollY - pageY); break;
                    case SwipeDirection.Left: Renderers.ScrollTo(scrollView, scrollView.ScrollX + pageX, scrollView.ScrollY); break;
                    case SwipeDirection.Right: Renderers.ScrollTo(scrollView, scrollView.ScrollX - pageX, scrollView.ScrollY); break;
                }
                return null;
            }
            if (target is View swiped)
            {
                foreach (var swipe in swiped.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => (g.Direction & direction) != 0).ToList())
                {
                    swipe.SendSwiped(swiped, direction);
                }
                return null;
            }
            return "nothing there takes that swipe";
        }

        // A finger dragged three quarters of the screen in a few steps, let go at speed.
        static void Drag(SwipableAbsoluteLayout layout, SwipeDirection direction)
        {
            double dx = direction == SwipeDirection.Left ? -1 : direction == SwipeDirection.Right ? 1 : 0;
            double dy = direction == SwipeDirection.Up ? -1 : direction == SwipeDirection.Down ? 1 : 0;
            var distance = Math.Min(Phone.ScreenSize.Width, Phone.ScreenSize.Height) * 0.75;
            for (int step = 1; step <= 5; step++)
            {
                layout.Drag((float)(dx * distance * step / 5), (float)(dy * distance * step / 5));
            }
            layout.DragStopped((float)(dx * 1000), (float)(dy * 1000));
        }

        static string Toggle(Element element)
        {
            // IsEnabled is not checked here, so the toggle command flips a disabled switch, which
            // on Android takes no touch; only a tap goes through the disabled check in Tap.
            if (element is Switch toggle)
            {
                toggle.IsToggled = !toggle.IsToggled;
                return null;
            }
            return "that is no switch";
        }

        static string Pick(Element element, string choice)
        {
            // As with Toggle, a disabled picker or segmented control is not refused here, unlike
            // on Android, where a disabled control opens no choice.
            if (element is Picker picker)
            {
                var index = picker.Items.IndexOf(choice);
                if (index < 0)
                {
                    return "no such item: " + choice;
                }
                Renderers.SetFocus(picker, true);
                picker.SelectedIndex = index;
                Renderers.SetFocus(picker, false);
                return null;
            }
            if (element is SegmentedControl segments)
            {
                var index = SegmentNames().IndexOf(choice);
                if (index < 0)
                {
                    return "no such item: " + choice;
                }
                segments.SelectItem(index);
                segments.SelectionChanged();
                return null;
            }
            return "that is no picker";
        }

        // A touch on the bar, a move to the value and a lift, as the Android seek bar reports them.
        static string Slide(Element element, string argument)
        {
            double value;
            if (!double.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return "slide to a number";
            }
            var slider = element as Slider;
            if (slider == null)
            {
                return "that is no slider";
            }
            // The clamped value is set exactly and IsEnabled is not checked. The Forms Android
            // slider renderer works on a 0..1000 seek bar and sets Minimum plus the range times
            // progress/1000, so there a value is always a whole thousandth of the range: on 0..10,
            // asking for 3.14159 would give 3.14 (progress 314), while this stub sets 3.14159
            // itself.
            value = Math.Max(slider.Minimum, Math.Min(slider.Maximum, value));
            var touchSlider = slider as GarriNia.Slider;
            if (touchSlider != null)
            {
                touchSlider.isTouchDown = true;
                touchSlider.androidProgress = Math.Round((value - slider.Minimum) / (slider.Maximum - slider.Minimum) * 1000);
            }
            slider.Value = value;
            if (touchSlider != null)
            {
                touchSlider.TriggerTouchEnd();
            }
            return null;
        }
    }
}
