using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarriNia.DeviceStandIn;
using SQLite;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarriNia.Tests
{
    // Each test starts the app on the stand-in phone in a fresh home folder, against the portal stand-in.
    public abstract class PhoneTest
    {
        // a list item's menu button
        protected const string Menu = "IconButton <E957>";

        protected readonly string Home = Path.Combine(Path.GetTempPath(), "garrinia-test-" + Guid.NewGuid().ToString("N"));

        protected PhoneTest()
        {
            Portal.Start();
            Network(null);
        }

        protected void StartFirstTime()
        {
            Phone.Start(Home);
        }

        // From a first start, the walkthrough's close button: the sign-in form is shown.
        protected void StartAtSignIn()
        {
            StartFirstTime();
            Phone.Tap("<EEBA>");
        }

        // The phone's network: none, cellular or wifi (null: wifi).
        protected static void Network(string kind)
        {
            Environment.SetEnvironmentVariable("GARRINIA_NETWORK", kind);
        }

        // Signs in from a first start and acknowledges the disclaimer: the home page is shown.
        protected void SignIn(string user = "alice", string password = "valve-123")
        {
            StartAtSignIn();
            SignInWith(user, password);
            See("Acknowledge");
            Phone.Tap("Acknowledge");
            See("Show Downloaded");
        }

        protected static void SignInWith(string user, string password)
        {
            Phone.Type("Username", user);
            Phone.Type("Password", password);
            Phone.Tap("Sign In");
        }

        // Polls the condition until it holds or the seconds run out.
        protected static bool Until(Func<bool> condition, double seconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds >= seconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        protected static void WaitUntil(Func<bool> done, string what, double seconds = 20)
        {
            Assert.True(Until(done, seconds), "Timed out: " + what + "\n" + string.Join("\n", Phone.Screen()));
            Phone.WaitIdle();
        }

        // A query on the app's database, run on the main thread.
        protected static T Db<T>(Func<SQLiteConnection, T> query)
        {
            return Phone.Run(() =>
            {
                using (var connection = DependencyService.Get<ISQLite>().GetConnection())
                    return query(connection);
            });
        }

        protected void See(string text, double seconds = 10)
        {
            Assert.True(Until(() => Phone.Find(text) != null, seconds), "Not on the screen: " + text + "\n" + string.Join("\n", Phone.Screen()));
            Phone.WaitIdle();
        }

        protected void NotSee(string text)
        {
            Assert.True(Phone.Find(text) == null, "Still on the screen: " + text + "\n" + string.Join("\n", Phone.Screen()));
        }
    }
}
