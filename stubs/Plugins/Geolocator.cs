// Stand-in for Plugin.Geolocator: answers the device's GPS fix, set by the device, after the
// time a fix takes; no fix when the GPS is off or the timeout is shorter.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(string message) : base(message) { }
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public class GeolocatorImplementation
    {
        public double DesiredAccuracy { get; set; }

        // The fix the device reports; null while the GPS is off.
        public Position Fix { get; set; }

        // A fix takes this long to come; a shorter timeout ends without one.
        static readonly TimeSpan FixTime = TimeSpan.FromMilliseconds(100);

        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var fix = Fix;
            if (fix == null)
                throw new GeolocationException("Location is unavailable");
            if (timeout < FixTime)
            {
                await Task.Delay(timeout.Value);
                throw new TaskCanceledException("No fix within the timeout");
            }
            await Task.Delay(FixTime);
            return new Position { Latitude = fix.Latitude, Longitude = fix.Longitude };
        }
    }

    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; set; } = new GeolocatorImplementation();
    }
}
