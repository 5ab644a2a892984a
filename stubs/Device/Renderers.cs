/*
 * Stand-in for what the Android renderers do for the app's views on the stand-in phone: each view
 * that appears is marked as drawn, takes focus when asked, scroll views scroll when asked, and a
 * VideoPlayerView gets a simulated player (load, play, pause, seek, playback clock).
 */
namespace GarriNia.DeviceStandIn
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    static class Renderers
    {
        static readonly ConditionalWeakTable<Element, object> attached = new ConditionalWeakTable<Element, object>();
        static readonly ConditionalWeakTable<VideoPlayerView, SimulatedPlayer> players = new ConditionalWeakTable<VideoPlayerView, SimulatedPlayer>();
        static VisualElement focused;

        public static void AttachTree(Element root)
        {
            Attach(root);
            foreach (var element in root.Descendants())
            {
                Attach(element);
            }
        }

        static void Attach(Element element)
        {
            object unused;
            if (attached.TryGetValue(element, out unused))
            {
                return;
            }
            attached.Add(element, null);

            var visual = element as VisualElement;
            if (visual == null)
            {
                return;
            }
            visual.IsPlatformEnabled = true;
            ((IVisualElementController)visual).FocusChangeRequested += (sender, e) =>
            {
                SetFocus(visual, e.Focus);
                e.Result = true;
            };
            if (element is ScrollView scrollView)
            {
                ((IScrollViewController)scrollView).ScrollToRequested += OnScrollToRequested;
            }
            if (element is VideoPlayerView player)
            {
                players.Add(player, new SimulatedPlayer(player));
            }
        }

        public static SimulatedPlayer Player(VideoPlayerView view)
        {
            SimulatedPlayer player;
            return players.TryGetValue(view, out player) ? player : null;
        }

        public static void SetFocus(VisualElement element, bool focus)
        {
            if (focus && focused != null && focused != element)
            {
                focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            focused = focus ? element : (focused == element ? null : focused);
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focus);
        }

        // As the Android scroll view does: jump (or glide) to the place and report it.
        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var scrollView = (ScrollView)sender;
            var controller = (IScrollViewController)scrollView;
            // e.ShouldAnimate is never read, so every request lands at once with a single scroll
            // report, where the Forms Android scroll view renderer glides to the place when asked
            // to animate.
            var target = e.Mode == ScrollToMode.Element
                ? controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position)
                : new Point(e.ScrollX, e.ScrollY);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                ScrollTo(scrollView, target.X, target.Y);
                controller.SendScrollFinished();
            });
        }

        public static void ScrollTo(ScrollView scrollView, double x, double y)
        {
            var maxX = Math.Max(0, scrollView.ContentSize.Width - scrollView.Width);
            var maxY = Math.Max(0, scrollView.ContentSize.Height - scrollView.Height);
            ((IScrollViewController)scrollView).SetScrolledPosition(Math.Max(0, Math.Min(x, maxX)), Math.Max(0, Math.Min(y, maxY)));
        }
    }

    // Plays a video as the Android VideoView would, with a clock instead of pictures.
    class SimulatedPlayer
    {
        readonly VideoPlayerView view;
        int generation;
        int clockToken;

        public bool Loaded { get; private set; }
        public bool Playing { get; private set; }
        public double Position { get; private set; }

        public SimulatedPlayer(VideoPlayerView view)
        {
            this.view = view;
            view.OnSourceChanged += (sender, e) => Load();
            view.OnPlay += (sender, e) =>
            {
                Playing = true;
                StartClock();
            };
            view.OnPause += (sender, e) => Playing = false;
            view.TimeChangeRequested += (sender, e) =>
            {
                Position = Math.Max(0, Math.Min(((ValueChangedEventArgs)e).NewValue, view.totalPlaybackTime));
                view.SetCurrentPlaybackTime(Position);
            };
        }

        public string Describe()
        {
            if (string.IsNullOrEmpty(view.source))
            {
                return "video player: empty";
            }
            return "video player: " + (Loaded ? (Playing ? "playing" : "paused") : "loading") + " " + Time(Position) + " of " + Time(view.totalPlaybackTime);
        }

        static string Time(double seconds)
        {
            return TimeSpan.FromSeconds(Math.Floor(seconds)).ToString(@"m\:ss");
        }

        void Load()
        {
            var current = ++generation;
            Loaded = false;
            Playing = false;
            Position = 0;
            var source = view.source;
            if (string.IsNullOrEmpty(source))
            {
                return;
            }
            view.SetLoading(true);
            Task.Run(() =>
            {
                if (MediaService.IsReachable(source))
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        if (current == generation)
                        {
                            Loaded = true;
                            view.SetLoading(false);
                            StartClock();
                        }
                    });
                }
            });
        }

        // Each start replaces the running clock; it stops on pause, on a new source or at the end.
        void StartClock()
        {
            if (!Playing || !Loaded)
            {
                return;
            }
            var token = ++clockToken;
            const double Tick = 0.25;
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(Tick), () =>
            {
                if (token != clockToken || !Playing)
                {
                    return false;
                }
                Position = Math.Min(Position + Tick, view.totalPlaybackTime);
                view.SetCurrentPlaybackTime(Position);
                if (Position >= view.totalPlaybackTime)
                {
                    Playing = false;
                    return false;
                }
                return true;
            });
        }
    }
}
