// Stand-in for Plugin.Connectivity: the device's network state, set by the device.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : Abstractions.IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; set; } = new ConnectivityImplementation();
    }
}
