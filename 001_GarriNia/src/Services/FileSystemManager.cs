/*
 * Downloads a video to Personal/Videos/<key>.mp4 in 32 KB chunks, posting progress to the
 * VideoModel on the main thread. On success it points the video's sourceUrl at the file, saves it
 * through VideoStore and raises its download-complete trigger. transfers maps each video key to
 * its running download's cancellation source so CancelDownload can stop it. The caller must set
 * IsDownloading before calling DownloadFile, which otherwise returns at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xamarin.Forms;
using GarriNia.Services;

[assembly: Dependency(typeof(FileSystemManager))]
namespace GarriNia.Services
{
    public class FileSystemManager : IFileSystemManager
    {
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Locked on every access, since download continuations and CancelDownload may run on
        /// different threads.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> transfers = new Dictionary<string, CancellationTokenSource>();

        public event EventHandler DownloadFailedEvent;

        private static string GetVideoPath(VideoModel video)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Videos", video.key + ".mp4");
        }

        public async void DownloadFile(Uri url, VideoModel video)
        {
            //cancelled while its link was still being fetched
            if (!video.IsDownloading)
                return;

            var path = GetVideoPath(video);
            var cancel = new CancellationTokenSource();
            lock (transfers)
                transfers[video.key] = cancel;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    // A non-success status throws here and is handled as a failure below.
                    response.EnsureSuccessStatusCode();
                    // Without a Content-Length header, total is 0 and progress stays 0 until
                    // completion. With 10,000,000 bytes, 2,500,000 received gives 0.25.
                    long total = response.Content.Headers.ContentLength ?? 0;
                    long received = 0;
                    var buffer = new byte[32 * 1024];
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = File.Create(path))
                    {
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read, cancel.Token);
                            received += read;
                            float progress = total > 0 ? (float)received / total : 0;
                            // The check keeps progress posted before a cancel from overwriting the
                            // 0 that CancelDownload set.
                            Device.BeginInvokeOnMainThread(() => { if (video.IsDownloading) video.DownloadProgress = progress; });
                        }
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    video.IsDownloading = false;
                    video.IsDownloaded = true;
                    video.sourceUrl = path;
                    video.DownloadProgress = 1;
                    VideoStore.SaveVideo(video);
                    video.TriggerDownloadComplete();
                });
            }
            catch (Exception)
            {
                // A failed or cancelled transfer leaves no partial file. A cancel raises no
                // failure event, since CancelDownload has already reset the video and triggered
                // completion.
                File.Delete(path);
                if (!cancel.IsCancellationRequested)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        video.IsDownloading = false;
                        if (DownloadFailedEvent != null)
                            DownloadFailedEvent(video, EventArgs.Empty);
                    });
                }
            }
            finally
            {
                lock (transfers)
                    transfers.Remove(video.key);
            }
        }

        public void CancelDownload(VideoModel video)
        {
            lock (transfers)
            {
                CancellationTokenSource cancel;
                if (transfers.TryGetValue(video.key, out cancel))
                    cancel.Cancel();
            }
            video.IsDownloading = false;
            video.DownloadProgress = 0;
            //the download manager's queue moves on as after a finished download
            video.TriggerDownloadComplete();
        }

        public void DeleteVideo(VideoModel v)
        {
            // File.Delete doesn't throw when the file is already gone, so this also clears the
            // flags of a video that has no file.
            File.Delete(GetVideoPath(v));
            v.IsDownloaded = false;
            v.DownloadProgress = 0;
            VideoStore.SaveVideo(v);
        }
    }
}
