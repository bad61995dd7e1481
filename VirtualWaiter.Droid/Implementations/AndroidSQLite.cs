/*
 * Supplies ISQLite through the dependency service by opening a SQLite database file, named by
 * DatabaseHelper.DbFileName, in the app's personal folder.
 */
using System;
using System.IO;
using SQLite;
using VirtualWaiter.Droid.Implementations;
using VirtualWaiter.Helpers;
using VirtualWaiter.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidSQLite))]
namespace VirtualWaiter.Droid.Implementations
{
    public class AndroidSQLite : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = Path.Combine(documentsPath, DatabaseHelper.DbFileName);
            // Each call opens a new connection, so closing it is up to the caller; true stores
            // DateTime values as ticks.
            return new SQLiteConnection(path, true);
        }
    }
}
