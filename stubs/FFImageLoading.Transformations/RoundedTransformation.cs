// Stand-in for FFImageLoading.Transformations: the rounded-corner transformation.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : ITransformation
    {
        public double Radius { get; set; }
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }

        public string Key { get { return "Rounded" + Radius + "," + BorderSize + "," + BorderHexColor; } }
    }
}
