// Stand-in for the Android parts of Plugin.CurrentActivity and Plugin.FirebasePushNotification:
// the device's push token is kept in its storage, and messages are fetched from the push
// stand-in of the server named by LOCATION_SERVER.
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.CurrentActivity
{
    public class CurrentActivityImplementation
    {
        public Activity Activity { get; private set; }

        public void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        public static string Server
        {
            get { return System.Environment.GetEnvironmentVariable("LOCATION_SERVER") ?? "http://127.0.0.1:5080/"; }
        }

        public static void Initialize(Context context, IPushNotificationHandler pushNotificationHandler, bool resetToken)
        {
            var file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ".push_token");
            if (resetToken || !File.Exists(file))
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            CrossFirebasePushNotification.Current.Token = File.ReadAllText(file).Trim();
            CrossFirebasePushNotification.Current.NotificationHandler = pushNotificationHandler;
        }

        // Asks the push service for the messages queued for this device.
        public static async void CheckMessages()
        {
            try
            {
                await CrossFirebasePushNotification.Current.FetchAsync(Server);
            }
            catch (Exception e)
            {
                CrossFirebasePushNotification.Current.NotificationHandler?.OnError(e.Message);
            }
        }
    }
}
