using System;
using System.IO;
using SQLite;
using Xamarin.Forms;
using XamarinForms.SQLite.SQLite;

[assembly: Dependency(typeof(XamarinForms.SQLite.Droid.SQLite.SQLite_Android))]
namespace XamarinForms.SQLite.Droid.SQLite
{
    /// <summary>
    /// The app's database, a file in the app's personal folder.
    /// </summary>
    public class SQLite_Android : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "location.db3");
            return new SQLiteConnection(path);
        }
    }
}
