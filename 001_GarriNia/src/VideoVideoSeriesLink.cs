/*
 * SQLite row linking a media item to a media series by ID.
 */
namespace GarriNia
{
    public class VideoVideoSeriesLink
    {
        [SQLite.Column("MediaID")]
        public uint MediaId { get; set; }

        [SQLite.Column("MediaSeriesId")]
        public uint MediaSeriesId { get; set; }

    }
}
