/*
 * Contract that supplies a SQLite connection and can replace it with a new one.
 */
using SQLite;

namespace GarriNia
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
        SQLiteConnection ResetConnection();
    }
}
