/*
 * Tests sign-in, the disclaimer, saved logins, logout, and how the video list is loaded and
 * stored. Results are read from the screen and from app state on the main thread: the tblMedia
 * table through Db, Settings.LastLoginDate, App.Properties and the stored username. Load runs
 * VideoStore.LoadVideos and waits for it from the test thread. RecordingPortal takes the portal's
 * place for a single test to capture the credentials that sign-in sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GarriNia.DeviceStandIn;
using GarriNia.Helpers;
using Xunit;

namespace GarriNia.Tests
{
    public class SignInTests : PhoneTest
    {
        [Fact]
        public void GoodCredentialsStoreTheVideosAndLeadToTheDisclaimer()
        {
            StartAtSignIn();
            SignInWith("alice", "valve-123");
            See("Acknowledge");
            // Video 104 is not among the stored ids, which the expiry test also checks.
            Assert.Equal(new[] { 101, 102, 103, 105, 106, 107 }, StoredVideoIds());
            Assert.NotEqual("", Phone.Run(() => Settings.LastLoginDate));
        }

        [Fact]
        public void WrongPasswordBringsLoginFailedAndTheFormBack()
        {
            StartAtSignIn();
            SignInWith("alice", "wrong");
            See("Login Failed");
            Phone.Answer("OK");
            See("Username");
            Assert.NotNull(Phone.Find("Sign In"));
            // A failed sign-in stores no videos and leaves the last-login date empty.
            Assert.Empty(StoredVideoIds());
            Assert.Equal("", Phone.Run(() => Settings.LastLoginDate));
        }

        [Fact]
        public void WithoutNetworkNothingIsSentAndEmptyFieldsAreSentAsMinusOne()
        {
            using (var portal = new RecordingPortal())
            {
                StartAtSignIn();
                // The network is switched off only after the form is reached, so Sign In is tapped
                // offline with both fields empty.
                Network("none");
                Phone.Tap("Sign In");
                See("No Network Connection");
                // Offline, the listener receives no request and no username is saved.
                Assert.Empty(portal.Credentials);
                Assert.Equal("", StoredUser());

                Phone.Answer("Okay");
                Network("wifi");
                Phone.Tap("Sign In");
                See("Login Failed");
                // With wifi, the empty fields are sent as -1 for both name and password, and the
                // 401 answer brings Login Failed.
                Assert.Equal(new[] { "-1:-1" }, portal.Credentials);
            }
        }

        [Fact]
        public void AcknowledgeIsRememberedForThatUser()
        {
            SignIn();
            // Accepting the disclaimer is stored under the user name in App.Properties, so that
            // user's next sign-in skips it.
            Assert.Equal("ACCEPTED", Phone.Run(() => Phone.App.Properties["alice"]));
            Logout();
            SignInWith("alice", "valve-123");
            See("Show Downloaded");
            NotSee("Acknowledge");
        }

        [Fact]
        public void DeclineClearsTheCredentialsAndReturnsToSignIn()
        {
            StartAtSignIn();
            SignInWith("bruno", "packing-456");
            See("Decline");
            Phone.Tap("Decline");
            See("REGISTER HERE");
            Assert.NotNull(Phone.Find("Username"));
            // Declining sets the saved username to null, not to empty, and records DECLINED for
            // that user.
            Assert.Null(StoredUser());
            Assert.Equal("DECLINED", Phone.Run(() => Phone.App.Properties["bruno"]));
        }

        [Fact]
        public void SavedLoginStartsAtHomeOrBackAtSignIn()
        {
            SignIn();
            // A restart with a saved login goes straight to home.
            Phone.Restart();
            See("Lubrication Basics");
            See("Inspecting Compressor Valves");

            // Offline, the restart still reaches home and shows the stored videos.
            Network("none");
            Phone.Restart();
            See("Valve Maintenance");
            See("Inspecting Compressor Valves");

            Network("wifi");
            // A saved wrong password makes the automatic sign-in on restart fail and end on the
            // sign-in form.
            Phone.Run(() => SecureStorageAccountStore.SaveUser("alice", "old-password").Wait());
            Phone.Restart();
            See("Login Failed");
            See("REGISTER HERE");
            NotSee("Show Downloaded");
        }

        [Fact]
        public void LogoutReturnsToSignInAndTheNextStartAsksAgain()
        {
            SignIn();
            Logout();
            See("REGISTER HERE");
            // Logout clears the last-login date; after a restart the walkthrough shows and no
            // automatic sign-in starts.
            Assert.Equal("", Phone.Run(() => Settings.LastLoginDate));
            Phone.Restart();
            See("Next");
            NotSee("Logging In");
            NotSee("Show Downloaded");
        }

        [Fact]
        public void IncrementalLoadKeepsStoredVideosAndReplacesChangedOnes()
        {
            SignIn();
            // 101 last changed on the portal in 2025, 105 in 2026: only 105 comes again after this date
            Db(connection => connection.Execute("UPDATE tblMedia SET MediaTitle = ? WHERE MediaId IN (101, 105)", "Edited"));
            // LastUpdatedDate limits the next load to videos changed after this date.
            Phone.Run(() => Phone.App.Properties["LastUpdatedDate"] = "2026-01-01T00:00:00Z");

            Assert.True(Load());
            var videos = Phone.Run(() => VideoStore.VideoData.Videos.ToList());
            // Video 107 is not in the in-memory list after this load.
            Assert.Equal(new[] { 101, 102, 103, 105, 106 }, videos.Select(v => v.id).OrderBy(i => i));
            Assert.Equal("Edited", videos.Single(v => v.id == 101).title);
            Assert.Equal("Checking the Frame Oil Level", videos.Single(v => v.id == 105).title);
            Assert.Equal(new[] { "Edited", "Checking the Frame Oil Level" }, Db(connection => connection.QueryScalars<string>("SELECT MediaTitle FROM tblMedia WHERE MediaId IN (101, 105) ORDER BY MediaId")));
        }

        [Fact]
        public void ExpiredVideosAreDroppedFromMemoryAndTheDatabase()
        {
            SignIn();
            Assert.DoesNotContain(104, StoredVideoIds());
            Assert.DoesNotContain(104, Phone.Run(() => VideoStore.VideoData.Videos.Select(v => v.id).ToList()));

            // two stored videos, side by side, have expired since they were stored
            Db(connection => connection.Execute("UPDATE tblMedia SET MediaExpireDate = ? WHERE MediaId IN (102, 103)", DateTime.UtcNow.AddDays(-1).ToString("O")));
            // After the load, 102 and 103 are gone from memory and from the table; 107 stays in
            // the table but is not in memory.
            Assert.True(Load());
            Assert.Equal(new[] { 101, 105, 106 }, Phone.Run(() => VideoStore.VideoData.Videos.Select(v => v.id).OrderBy(i => i).ToList()));
            Assert.Equal(new[] { 101, 105, 106, 107 }, StoredVideoIds());
        }

        static void Logout()
        {
            Phone.Tap("AnimatedHamburgerButton");
            Phone.Tap("Logout");
        }

        // VideoStore.LoadVideos, started on the main thread and awaited from here.
        static bool Load()
        {
            // Phone.Run returns the task started on the main thread; the test thread waits up to
            // 20 seconds, and WaitIdle lets the screen settle before the result is read.
            var task = Phone.Run(() => VideoStore.LoadVideos());
            Assert.True(task.Wait(TimeSpan.FromSeconds(20)), "the videos did not load");
            Phone.WaitIdle();
            return task.Result;
        }

        static List<int> StoredVideoIds()
        {
            // Ids come back ordered, so tests can compare them to fixed arrays.
            return Db(connection => connection.QueryScalars<int>("SELECT MediaId FROM tblMedia ORDER BY MediaId"));
        }

        static string StoredUser()
        {
            return Phone.Run(() => SecureStorageAccountStore.GetUsername().Result);
        }

        // Stands in the portal's place while it lives: answers every call 401 and keeps the Basic credentials it got.
        sealed class RecordingPortal : IDisposable
        {
            /// <summary>
            /// credentials is shared between the serving thread and the test, so every access holds
            /// its lock; closed is volatile because the serving thread reads it.
            /// </summary>
            readonly HttpListener listener = new HttpListener();
            readonly List<string> credentials = new List<string>();
            volatile bool closed;

            public RecordingPortal()
            {
                int port = Portal.FreePort();
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // A background thread, so a GetContext that is still blocked does not keep the
                // process alive.
                new Thread(Serve) { IsBackground = true }.Start();
                // The app's portal address points here for as long as this object lives; Dispose
                // points it back at Portal.Url.
                Environment.SetEnvironmentVariable("GARRINIA_API_URL", $"http://127.0.0.1:{port}/api/");
            }

            public IList<string> Credentials
            {
                // Returns a copy taken under the lock, so callers can enumerate it while the
                // thread keeps adding.
                get { lock (credentials) { return credentials.ToList(); } }
            }

            void Serve()
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        var header = context.Request.Headers["Authorization"] ?? "";
                        lock (credentials)
                        {
                            // Strips the Basic prefix and decodes the Base64 to user:password
                            // text; a missing header adds an empty entry.
                            credentials.Add(Encoding.UTF8.GetString(Convert.FromBase64String(header.Replace("Basic ", ""))));
                        }
                        context.Response.StatusCode = 401;
                        context.Response.Close();
                    }
                }
                catch (Exception) when (closed)
                {
                }
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("GARRINIA_API_URL", Portal.Url);
                // closed is set before Close, so the exception GetContext throws on close is
                // caught and swallowed instead of escaping the thread.
                closed = true;
                listener.Close();
            }
        }
    }
}
