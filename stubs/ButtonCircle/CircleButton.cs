// Stand-in for ButtonCircle: a Button that shows an icon of the icon font by name.
using Xamarin.Forms;

namespace ButtonCircle.FormsPlugin.Abstractions
{
    public class CircleButton : Button
    {
        public string Icon { get; set; }
        public int BorderThickness { get; set; }
    }
}
