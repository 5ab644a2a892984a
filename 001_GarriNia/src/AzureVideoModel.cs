/*
 * Data models for training videos and video series, mapped to SQLite columns and serialized as
 * JSON. TrainingVideoSeriesResponseData groups videos, series and orphaned videos. VideoModel adds
 * derived members that are not stored, plus change notification, so bindings can follow download
 * state and progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Xamarin.Forms;

namespace GarriNia
{
    public class TrainingVideoSeriesResponseData
    {
        public List<VideoModel> Videos { get; set; }
        public List<VideoSeriesModel> Series { get; set; }
        public List<VideoModel> OrphanedVideos { get; set; }

        /// <summary>
        /// All three lists start empty, so consumers can iterate them without null checks unless a
        /// caller replaces one with null.
        /// </summary>
        public TrainingVideoSeriesResponseData()
        {
            Videos = new List<VideoModel>();
            Series = new List<VideoSeriesModel>();
            OrphanedVideos = new List<VideoModel>();
        }
    }

    // Model representation of a training video series
    public class VideoSeriesModel
    {
        [SQLite.Column("MediaSeriesKey")]
        public string MediaSeriesKey { get; set; }
        [SQLite.Column("MediaSeriesId")]
        public uint MediaSeriesId { get; set; }
        [SQLite.Column("MediaSeriesLanguage")]
        public uint MediaSeriesLanguage { get; set; }
        [SQLite.Column("MediaSeriesName")]
        public string MediaSeriesName { get; set; }
        [SQLite.Column("MediaSeriesPriorityPosition")]
        public int MediaSeriesPriorityPosition { get; set; }

        public List<uint> MediaSeriesVideoIds { get; set; }

        /// <summary>
        /// Starts the video id list empty and the priority position at 9999 whenever no value is
        /// assigned.
        /// </summary>
        public VideoSeriesModel()
        {
            MediaSeriesVideoIds = new List<uint>();
            MediaSeriesPriorityPosition = 9999;
        }
    }

    // Model representation of a training video
    public class VideoModel : INotifyPropertyChanged
    {
        [SQLite.Column("MediaId")]
        public int id { get; set; }
        [SQLite.Column("MediaSequenceNumber")]
        public int sequenceNumber { get; set; }
        [SQLite.Column("MediaViews")]
        public int views { get; set; }
        [SQLite.Column("MediaDurationSeconds")]
        public float durationSeconds { get; set; }
        [SQLite.Column("MediaKey")]
        public string key { get; set; }
        [SQLite.Column("MediaLink")]
        public string link { get; set; }
        [SQLite.Column("MediaSourceURL")]
        public string sourceUrl { get; set; }
        [SQLite.Column("MediaTags")]
        public string tags { get; set; }
        [SQLite.Column("MediaTitle")]
        public string title { get; set; }
        [SQLite.Column("MediaDescription")]
        public string description { get; set; }
        [SQLite.Column("MediaDate")]
        public string dateString { get; set; }
        [SQLite.Column("MediaUpdateDate")]
        public string updateDateString { get; set; }
        [SQLite.Column("MediaExpireDate")]
        public string expiresDateString { get; set; }
        [SQLite.Column("MediaImage")]
        public string image { get; set; }
        [SQLite.Column("IsDownloaded")]
        public bool IsDownloaded { get; set; }

        [SQLite.Ignore, Newtonsoft.Json.JsonIgnore]
        public DateTime expiresDate
        {
            get
            {
                DateTime date;
                // Parses with the invariant culture. A null, empty or unparsable string gives
                // DateTime.MaxValue, which compares as later than any real date.
                if (DateTime.TryParse(expiresDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return date;
                return DateTime.MaxValue;
            }
        }

        private ImageSource _imageSrc;
        [SQLite.Ignore, Newtonsoft.Json.JsonIgnore]
        public ImageSource imageSrc
        {
            // A source that was set explicitly wins. Otherwise every read builds a new ImageSource
            // from image, or returns null when image is null or empty; a malformed image string
            // makes the Uri constructor throw.
            get { return _imageSrc ?? (string.IsNullOrEmpty(image) ? null : ImageSource.FromUri(new Uri(image))); }
            set { _imageSrc = value; }
        }

        private bool _isDownloading;
        [SQLite.Ignore, Newtonsoft.Json.JsonIgnore]
        public bool IsDownloading
        {
            get { return _isDownloading; }
            // Raises PropertyChanged so bound views update. IsDownloaded raises no notification,
            // so a view bound to DownloadProgress refreshes only when this property or
            // DownloadProgress is set.
            set { _isDownloading = value; OnPropertyChanged(nameof(IsDownloading)); }
        }

        private float _downloadProgress;
        // a downloaded video reports its download complete
        [SQLite.Ignore, Newtonsoft.Json.JsonIgnore]
        public float DownloadProgress
        {
            // Reports 1 whenever IsDownloaded is true and IsDownloading is false, hiding the
            // stored value. For example, a stored 0.4 reads as 1 once the video is downloaded and
            // no download is running.
            get { return IsDownloaded && !IsDownloading ? 1 : _downloadProgress; }
            set { _downloadProgress = value; OnPropertyChanged(nameof(DownloadProgress)); }
        }

        public event EventHandler DownloadComplete;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Lets download code raise DownloadComplete from outside the class; it does nothing when
        /// there are no subscribers.
        /// </summary>
        public void TriggerDownloadComplete()
        {
            if (DownloadComplete != null)
                DownloadComplete(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
