using System.Collections.Generic;

namespace GarriNia
{
    public class TrainingVideoSeriesResponseData
    {
        public List<VideoModel> Videos { get; set; }
        public List<VideoSeriesModel> Series { get; set; }
        public List<VideoModel> OrphanedVideos { get; set; }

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

        public VideoSeriesModel()
        {
            MediaSeriesVideoIds = new List<uint>();
            MediaSeriesPriorityPosition = 9999;
        }
    }
}
