// Stand-in for FFImageLoading.Forms: an Image with a list of transformations.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading
{
    public static class ImageService
    {
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public List<FFImageLoading.Work.ITransformation> Transformations { get; set; } = new List<FFImageLoading.Work.ITransformation>();
    }
}
