// Stand-in for Google Maps on Android: the map view hands its map to the callback, and the map
// keeps the polylines drawn on it.
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class PolylineOptions : Java.Lang.Object
    {
        public List<LatLng> Points { get; } = new List<LatLng>();
        public int Color { get; private set; }

        public PolylineOptions InvokeColor(int color) { Color = color; return this; }
        public PolylineOptions Add(LatLng point) { Points.Add(point); return this; }
    }

    public class Polyline : Java.Lang.Object
    {
        public Polyline(PolylineOptions options) { Points = new List<LatLng>(options.Points); Color = options.Color; }
        public IList<LatLng> Points { get; }
        public int Color { get; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class GoogleMap : Java.Lang.Object
    {
        public List<Polyline> Polylines { get; } = new List<Polyline>();

        public Polyline AddPolyline(PolylineOptions options)
        {
            var line = new Polyline(options);
            Polylines.Add(line);
            return line;
        }
    }

    public class MapView : Android.Views.View
    {
        public MapView(Context context) : base(context) { }

        // The map this view draws.
        public GoogleMap Map { get; } = new GoogleMap();

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => callback.OnMapReady(Map));
        }
    }
}
