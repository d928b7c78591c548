namespace SelneRix.Contracts
{
    /// <summary>
    /// IFileAccessHelper interface is implemented per platform to
    /// resolve the local path of a file.
    /// </summary>
    public interface IFileAccessHelper
    {
        /// <summary>
        /// Maps a bare file name to a full path; StorageHelper passes App.DBName here.
        /// </summary>
        string GetLocalFilePath(string filename);
    }
}
