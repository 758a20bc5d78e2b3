/*
 * Declares one asynchronous method, loc, that yields a string.
 */
using System.Threading.Tasks;

namespace location.Interface
{
    public interface ILocation_enable
    {
        Task<string> loc();
    }
}
