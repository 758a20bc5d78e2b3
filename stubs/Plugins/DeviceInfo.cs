// Stand-in for Plugin.DeviceInfo: the stand-in device's identity.
using System;

namespace Plugin.DeviceInfo
{
    public class DeviceInfoImplementation
    {
        public string Id { get { return Environment.MachineName; } }
        public string Manufacturer { get { return "Stand-in"; } }
        public string Model { get { return "AndroidHost"; } }
    }

    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }
}
