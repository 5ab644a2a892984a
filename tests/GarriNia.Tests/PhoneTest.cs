using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarriNia.DeviceStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarriNia.Tests
{
    // Each test starts the app on the stand-in phone in a fresh home folder, against the portal stand-in.
    public abstract class PhoneTest
    {
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "garrinia-test-" + Guid.NewGuid().ToString("N"));

        protected PhoneTest()
        {
            Portal.Start();
            Environment.SetEnvironmentVariable("GARRINIA_NETWORK", null);
        }

        protected void StartFirstTime()
        {
            Phone.Start(Home);
        }

        // Signs in from a first start and acknowledges the disclaimer: the home page is shown.
        protected void SignIn(string user = "alice", string password = "valve-123")
        {
            StartFirstTime();
            Phone.Tap("<EEBA>");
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

        protected void See(string text, double seconds = 10)
        {
            Assert.True(Phone.WaitFor(text, seconds), "Not on the screen: " + text + "\n" + string.Join("\n", Phone.Screen()));
        }

        protected void NotSee(string text)
        {
            Assert.True(Phone.Find(text) == null, "Still on the screen: " + text + "\n" + string.Join("\n", Phone.Screen()));
        }
    }
}
