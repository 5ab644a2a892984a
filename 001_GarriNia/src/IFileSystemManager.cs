/*
 * Contract for downloading, cancelling and deleting video files, raising an event when a download
 * fails.
 */
using System;
namespace GarriNia
{
    public interface IFileSystemManager
    {
        void DownloadFile(Uri url, VideoModel video);
        void DeleteVideo(VideoModel v);
        void CancelDownload(VideoModel video);

        event EventHandler DownloadFailedEvent;
    }
}
