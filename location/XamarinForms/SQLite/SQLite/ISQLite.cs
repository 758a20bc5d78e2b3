/*
 * Declares one method that returns an SQLite connection to its callers.
 */
using SQLite;


namespace XamarinForms.SQLite.SQLite
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
