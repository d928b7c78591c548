using SQLite;

namespace SelneRix.Contracts
{
    /// <summary>
    /// ISQLite interface is implemented per platform to provide a database connection.
    /// </summary>
    public interface ISQLite
    {
        /// <summary>
        /// Returns a synchronous sqlite-net SQLiteConnection rather than the async connection type.
        /// </summary>
        SQLiteConnection GetConnection();
    }
}
