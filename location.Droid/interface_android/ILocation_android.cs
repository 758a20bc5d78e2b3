/*
 * Declares a location source: `ObtainMyLocation` starts a lookup, and `locationObtained` delivers
 * latitude and longitude.
 */
using System;

namespace location.Droid.interface_android
{
    public interface ILocation_android
    {
        void ObtainMyLocation();
        event EventHandler<ILocationEventArgs> locationObtained;
    }

    public interface ILocationEventArgs
    {
        double lat { get; set; }
        double lng { get; set; }
    }
}
