using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace location.Custom_render
{
    /// <summary>
    /// Map whose route line the platform renderer draws through RouteCoordinates.
    /// </summary>
    public class CustomMap : Map
    {
        public List<Position> RouteCoordinates { get; set; } = new List<Position>();
    }

    public class bg_Entry : Entry
    {
    }

    public class custom_picker : Picker
    {
    }
}
