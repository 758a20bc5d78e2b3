/*
 * Declares asynchronous image stream retrieval and a string-returning img method.
 */
using System.IO;
using System.Threading.Tasks;

namespace location.Interface
{
    public interface IMediaService
    {
        Task<Stream> GetImageStreamAsync();
        string img();
    }
}
