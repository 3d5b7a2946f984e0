using SQLite;

namespace TaxiApp.Interfaces
{
    /// <summary>
    /// Implemented by the platform head: opens a database file in the app's data folder.
    /// </summary>
    public interface ISQLite
    {
        SQLiteConnection GetConnection(string fileName);
    }
}
