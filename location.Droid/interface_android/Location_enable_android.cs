using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using location.Interface;
using Xamarin.Forms;

[assembly: Dependency(typeof(location.Droid.interface_android.Location_enable_android))]
namespace location.Droid.interface_android
{
    /// <summary>
    /// "success" when the GPS provider is on.
    /// </summary>
    public class Location_enable_android : ILocation_enable
    {
        public Task<string> loc()
        {
            var manager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
            return Task.FromResult(manager.IsProviderEnabled(LocationManager.GpsProvider) ? "success" : "error");
        }
    }
}
