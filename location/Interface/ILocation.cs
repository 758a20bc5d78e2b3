/*
 * Requests the device location; results arrive through locationObtained carrying lat and lng.
 */
using System;
namespace location.Interface
{
    public interface ILocation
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
