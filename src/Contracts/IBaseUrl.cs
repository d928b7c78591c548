/*
 * Contract with one method, Get, which returns a base address string.
 */
namespace SelneRix.Contracts
{
    public interface IBaseUrl
    {
        string Get();
    }
}
