// Stand-in for the company's video portal web API: the users, series and videos read from portal-data.json.
using System.Text.Json;

namespace VideoPortal
{
    public class PortalData
    {
        public List<PortalUser> Users { get; set; } = new List<PortalUser>();
        public List<VideoSeriesModel> Series { get; set; } = new List<VideoSeriesModel>();
        public List<PortalVideo> Videos { get; set; } = new List<PortalVideo>();

        public static PortalData Load(string path)
        {
            var options = new JsonSerializerOptions
            {
                ReadCommentHandling = JsonCommentHandling.Skip
            };
            return JsonSerializer.Deserialize<PortalData>(File.ReadAllText(path), options);
        }
    }

    public class PortalUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class VideoSeriesModel
    {
        public string MediaSeriesKey { get; set; }
        public uint MediaSeriesId { get; set; }
        public uint MediaSeriesLanguage { get; set; }
        public string MediaSeriesName { get; set; }
        public int MediaSeriesPriorityPosition { get; set; }
        public List<uint> MediaSeriesVideoIds { get; set; } = new List<uint>();
    }

    // The fields the app receives, named as the app's model names them.
    public class VideoModel
    {
        public int id { get; set; }
        public int sequenceNumber { get; set; }
        public int views { get; set; }
        public float durationSeconds { get; set; }
        public string key { get; set; }
        public string link { get; set; }
        public string sourceUrl { get; set; }
        public string tags { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string dateString { get; set; }
        public string updateDateString { get; set; }
        public string expiresDateString { get; set; }
        public string image { get; set; }
    }

    // The portal's own fields, which are not sent.
    public class PortalVideo : VideoModel
    {
        public uint language { get; set; }
        public int fileSize { get; set; }
        public int chunkPauseMs { get; set; } = 10;
    }
}
