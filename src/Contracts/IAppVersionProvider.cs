/*
 * Contract for supplying the app's version as a read-only string.
 */
namespace SelneRix.Contracts
{
    public interface IAppVersionProvider
    {
        string AppVersion { get; }
    }
}
