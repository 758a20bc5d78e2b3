// Stand-in for Plugin.FirebasePushNotification (its shared part): the device's push token is
// raised to each OnTokenRefresh subscriber, and messages queued for it on the push stand-in of
// stubs/server are fetched and handed to the registered handler and to OnNotificationReceived.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification.Abstractions;
using Xamarin.Forms;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public interface IPushNotificationHandler
    {
        void OnOpened(NotificationResponse response);
        void OnReceived(IDictionary<string, object> parameters);
        void OnError(string error);
    }

    public class NotificationResponse
    {
        public NotificationResponse(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; set; }
        public string Identifier { get; set; }
    }
}

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationImplementation
    {
        EventHandler<FirebasePushNotificationTokenEventArgs> tokenRefresh;

        public string Token { get; set; }
        public IPushNotificationHandler NotificationHandler { get; set; }
        public List<string> SubscribedTopics { get; } = new List<string>();

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh
        {
            add
            {
                tokenRefresh += value;
                var token = Token;
                if (token != null)
                    Device.BeginInvokeOnMainThread(() => value(this, new FirebasePushNotificationTokenEventArgs(token)));
            }
            remove { tokenRefresh -= value; }
        }

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        public void Subscribe(string topic)
        {
            if (!SubscribedTopics.Contains(topic))
                SubscribedTopics.Add(topic);
        }

        // Fetches the messages queued for this device's token at {server}fcm/messages.
        public async Task FetchAsync(string server)
        {
            if (Token == null)
                return;
            string body;
            using (var client = new HttpClient())
                body = await client.GetStringAsync(server + "fcm/messages?token=" + Uri.EscapeDataString(Token));
            foreach (JObject message in JArray.Parse(body))
            {
                var data = ((JObject)message["data"]).Properties().ToDictionary(p => p.Name, p => (object)p.Value.ToString());
                NotificationHandler?.OnReceived(data);
                OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
            }
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationImplementation Current { get; set; } = new FirebasePushNotificationImplementation();
    }
}
