/*
 * Contract to dial a number asynchronously, completing with a boolean result.
 */
using System.Threading.Tasks;

namespace SelneRix.Contracts
{
    public interface IDialer
    {
        Task<bool> DialAsync(string number);
    }
}
