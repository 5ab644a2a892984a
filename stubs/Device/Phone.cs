/*
 * Stand-in for the Android phone and the app's main activity: starts the headless Forms platform
 * once per process, loads the app (new App(), as LoadApplication does) with its files under a
 * given home folder, shows its pages at 360 x 640 with Appearing and Disappearing, opens alerts,
 * turns, keeps what the app dialled, mailed, opened and shared, and lets tests and the text
 * screen touch it by the text it shows.
 */
namespace GarriNia.DeviceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public static class Phone
    {
        public const double Width = 360;
        public const double Height = 640;

        static readonly object gate = new object();
        static readonly object subscriber = new object();
        static MainLoop loop;
        static Application app;
        static List<Page> shownPages = new List<Page>();
        static readonly List<Alert> alerts = new List<Alert>();
        static readonly List<string> notes = new List<string>();
        static readonly List<ShareTextRequest> shares = new List<ShareTextRequest>();
        internal static readonly List<string> dials = new List<string>();
        internal static readonly List<string> emails = new List<string>();
        internal static readonly List<string> openedUrls = new List<string>();

        // The launch that the running code belongs to, flowing with its awaits, tasks and threads.
        static readonly AsyncLocal<int> launch = new AsyncLocal<int>();
        static int launches;

        // Set when the shown page, an alert or a note changes; the text screen clears it.
        internal static bool Changed;

        public static bool IsLandscape { get; private set; }

        public static Size ScreenSize
        {
            get { return IsLandscape ? new Size(Height, Width) : new Size(Width, Height); }
        }

        // The app's personal folder (HOME), as Environment.SpecialFolder.Personal names it.
        internal static string PersonalFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify); }
        }

        public static Application App
        {
            get { return app; }
        }

        // Work that a quit app left running, which a phone ends with the app's process.
        internal static bool IsFromQuitApp
        {
            get { return launch.Value != launches; }
        }

        // Starts the platform (once per process) and the app, with HOME at home when it is given.
        public static void Start(string home = null)
        {
            lock (gate)
            {
                if (loop == null)
                {
                    StartPlatform();
                }
            }
            Launch(home == null ? null : Path.GetFullPath(home));
        }

        // Quits the app and starts it anew in the same home folder.
        public static void Restart()
        {
            Launch(null);
        }

        // Runs the action on the main thread, then waits until the app is idle.
        public static void Run(Action action)
        {
            loop.Invoke(action);
            WaitIdle();
        }

        public static T Run<T>(Func<T> func)
        {
            var result = loop.Invoke(func);
            WaitIdle();
            return result;
        }

        // Waits until nothing is queued, running or animating on the main thread.
        public static bool WaitIdle(double seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            int quiet = 0;
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                quiet = loop.IsIdle ? quiet + 1 : 0;
                if (quiet >= 3)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        public static void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            WaitIdle();
        }

        // The screen as lines: the page's name, notes (dialler, e-mail, browser, share sheet) and the numbered list.
        public static IList<string> Screen()
        {
            List<ScreenItem> items;
            return Screen(out items);
        }

        internal static List<string> Screen(out List<ScreenItem> items)
        {
            List<ScreenItem> read = null;
            var lines = loop.Invoke(() =>
            {
                var header = DeviceStandIn.Screen.Header();
                lock (gate)
                {
                    header.AddRange(notes);
                }
                read = DeviceStandIn.Screen.Read();
                return header;
            });
            items = read;
            lines.AddRange(items.Select(i => i.ToString()));
            return lines;
        }

        public static IList<ScreenItem> Items()
        {
            return loop.Invoke(() => DeviceStandIn.Screen.Read());
        }

        // The first entry whose shown text is the text, else the first that contains it; null if none.
        // Like the actions by text, it also finds what a shown scroll view holds out of view.
        public static ScreenItem Find(string text)
        {
            return loop.Invoke(() => Match(DeviceStandIn.Screen.Read(true), text, null));
        }

        static ScreenItem Match(List<ScreenItem> items, string text, string action)
        {
            items = items.Where(i => Takes(i, action)).ToList();
            return items.FirstOrDefault(i => i.Text == text) ?? items.FirstOrDefault(i => i.Text.Contains(text));
        }

        static bool Takes(ScreenItem item, string action)
        {
            switch (action)
            {
                case "type":
                case "search": return item.Kind == "entry" || item.Kind == "search";
                case "toggle": return item.Kind == "switch";
                case "pick": return item.Kind == "picker" || item.Kind == "segments";
                case "slide": return item.Kind == "slider";
                case "swipe": return item.Kind.Contains("swipe") || item.Kind == "drag" || item.Kind == "scroll";
                default: return true;
            }
        }

        public static void Tap(string text)
        {
            Act(text, "tap", null);
        }

        // Taps the entry that shows this text after nth others showing it (0: the first), e.g. a list's nth menu button.
        public static void Tap(string text, int nth)
        {
            Act(items => items.Where(i => i.Text == text).Skip(nth).FirstOrDefault(), true,
                "nothing on the screen shows \"" + text + "\" " + (nth + 1) + " times", "tap", null);
        }

        public static void Type(string text, string value)
        {
            Act(text, "type", value);
        }

        public static void Search(string text)
        {
            Act(text, "search", null);
        }

        // direction: left, right, up or down (the finger's way).
        public static void Swipe(string text, string direction)
        {
            Act(text, "swipe", direction);
        }

        public static void Pick(string text, string item)
        {
            Act(text, "pick", item);
        }

        public static void Slide(string text, double value)
        {
            Act(text, "slide", value.ToString(CultureInfo.InvariantCulture));
        }

        // Presses the button of the open alert or action sheet that shows this text.
        public static void Answer(string button)
        {
            Act(button, "tap", null, true);
        }

        // The phone's back button; false when the app did not take it (Android would close it).
        public static bool Back()
        {
            ClearNotes();
            var handled = loop.Invoke(() => PressBack());
            WaitIdle();
            return handled;
        }

        public static IList<ShareTextRequest> Shares
        {
            get { lock (gate) { return shares.ToList(); } }
        }

        public static IList<string> Dials
        {
            get { lock (gate) { return dials.ToList(); } }
        }

        // "to ADDRESS, subject: SUBJECT[, text: TEXT]"
        public static IList<string> Emails
        {
            get { lock (gate) { return emails.ToList(); } }
        }

        public static IList<string> OpenedUrls
        {
            get { lock (gate) { return openedUrls.ToList(); } }
        }

        internal static void Act(string text, string action, string argument, bool alertsOnly = false)
        {
            Act(items => Match(items.Where(i => !alertsOnly || i.Kind == "answer").ToList(), text, action), !alertsOnly,
                "nothing on the screen shows \"" + text + "\"" + (action == "tap" ? "" : " that takes " + action), action, argument);
        }

        // Acts on the entry that pick chooses from the screen (outOfView: with what shown scroll views hold out of view).
        static void Act(Func<List<ScreenItem>, ScreenItem> pick, bool outOfView, string missing, string action, string argument)
        {
            ClearNotes();
            var problem = loop.Invoke(() =>
            {
                var item = pick(DeviceStandIn.Screen.Read(outOfView));
                if (item == null)
                {
                    return missing;
                }
                DeviceStandIn.Screen.ScrollIntoView(item);
                return DeviceStandIn.Screen.Act(item, action, argument);
            });
            if (problem != null)
            {
                throw new InvalidOperationException(problem + "\n" + string.Join("\n", Screen()));
            }
            WaitIdle();
        }

        // For the text screen: acts on the entry of a list read before.
        internal static string Act(ScreenItem item, string action, string argument)
        {
            ClearNotes();
            var problem = loop.Invoke(() => DeviceStandIn.Screen.Act(item, action, argument));
            WaitIdle();
            return problem;
        }

        static void StartPlatform()
        {
            loop = new MainLoop();
            loop.Error += e =>
            {
                Console.Error.WriteLine("app error: " + e);
                Note("(app error) " + e.GetType().Name + ": " + e.Message);
            };
            loop.AfterEach += ShowPages;
            SetLocale();
            // the phone's network reaches this machine only: any other address goes to a closed local port
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9", true);
            loop.Start();
            loop.Invoke(() =>
            {
                Xamarin.Forms.Device.PlatformServices = new PlatformServices(loop);
                Xamarin.Forms.Device.Info = new PhoneInfo();
                Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
                Xamarin.Forms.Device.SetFlags(new string[0]);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                DependencyService.Register<IDeserializer, PropertiesStore>();
                DependencyService.Register<IInfoService, InfoService>();
                DependencyService.Register<IMediaService, MediaService>();
                DependencyService.Register<IStatusBar, StatusBar>();
                Registrar.RegisterAll(new Type[0]);

                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) => Open(page, new Alert
                {
                    Title = a.Title,
                    Message = a.Message,
                    Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                    Answer = b => a.SetResult(b == a.Accept),
                    Dismiss = () => a.SetResult(false)
                }));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) => Open(page, new Alert
                {
                    Title = a.Title,
                    Buttons = (a.Buttons ?? new string[0]).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToList(),
                    Answer = b => a.SetResult(b),
                    Dismiss = () => a.SetResult(null)
                }));
                Share.Requested += request => Record(shares, request, "share sheet", request.Title + " | " + (request.Text ?? "").Replace("\n", " / "));
            });
        }

        // The phone's language: the one LANG names (es_ES.UTF-8: es-ES), else English (US).
        static void SetLocale()
        {
            var name = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.')[0].Replace('_', '-');
            CultureInfo culture;
            try
            {
                culture = name == "" || name == "C" || name == "POSIX" ? new CultureInfo("en-US") : new CultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                culture = new CultureInfo("en-US");
            }
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            // the app's texts start in it, even where the plugin was read before the phone started
            Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = culture;
        }

        // A new App, as MainActivity's LoadApplication makes it; the one before is put to sleep and dropped.
        static void Launch(string home)
        {
            loop.Invoke(() =>
            {
                if (app != null)
                {
                    app.SendSleep();
                    foreach (var page in Enumerable.Reverse(shownPages))
                    {
                        page.SendDisappearing();
                    }
                    // a quit app hears no more messages
                    MessagingCenter.Unsubscribe<OptionsContentView, CultureInfo>(app, "LanguageChanged");
                    loop.Clear();
                }
                if (home != null)
                {
                    Environment.SetEnvironmentVariable("HOME", home);
                }
                // the app's personal folder, there from the install on, as on Android
                Directory.CreateDirectory(PersonalFolder);
                lock (gate)
                {
                    alerts.Clear();
                    notes.Clear();
                }
                shownPages = new List<Page>();
                IsLandscape = false;
                Xamarin.Forms.Device.Info.CurrentOrientation = DeviceOrientation.Portrait;
                launch.Value = ++launches;
                app = new App();
                app.DescendantAdded += (sender, e) => Renderers.AttachTree(e.Element);
                Renderers.AttachTree(app);
                ShowPages();
                app.SendStart();
            });
            WaitIdle();
        }

        // The page on top and the pages it shows inside it, e.g. a NavigationPage and its current page.
        internal static List<Page> ShownPages()
        {
            var pages = new List<Page>();
            var page = app?.MainPage;
            if (page == null)
            {
                return pages;
            }
            var modal = page.Navigation.ModalStack.LastOrDefault();
            page = modal ?? page;
            while (page != null)
            {
                pages.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return pages;
        }

        // After each step of the main loop: a page that came up is laid out on the screen and appears.
        static void ShowPages()
        {
            if (app == null)
            {
                return;
            }
            var shown = ShownPages();
            if (shown.SequenceEqual(shownPages))
            {
                return;
            }
            foreach (var page in Enumerable.Reverse(shownPages).Where(p => !shown.Contains(p)))
            {
                page.SendDisappearing();
            }
            foreach (var page in shown)
            {
                Renderers.AttachTree(page);
                LayOut(page);
            }
            foreach (var page in shown.Where(p => !shownPages.Contains(p)))
            {
                page.SendAppearing();
            }
            shownPages = shown;
            Changed = true;
        }

        static void LayOut(Page page)
        {
            var screen = new Rectangle(0, 0, ScreenSize.Width, ScreenSize.Height);
            if (page.Bounds != screen)
            {
                page.Layout(screen);
            }
        }

        // The phone turns; the shown pages get the new size a moment later.
        internal static void Rotate(bool landscape)
        {
            if (IsLandscape == landscape)
            {
                return;
            }
            IsLandscape = landscape;
            Xamarin.Forms.Device.Info.CurrentOrientation = landscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var page in shownPages)
                {
                    LayOut(page);
                }
                Changed = true;
            });
        }

        static bool PressBack()
        {
            var alert = OpenAlerts().LastOrDefault();
            if (alert != null)
            {
                Close(alert);
                alert.Dismiss();
                return true;
            }
            var page = ShownPages().FirstOrDefault();
            return page != null && page.SendBackButtonPressed();
        }

        static void Open(Page page, Alert alert)
        {
            // a quit app, its pages and the work it left running show no more alerts
            Element root = page;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            if (root is Application && root != app || IsFromQuitApp)
            {
                return;
            }
            lock (gate)
            {
                alerts.Add(alert);
            }
            Changed = true;
        }

        static void Close(Alert alert)
        {
            lock (gate)
            {
                alerts.Remove(alert);
            }
            Changed = true;
        }

        internal static List<Alert> OpenAlerts()
        {
            lock (gate)
            {
                return alerts.ToList();
            }
        }

        internal static void AnswerAlert(Alert alert, string button)
        {
            Close(alert);
            alert.Answer(button);
        }

        internal static void Record(List<string> list, string what, string text)
        {
            Record(list, text, what, text);
        }

        static void Record<T>(List<T> list, T item, string what, string text)
        {
            lock (gate)
            {
                list.Add(item);
            }
            Note("(" + what + ") " + text);
        }

        internal static void Note(string line)
        {
            lock (gate)
            {
                notes.Add(line);
            }
            Changed = true;
        }

        static void ClearNotes()
        {
            lock (gate)
            {
                notes.Clear();
            }
        }
    }
}
