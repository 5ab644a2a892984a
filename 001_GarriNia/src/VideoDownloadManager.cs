/*
 * Queues videos for download and runs at most five at a time through a platform file-system
 * service. The service is fetched once when the singleton is built. AddToQueue marks a video as
 * downloading and starts it if a slot is free. StartNextDownload moves the head of the queue into
 * the active list, swaps in a secure URL when the source is unreachable, and starts the transfer
 * on a background task. When a video completes or fails, it is removed from the active list on the
 * main thread and the next queued video starts. Once both lists are empty, a failure alert is
 * shown if anything failed, and DownloadComplete is raised.
 */
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarriNia.Helpers;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace GarriNia
{
    public class VideoDownloadManager
    {
        /// <summary>
        /// Created eagerly with the type, so an IFileSystemManager must already be registered with
        /// DependencyService before Instance is first used.
        /// </summary>
        private static readonly VideoDownloadManager instance = new VideoDownloadManager();

        private List<VideoModel> downloadQueue;
        private List<VideoModel> currentlyDownloading;

        public static VideoDownloadManager Instance { get { return instance; } }

        public event EventHandler DownloadFailed;
        public event EventHandler DownloadComplete;

        private IFileSystemManager fileManager;

        /// <summary>
        /// Counts secure-URL lookups that threw as well as failed transfers. It is reset only when
        /// the last download finishes and the alert is shown.
        /// </summary>
        int failedCount;

        private const int MAX_CONCURRENT_DOWNLOADS = 5;

        private VideoDownloadManager()
        {
            failedCount = 0;
            downloadQueue = new List<VideoModel>();
            currentlyDownloading = new List<VideoModel>();
            fileManager = DependencyService.Get<IFileSystemManager>();
            fileManager.DownloadFailedEvent += OnDownloadFailed;
        }

        public void AddToQueue(VideoModel video)
        {
            video.IsDownloading = true;
            video.DownloadProgress = 0;
            downloadQueue.Add(video);

            // Each call starts at most one download. Any further queued videos wait for a
            // completion to start them.
            if (currentlyDownloading.Count < MAX_CONCURRENT_DOWNLOADS)
            {
                StartNextDownload();
            }
        }

        /// <summary>
        /// A queued video is simply dropped and unflagged. An active one is removed from the active
        /// list and the cancellation is passed to the file manager. Neither branch starts another
        /// queued download.
        /// </summary>
        public void CancelDownload(VideoModel video)
        {
            if (downloadQueue.Contains(video))
            {
                downloadQueue.Remove(video);
                video.IsDownloading = false;
            }
            else if (currentlyDownloading.Contains(video))
            {
                currentlyDownloading.Remove(video);
                fileManager.CancelDownload(video);
            }
        }

        private async void StartNextDownload()
        {
            // The guard is checked again because completion handlers call this method even when no
            // slot is free or the queue is empty.
            if (downloadQueue.Count > 0 && currentlyDownloading.Count < MAX_CONCURRENT_DOWNLOADS)
            {
                VideoModel video = downloadQueue[0];
                downloadQueue.RemoveAt(0);
                currentlyDownloading.Add(video);
                video.DownloadComplete += OnVideoDownloadComplete;
                var langCode = CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;
                Analytics.TrackEvent("Download Started", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Video", video.title},
                    { "Language", langCode}
                });

                // If the stored URL cannot be reached, a secure URL is fetched by the video's key.
                // If that fetch throws, the failure is counted but the download is still attempted
                // with the old URL.
                if (!DependencyService.Get<IMediaService>().IsUrlReachable(video.sourceUrl))
                {
                    try
                    {
                        video.sourceUrl = await VideoStore.GetSecureUrl(video.key);
                    }
                    catch (Exception e)
                    {
                        failedCount++;
                    }
                }
                // The task is not awaited. Any exception thrown inside the task, including from
                // building the Uri, is reported as a failure on the main thread. That report frees
                // the slot and also raises DownloadFailed.
                Task.Run(async () =>
                   {
                       try
                       {
                           fileManager.DownloadFile(new Uri(video.sourceUrl), video);
                       }
                       catch (Exception)
                       {
                           Device.BeginInvokeOnMainThread(() =>
                           {
                               video.IsDownloading = false;
                               OnDownloadFailed(video, EventArgs.Empty);
                           });
                       }
                   });
            }
        }

        private void OnVideoDownloadComplete(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                VideoModel video = sender as VideoModel;
                // The handler is removed on each completion, so a video added to the queue again
                // gets exactly one subscription.
                video.DownloadComplete -= OnVideoDownloadComplete;
                currentlyDownloading.Remove(video);

                // The final summary fires only when nothing is active and nothing is waiting.
                // Otherwise the next queued video is started.
                if (currentlyDownloading.Count == 0 && downloadQueue.Count == 0)
                {
                    OnDownloadsComplete();
                }
                else
                {
                    StartNextDownload();
                }
            });
        }

        private void OnDownloadsComplete()
        {
            if (failedCount > 0)
            {
                failedCount = 0;
                Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage.DisplayAlert("Download Failed", "Failed to Download".GetTranslationString(), "OK".GetTranslationString());
                        });
            }

            if (DownloadComplete != null)
                DownloadComplete(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both file-manager failures and task exceptions arrive here. Either way the failure is
        /// counted, DownloadFailed is raised with the video as the sender, and the video is then
        /// handled as completed so its slot frees up. The sender must therefore be a VideoModel.
        /// </summary>
        private void OnDownloadFailed(object sender, EventArgs eventArgs)
        {
            failedCount++;
            if (DownloadFailed != null)
                DownloadFailed(sender, EventArgs.Empty);
            OnVideoDownloadComplete(sender, EventArgs.Empty);
        }
    }
}
