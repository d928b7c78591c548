/*
 * Opens one SQLite database at the path from StorageHelper and creates the category, township,
 * division, business, business-category and last-update tables. Initialize must run before
 * Instance, which throws otherwise. Calling Initialize again disposes the old connection and
 * builds a new instance.
 */
using SelneRix.Model;
using SelneRix.Helper;
using SQLite;
using System;

namespace SelneRix.Repositories
{
    public class BaseRepository
    {
        static BaseRepository instance;
        protected SQLiteAsyncConnection conn;
                
        public string StatusMessage { get; set; }

        public string dbFileName = StorageHelper.GetLocalDBPath();

        public BaseRepository()
        {
            conn = new SQLiteAsyncConnection(dbFileName);
            // Wait blocks the constructor until each table exists; CreateTableAsync keeps the rows
            // of a table that already exists.
            conn.CreateTableAsync<Categories>().Wait();
            conn.CreateTableAsync<Townships>().Wait();
            conn.CreateTableAsync<Divisions>().Wait();

            conn.CreateTableAsync<Businesses>().Wait();
            conn.CreateTableAsync<BusinessCategory>().Wait();
            conn.CreateTableAsync<LastUpdatedDate>().Wait();
        }
        public static void Initialize()
        {
            if (instance != null)
            {
                instance.conn.GetConnection().Dispose();
            }

            instance = new BaseRepository();
        }

        public static BaseRepository Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new Exception("You must call Initialize before retrieving the singleton for the BaseRepository.");
                }

                return instance;
            }
        }
    }
}
