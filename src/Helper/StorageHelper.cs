using SelneRix.Contracts;
using Xamarin.Forms;

namespace SelneRix.Helper
{
    /// <summary>
    /// StorageHelper is used to get the DB path through the implemented
    /// FileAccessHelper. 
    /// </summary>
    public static class StorageHelper
    {
        public static string GetLocalDBPath()
        {
            // Throws NullReferenceException if no IFileAccessHelper is registered, since
            // DependencyService.Get then returns null.
            var localDBPath = DependencyService.Get<IFileAccessHelper>().GetLocalFilePath(App.DBName);
            return localDBPath;
        }
    }
}
