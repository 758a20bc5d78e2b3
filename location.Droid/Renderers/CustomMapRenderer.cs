/*
 * Draws a route on the Android map behind `CustomMap`. When a new element is attached, the
 * renderer stores a reference to its `RouteCoordinates` list and requests the native map. Once the
 * map is ready, it joins those points into one polyline in a fixed colour. The list must be set
 * before `OnMapReady` runs. The line is built only once, so positions added later are not drawn.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using location.Custom_render;
using location.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer))]
namespace location.Droid.Renderers
{
    public class CustomMapRenderer : MapRenderer
    {
        List<Position> routeCoordinates;

        public CustomMapRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var formsMap = (CustomMap)e.NewElement;
                routeCoordinates = formsMap.RouteCoordinates;

                // Requests the native GoogleMap asynchronously with this renderer as the callback,
                // which leads to `OnMapReady` running with `routeCoordinates` already set.
                Control.GetMapAsync(this);
            }
        }

        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            PolylineOptions polylineOptions = new PolylineOptions();
            polylineOptions.InvokeColor(0x66E31C5C);

            // Points are added in list order, so the polyline joins each position to the next one;
            // a single position draws no visible segment.
            foreach (var position in routeCoordinates)
            {
                polylineOptions.Add(new LatLng(position.Latitude, position.Longitude));
            }

            NativeMap.AddPolyline(polylineOptions);
        }
    }
}
