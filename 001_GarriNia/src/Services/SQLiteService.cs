/*
 * Opens the app's SQLite database in the personal folder and creates its three tables if they are
 * missing: media items, media series, and a link table joining them. ResetConnection deletes the
 * database file and starts again with empty tables.
 */
using System;
using System.IO;
using SQLite;
using Xamarin.Forms;
using GarriNia.Services;

[assembly: Dependency(typeof(SQLiteService))]
namespace GarriNia.Services
{
    public class SQLiteService : ISQLite
    {
        private static string DatabasePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GarriNia.db3"); }
        }

        /// <summary>
        /// Returns a new connection on each call. The CREATE TABLE IF NOT EXISTS statements leave
        /// an existing table as it is, so a column added here reaches only databases made
        /// afterwards, for example after ResetConnection.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
            var conn = new SQLiteConnection(DatabasePath);
            conn.Execute(@"CREATE TABLE IF NOT EXISTS tblMedia (
                            MediaId INTEGER PRIMARY KEY,
                            MediaSequenceNumber INTEGER,
                            MediaViews INTEGER,
                            MediaDurationSeconds REAL,
                            MediaDescription TEXT,
                            MediaKey TEXT,
                            MediaLink TEXT,
                            MediaSourceURL TEXT,
                            MediaTags TEXT,
                            MediaTitle TEXT,
                            MediaDate TEXT,
                            MediaUpdateDate TEXT,
                            MediaExpireDate TEXT,
                            MediaImage TEXT,
                            IsDownloaded TEXT)");
            conn.Execute(@"CREATE TABLE IF NOT EXISTS tblMediaSeries (
                            MediaSeriesId INTEGER PRIMARY KEY,
                            MediaSeriesLanguage INTEGER,
                            MediaSeriesKey TEXT,
                            MediaSeriesName TEXT,
                            MediaSeriesPriorityPosition INTEGER)");
            // The composite key lets one media item belong to several series while storing each
            // pairing only once.
            conn.Execute(@"CREATE TABLE IF NOT EXISTS tblMediaSeriesLink (
                            MediaId INTEGER,
                            MediaSeriesId INTEGER,
                            PRIMARY KEY (MediaId, MediaSeriesId))");
            return conn;
        }

        public SQLiteConnection ResetConnection()
        {
            File.Delete(DatabasePath);
            return GetConnection();
        }
    }
}
