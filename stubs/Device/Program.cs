/*
 * Stand-in for the phone's screen and touch: a text screen on standard input and output. After
 * each command, and when the app changes by itself (a page comes up, an alert opens), it prints
 * the numbered list of what the phone shows. The app's own console output goes to standard error.
 */
namespace GarriNia.DeviceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;

    static class Program
    {
        const string Help = "commands: tap N | type N TEXT | search N | swipe N left|right|up|down | toggle N | pick N ITEM | slide N VALUE | answer TEXT | back | wait SECONDS | screen | quit";

        static readonly object consoleLock = new object();
        static TextWriter screen;
        static List<ScreenItem> shown = new List<ScreenItem>();
        static volatile bool busy;
        static string printedLayout;

        static int Main(string[] args)
        {
            screen = Console.Out;
            Console.SetOut(Console.Error);
            Phone.Start();
            screen.WriteLine(Help);
            Print();
            new Thread(Watch) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "")
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                lock (consoleLock)
                {
                    busy = true;
                }
                string problem;
                try
                {
                    problem = Run(line);
                }
                catch (Exception e)
                {
                    // on a phone the app would close; here it is reported and goes on
                    problem = "app error: " + e;
                }
                lock (consoleLock)
                {
                    if (problem != null)
                    {
                        screen.WriteLine("! " + problem);
                    }
                    busy = false;
                }
                Print();
            }
            Phone.Run(() => Phone.App.SendSleep());
            return 0;
        }

        static string Run(string line)
        {
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = parts[0];
            switch (command)
            {
                case "screen":
                    return null;
                case "back":
                    return Phone.Back() ? null : "the app did not take the back button (a phone would close it)";
                case "wait":
                    double seconds;
                    if (parts.Length < 2 || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return "wait SECONDS";
                    }
                    Phone.Wait(seconds);
                    return null;
                case "answer":
                    if (parts.Length < 2)
                    {
                        return "answer TEXT";
                    }
                    try
                    {
                        Phone.Answer(line.Substring(line.IndexOf(' ') + 1).Trim());
                        return null;
                    }
                    catch (InvalidOperationException e)
                    {
                        return e.Message;
                    }
                case "tap":
                case "type":
                case "search":
                case "swipe":
                case "toggle":
                case "pick":
                case "slide":
                    int number;
                    if (parts.Length < 2 || !int.TryParse(parts[1], out number) || number < 1 || number > shown.Count)
                    {
                        return command + " needs the number of an entry on the screen";
                    }
                    return Phone.Act(shown[number - 1], command, parts.Length > 2 ? parts[2] : null);
                default:
                    return Help;
            }
        }

        static void Print()
        {
            List<ScreenItem> items;
            var lines = Phone.Screen(out items);
            lock (consoleLock)
            {
                Phone.Changed = false;
                shown = items;
                printedLayout = Layout(lines, items);
                screen.WriteLine();
                foreach (var line in lines)
                {
                    screen.WriteLine(line);
                }
                screen.Flush();
            }
        }

        // The page and the kinds of its entries: a changed text alone (a clock, a progress) prints nothing.
        static string Layout(List<string> lines, List<ScreenItem> items)
        {
            return lines.FirstOrDefault() + "|" + string.Join(",", items.Select(i => i.Kind));
        }

        // Prints the screen again when the app changed it by itself (a page, an alert, a note, what
        // the page shows) and has settled.
        static void Watch()
        {
            while (true)
            {
                Thread.Sleep(300);
                if (busy || !Phone.WaitIdle(0.5))
                {
                    continue;
                }
                List<ScreenItem> items;
                var layout = Layout(Phone.Screen(out items), items);
                bool due;
                lock (consoleLock)
                {
                    due = !busy && (Phone.Changed || layout != printedLayout);
                }
                if (due)
                {
                    Print();
                }
            }
        }
    }
}
