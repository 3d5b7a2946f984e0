using System;
using System.IO;
using SQLite;
using TaxiApp.Droid;
using TaxiApp.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLite_Android))]
namespace TaxiApp.Droid
{
    /// <summary>
    /// Opens the app's databases in its private data folder.
    /// </summary>
    public class SQLite_Android : ISQLite
    {
        public SQLiteConnection GetConnection(string fileName)
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return new SQLiteConnection(Path.Combine(documentsPath, fileName));
        }
    }
}
