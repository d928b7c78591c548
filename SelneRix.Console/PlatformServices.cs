/*
 * Supplies the console host's versions of four app contracts and registers each with an assembly
 * Dependency attribute so DependencyService can find it by interface: a database path under local
 * application data that is created and seeded on first use, the assembly version, the app folder
 * as a base URL, and a dialer that reports the number and answers true.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SelneRix.Console;
using SelneRix.Contracts;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileAccessHelper))]
[assembly: Dependency(typeof(AppVersionProvider))]
[assembly: Dependency(typeof(BaseUrl))]
[assembly: Dependency(typeof(Dialer))]

namespace SelneRix.Console
{
    public class FileAccessHelper : IFileAccessHelper
    {
        // A path under LocalApplicationData/SelneRix; the database starts from the seed SQL that ships here.
        public string GetLocalFilePath(string filename)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelneRix");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, filename);
            // Seeding happens only when the file is missing; the seed is split at a semicolon
            // followed by a newline, and blank pieces are skipped.
            if (!File.Exists(path))
            {
                using var db = new SQLiteConnection(path);
                var seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.sql"));
                foreach (var statement in seed.Split(";\n"))
                    if (statement.Trim().Length > 0) db.Execute(statement);
            }
            return path;
        }
    }

    public class AppVersionProvider : IAppVersionProvider
    {
        public string AppVersion => typeof(AppVersionProvider).Assembly.GetName().Version.ToString();
    }

    public class BaseUrl : IBaseUrl
    {
        public string Get() => new Uri(AppContext.BaseDirectory).AbsoluteUri;
    }

    // A phone call is a device's work: the stand-in prints the number it would dial.
    public class Dialer : IDialer
    {
        public Task<bool> DialAsync(string number)
        {
            Platform.Report("DIAL: " + number);
            return Task.FromResult(true);
        }
    }
}
