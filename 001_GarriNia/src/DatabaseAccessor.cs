/*
 * Stores video and series data in the local SQLite tables tblMedia, tblMediaSeries and
 * tblMediaSeriesLink, and reads it back. DumpVideoData upserts every video, wipes the series and
 * link tables, then rebuilds them from the incoming series. GetVideoData reads back only videos
 * that appear in some link row, plus all series with their video ids. Each statement opens its own
 * connection from the ISQLite dependency service. Every failure is rethrown as a plain Exception
 * carrying only the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using GarriNia;

namespace GarriNia
{
    public class DatabaseAccessor
    {
        public DatabaseAccessor()
        {
        }

        /// <summary>
        /// Media rows are upserted rather than cleared, so videos missing from this response stay
        /// in tblMedia. The series and link tables are emptied only after all videos are saved,
        /// then refilled series by series. If a step fails, the writes before it stay in place.
        /// </summary>
        public void DumpVideoData(TrainingVideoSeriesResponseData data)
        {
            try
            {
                foreach (VideoModel v in data.Videos)
                {
                    SaveVideo(v);
                }

                // Orphaned videos are saved but have no link rows, so GetVideos will not return
                // them unless a series lists them.
                foreach( VideoModel v in data.OrphanedVideos)
                {
                    SaveVideo(v);
                }

                ClearSeriesAndLinkTables();

                foreach (VideoSeriesModel vm in data.Series)
                {
                    SaveSeries(vm);
                    SaveVideoSeriesLinks(vm);
                }

            }catch(Exception e)
            {
                throw new Exception(e.Message);
            }
            
        }

        /// <summary>
        /// OrphanedVideos is not filled here; only linked videos and series come back.
        /// </summary>
        public TrainingVideoSeriesResponseData GetVideoData()
        {
            return new TrainingVideoSeriesResponseData { Videos = GetVideos(), Series = GetSeries() };
        }

        private List<VideoModel> GetVideos()
        {
            List<VideoModel> models = new List<VideoModel>();

            using (var conn = DependencyService.Get<ISQLite>().GetConnection())
            {
                try
                {
                    // The IN subquery limits results to media referenced by at least one series
                    // link.
                    models = conn.Query<VideoModel>(@"SELECT MediaId,
                                                              MediaSequenceNumber,
                                                              MediaViews,
                                                              MediaDurationSeconds,
                                                              MediaDescription,
                                                              MediaKey,
                                                              MediaLink,
                                                              MediaSourceURL,
                                                              MediaTags,
                                                              MediaTitle,
                                                              MediaDate,
                                                              MediaUpdateDate,
                                                              MediaExpireDate,
                                                              MediaImage,
                                                              IsDownloaded FROM tblMedia m where m.MediaId IN (SELECT l.MediaId FROM tblMediaSeriesLink l)");

                    foreach (VideoModel m in models)
                    {
                        // IsDownloaded is stored as the text 'true' or 'false' (see SaveVideo), so
                        // it is checked again here by MediaKey. If any row with the same key is
                        // marked 'true', the model is flagged as downloaded.
                        if(conn.Query<VideoModel>("select IsDownloaded from tblmedia where IsDownloaded = 'true' AND MediaKey = ?", m.key).Count>0)
                        {
                            m.IsDownloaded = true;
                        }

                    }
                }catch(Exception e)
                {
                    throw new Exception(e.Message);
                }
            }

            return models;
        }

        private List<VideoSeriesModel> GetSeries()
        {
            List<VideoSeriesModel> models = new List<VideoSeriesModel>();

            using (var conn = DependencyService.Get<ISQLite>().GetConnection())
            {
                try
                {
                    models = conn.Query<VideoSeriesModel>(@"SELECT MediaSeriesId,
                                                              MediaSeriesLanguage,
                                                              MediaSeriesKey,
                                                              MediaSeriesName,
                                                              MediaSeriesPriorityPosition FROM tblMediaSeries");

                    // Each series runs one extra query to collect its video ids from the link
                    // table, appending to MediaSeriesVideoIds in row order.
                    foreach (VideoSeriesModel vm in models)
                    {
                        foreach (VideoVideoSeriesLink link in conn.Query<VideoVideoSeriesLink>("SELECT * FROM tblMediaSeriesLink WHERE MediaSeriesId =" + vm.MediaSeriesId))
                        {
                            vm.MediaSeriesVideoIds.Add(link.MediaId);
                        }
                    }
                }catch(Exception e)
                {
                    throw new Exception(e.Message);
                }
            }

            return models;
        }

        /// <summary>
        /// INSERT OR REPLACE makes this an upsert keyed by the table's primary key. Numeric fields
        /// are written inline, and the eleven text fields go through ? parameters in the exact
        /// order of the arguments passed to Execute.
        /// </summary>
        public void SaveVideo(VideoModel v)
        {
            try
            {
                string statement = "INSERT OR REPLACE INTO tblMedia " +
                    "( MediaId," +
                    "MediaViews, " +
                    "MediaDurationSeconds, " +
                    "MediaKey, " +
                    "MediaLink, " +
                    "MediaSourceURL, " +
                    "MediaTags, " +
                    "MediaTitle," +
                    "MediaDescription, " +
                    "MediaDate, " +
                    "MediaUpdateDate, " +
                    "MediaExpireDate, " +
                    "MediaImage, " +
                    "IsDownloaded, " +
                    "MediaSequenceNumber ) " +
                    "VALUES (" + v.id.ToString() + ","
                    + v.views.ToString()
                    + "," + v.durationSeconds.ToString()
                    + ",?,?,?,?,?,?,?,?,?,?,?, " + v.sequenceNumber.ToString() + ");";

                using (var conn = DependencyService.Get<ISQLite>().GetConnection())
                {
                    conn.Execute(statement,
                        v.key,
                        v.link,
                        v.sourceUrl,
                        v.tags,
                        v.title,
                        v.description,
                        v.dateString,
                        v.updateDateString,
                        v.expiresDateString,
                        v.image,
                        (v.IsDownloaded ? "true" : "false"));
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

        }

        /// <summary>
        /// Only key and name are bound as parameters; id, language and priority are written inline
        /// into the SQL.
        /// </summary>
        private void SaveSeries(VideoSeriesModel vm)
        {
            try
            {
                string statement = "INSERT OR REPLACE INTO tblMediaSeries " +
                    "( MediaSeriesId," +
                    "MediaSeriesLanguage, " +
                    "MediaSeriesKey, " +
                    "MediaSeriesName," +
                    "MediaSeriesPriorityPosition) " +
                    "VALUES (" + vm.MediaSeriesId.ToString() + ","
                    + vm.MediaSeriesLanguage.ToString()
                    + ",?,?,"
                    + vm.MediaSeriesPriorityPosition.ToString() + ");";

                using (var conn = DependencyService.Get<ISQLite>().GetConnection())
                {
                    conn.Execute(statement, vm.MediaSeriesKey, vm.MediaSeriesName);
                }
            }catch(Exception e)
            {
                throw new Exception(e.Message);
            }

        }

        private void SaveVideoSeriesLinks(VideoSeriesModel vm)
        {
            try {
                string statement;

                // Each link row opens its own connection, so a series with 20 videos runs 20
                // separate inserts.
                foreach (uint l in vm.MediaSeriesVideoIds)
                {
                    // The uint-to-int cast is unchecked by default, so an id above int.MaxValue
                    // wraps: 3000000000 becomes -1294967296.
                    int uid = (int)l;
                    statement = "INSERT OR REPLACE INTO tblMediaSeriesLink " +
                    "( MediaId," +
                    "MediaSeriesId) " +
                    "VALUES (" + uid.ToString()
                      + "," + vm.MediaSeriesId.ToString() + ");";

                    using (var conn = DependencyService.Get<ISQLite>().GetConnection())
                    {
                        conn.Execute(statement);
                    }
                }
            }catch(Exception e)
            {
                throw new Exception(e.Message);
            }

        }

        /// <summary>
        /// Removes only the tblMedia row; any link rows for this MediaId remain until the next
        /// DumpVideoData clears them.
        /// </summary>
        public void DeleteVideo(VideoModel v)
        {
            try
            {
                string statement = "DELETE FROM tblMedia WHERE MediaId = " + v.id.ToString();

                using (var conn = DependencyService.Get<ISQLite>().GetConnection())
                {
                    conn.Execute(statement);
                }
            }catch(Exception e)
            {
                throw new Exception(e.Message);
            }

        }

        /// <summary>
        /// Links are deleted before series, each on a separate connection; if the second delete
        /// fails, the link table is already empty.
        /// </summary>
        private void ClearSeriesAndLinkTables()
        {
            try
            {
                string statement = "DELETE FROM tblMediaSeriesLink";

                using (var conn = DependencyService.Get<ISQLite>().GetConnection())
                {
                    conn.Execute(statement);
                }

                statement = "DELETE FROM tblMediaSeries";

                using (var conn = DependencyService.Get<ISQLite>().GetConnection())
                {
                    conn.Execute(statement);
                }

            }catch(Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Series and links are cleared first, then media, leaving all three tables empty.
        /// </summary>
        public void ClearAllTables()
        {
            ClearSeriesAndLinkTables();

            try {

                string statement = "DELETE FROM tblMedia";

                using (var conn = DependencyService.Get<ISQLite>().GetConnection())
                {
                    conn.Execute(statement);
                }
            }catch(Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }
}
