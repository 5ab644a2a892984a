/*
 * Drives the app on a simulated phone to download, cancel and remove videos, then checks each
 * result in two places: the file Documents/Videos/<key>.mp4 under Home, and the IsDownloaded
 * column of tblMedia. Some tests go through the UI with taps and dialog answers. Others queue
 * videos directly on VideoDownloadManager.Instance inside Phone.Run. Work that finishes later is
 * waited for with WaitUntil. The cancel tests share CancelTheSlowTransfer, which only cancels once
 * the slow video's file exists, so the cancel always hits a transfer already in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarriNia.DeviceStandIn;
using Xunit;

namespace GarriNia.Tests
{
    // Downloading, cancelling and removing videos, and the download queue they rest on.
    public class DownloadTests : PhoneTest
    {
        /// <summary>
        /// The cancel tests depend on this video still being in transfer when they cancel, and
        /// MoreThanFiveDownloadsWaitTheirTurn leaves it out of its seven.
        /// </summary>
        const string SlowVideo = "cylinder-lubrication";

        string VideoFile(string key)
        {
            return Path.Combine(Home, "Documents", "Videos", key + ".mp4");
        }

        // The video's IsDownloaded column, as the app stores it.
        static string Row(string key)
        {
            // Gives the column as text, compared with "true" or "false" by the tests below.
            return Db(connection => connection.ExecuteScalar<string>("SELECT IsDownloaded FROM tblMedia WHERE MediaKey = ?", key));
        }

        // Once the slow video's transfer has begun, cancel stops it: no ring, no partial file, not stored as downloaded.
        void CancelTheSlowTransfer(Action cancel)
        {
            // The file appearing marks the start of the transfer, so the cancel that follows has a
            // partial file to clean up.
            WaitUntil(() => File.Exists(VideoFile(SlowVideo)), "the slow transfer to start");
            cancel();
            NotSee("progress ring");
            WaitUntil(() => !File.Exists(VideoFile(SlowVideo)), "the partial file to go");
            // NotEqual rather than Equal "false" accepts either an unchanged or a reset value, so
            // long as the video is not marked downloaded.
            Assert.NotEqual("true", Row(SlowVideo));
        }

        [Fact]
        public void DownloadsOneVideoFromTheMenuAndTheDetailPageAndKeepsItAfterARestart()
        {
            SignIn();
            // With no network the download is refused outright; on cellular the app asks about
            // WiFi, and answering No must leave no ring and no file.
            Network("none");
            Phone.Tap(Menu);
            Phone.Answer("Download");
            See("No Internet Access");
            Phone.Answer("OK");
            Network("cellular");
            Phone.Tap(Menu);
            Phone.Answer("Download");
            See("No WiFi detected");
            Phone.Answer("No");
            NotSee("progress ring");
            Assert.False(File.Exists(VideoFile("valve-inspection")));
            Phone.Tap(Menu);
            Phone.Answer("Download");
            Phone.Answer("Yes");
            WaitUntil(() => Row("valve-inspection") == "true", "the menu's download");
            // 409600 is 400 × 1024 bytes, the full size expected, so a truncated transfer fails
            // here; valve-removal below expects 800 × 1024.
            Assert.Equal(409600, new FileInfo(VideoFile("valve-inspection")).Length);

            Phone.Tap("Removing and Installing Valves");
            Phone.Tap("Download");
            Phone.Answer("Yes");
            See("On Device");
            Assert.Equal("true", Row("valve-removal"));
            Assert.Equal(819200, new FileInfo(VideoFile("valve-removal")).Length);

            // Going offline before the restart shows that the downloaded state comes back from
            // what was stored, not from the portal.
            Network("none");
            Phone.Restart();
            See("Show Downloaded", 20);
            // the list item after its menu button shows the finished icon
            var items = Phone.Items().ToList();
            // The offsets assume this layout: the menu button sits three items after the video's
            // title and the status icon sits right after it.
            int menu = items.FindIndex(i => i.Kind == "tap" && i.Text == "Inspecting Compressor Valves") + 3;
            Assert.Equal(Menu, items[menu].Text);
            Assert.Equal("<E95A>", items[menu + 1].Text);
            Phone.Tap("Removing and Installing Valves");
            See("On Device");
            See("video player: paused");
            // The player's source is the local file path, so playback uses the downloaded copy.
            Assert.Equal(VideoFile("valve-removal"), ((VideoPlayerView)Phone.Find("video player").Element).source);
        }

        [Fact]
        public void RemovesOnlyWhenConfirmedAndCancelsADownloadInProgress()
        {
            SignIn();
            Phone.Tap(Menu);
            Phone.Answer("Download");
            WaitUntil(() => Row("valve-inspection") == "true", "the download");
            Phone.Tap(Menu);
            Phone.Answer("Remove");
            See("Are You Sure");
            // Answering No to the confirmation must leave the file in place.
            Phone.Answer("No");
            Assert.True(File.Exists(VideoFile("valve-inspection")));
            Phone.Tap(Menu);
            Phone.Answer("Remove");
            Phone.Answer("Yes");
            Assert.False(File.Exists(VideoFile("valve-inspection")));
            // Removal sets the column back to "false", so the video's row stays in the table.
            Assert.Equal("false", Row("valve-inspection"));

            Phone.Tap(Menu, 3); // the slow video, second in "Lubrication Basics"
            Phone.Answer("Download");
            See("progress ring");
            CancelTheSlowTransfer(() =>
            {
                Phone.Tap(Menu, 3);
                Phone.Answer("Cancel Download");
            });
        }

        [Fact]
        public void SeriesCardDownloadsAllCancelsAllAndRemovesAll()
        {
            SignIn();
            Phone.Tap("Download All", 2); // "Lubrication Basics", with the slow video
            See("Cancel All");
            CancelTheSlowTransfer(() =>
            {
                Phone.Tap("Cancel All");
                // Runs inside the cancel action, before the shared checks on the ring, the partial
                // file and the stored value.
                NotSee("Cancel All");
            });

            Phone.Tap("Download All"); // "Valve Maintenance"
            See("Remove All", 20);
            var keys = new[] { "valve-inspection", "valve-removal", "valve-seats" };
            // Each of the series' three videos must be both on disk and marked downloaded.
            Assert.All(keys, k => Assert.True(File.Exists(VideoFile(k)) && Row(k) == "true", k));
            Phone.Tap("Remove All");
            Phone.Answer("Yes");
            NotSee("Remove All");
            Assert.All(keys, k => Assert.False(File.Exists(VideoFile(k)) || Row(k) == "true", k));
        }

        [Fact]
        public void MoreThanFiveDownloadsWaitTheirTurn()
        {
            SignIn();
            // Four videos from the app's list plus the three made below gives the seven asserted.
            var videos = Phone.Run(() => VideoStore.VideoData.Videos.Where(v => v.key != SlowVideo).ToList());
            videos.Add(new VideoModel { id = 107, key = "startup-checklist" });
            videos.Add(new VideoModel { id = 201, key = "empaquetadura-inspeccion" });
            videos.Add(new VideoModel { id = 202, key = "empaquetadura-anillos" });
            Assert.Equal(7, videos.Count);
            var running = new HashSet<VideoModel>();
            int most = 0;
            Phone.Run(() =>
            {
                foreach (var video in videos)
                {
                    // The handlers are attached before AddToQueue so that the first change is
                    // caught. A video counts as running only once it reports progress above zero,
                    // so a video that is flagged as downloading but not yet transferring is not
                    // counted. most keeps the peak count.
                    video.PropertyChanged += (sender, e) =>
                    {
                        if (video.IsDownloading && video.DownloadProgress > 0)
                            running.Add(video);
                        else if (!video.IsDownloading)
                            running.Remove(video);
                        most = Math.Max(most, running.Count);
                    };
                    VideoDownloadManager.Instance.AddToQueue(video);
                }
            });
            // 40 is passed here instead of the default, since seven transfers run.
            WaitUntil(() => Phone.Run(() => videos.All(v => v.IsDownloaded && !v.IsDownloading)), "all seven downloads", 40);
            Assert.All(videos, v => Assert.True(File.Exists(VideoFile(v.key)), v.key));
            // Five is the largest number of transfers that may run at once.
            Assert.True(most <= 5, most + " at once");
        }

        [Fact]
        public void AFailedDownloadIsReportedOnceTheOthersHaveFinished()
        {
            SignIn();
            var videos = Phone.Run(() => VideoStore.VideoData.Videos.Where(v => v.key == "valve-inspection" || v.key == "frame-oil-check").ToList());
            // the portal knows no such key, and the link is not signed
            var unknown = new VideoModel { id = 999, key = "no-such-video", sourceUrl = Portal.Url + "files/no-such-video.mp4?width=640&sig=none" };
            Phone.Run(() =>
            {
                // The unknown video is queued between the two good ones, so it fails with work
                // still queued behind it.
                VideoDownloadManager.Instance.AddToQueue(videos[0]);
                VideoDownloadManager.Instance.AddToQueue(unknown);
                VideoDownloadManager.Instance.AddToQueue(videos[1]);
            });
            See("Download Failed", 20);
            // By the time the dialog shows, both good videos are stored, so the report waits for
            // the rest of the queue.
            Assert.All(videos, v => Assert.True(File.Exists(VideoFile(v.key)) && Row(v.key) == "true", v.key));
            // The failed video must end neither downloading nor downloaded.
            Assert.False(unknown.IsDownloading || unknown.IsDownloaded);
            Assert.False(File.Exists(VideoFile(unknown.key)));
            Phone.Answer("OK");
            NotSee("Download Failed");
        }

        [Fact]
        public void DetailPageOffersTheDownloadAgainAfterItFailed()
        {
            SignIn();
            // Changes the key in the app's in-memory list to one the portal does not know, so both
            // playback and download fail for this video.
            Phone.Run(() => VideoStore.VideoData.Videos.First(v => v.key == "valve-removal").key = "no-such-video");
            Phone.Tap("Removing and Installing Valves");
            See("Video Unavailable");
            Phone.Answer("OK");
            Phone.Tap("Download");
            See("Download Failed", 20);
            Phone.Answer("OK");
            // After the failure the page offers Download again, with no ring left spinning.
            See("Download");
            NotSee("progress ring");
        }
    }
}
