/*
 * Contract named IExist, exposing a single Close_App method with no result.
 */
namespace SelneRix.Contracts
{
    public interface IExist
    {
        void Close_App();
    }
}
