using System;
using System.IO;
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
