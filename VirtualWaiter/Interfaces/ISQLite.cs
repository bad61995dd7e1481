/*
 * Declares a contract for implementations to supply an open SQLite connection.
 */
using SQLite;

namespace VirtualWaiter.Interfaces
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
