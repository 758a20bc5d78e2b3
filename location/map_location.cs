using System;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace location
{
    /// <summary>
    /// Map centred on the user's own position.
    /// </summary>
    public class map_location : ContentPage
    {
        readonly Map map = new Map { IsShowingUser = true, MapType = MapType.Street };

        public map_location()
        {
            Title = "My Location";
            Content = map;
            Appearing += Map_location_Appearing;
        }

        private async void Map_location_Appearing(object sender, EventArgs e)
        {
            try
            {
                var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMeters(500)));
            }
            catch (Exception)
            {
                await DisplayAlert("Notification", "enable to get your location please turn it on", "OK");
            }
        }
    }
}
