using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Util.Concurrent;
using Plugin.CurrentActivity;
using SQLite;
using XamarinForms.SQLite;
using XamarinForms.SQLite.Droid.SQLite;

using Plugin.Permissions;
using Plugin.Geolocator;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Android.Media;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace location.Droid
{
    [Service]
    public class periodic_notify_user : Service
    {
        const string Tag = "[PeriodicBackgroundService_for_notify]";
        bool _isRunning;
        SQLiteConnection conn;
        Context _context;
        Task _task;
        double lat;
        double lng;
        SQLite_Android c1 = new SQLite_Android();
        // Address of the push service's send call; the start sets it from LOCATION_SERVER.
        public static string FcmSendUrl = "https://fcm.googleapis.com/fcm/send";

        public ObservableCollection<Pending_job_sql> sql_job { get; set; }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }


        public override void OnCreate()
        {
            conn = c1.GetConnection();
            _context = this;
            _isRunning = false;
            // The same Task object is reused; Task.Start can only be called once, so a second
            // start of this service instance would throw if _isRunning were reset without
            // recreating _task.
            _task = new Task(DoWorkAsync);
        }

        public override void OnDestroy()
        {
            _isRunning = false;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Guards against repeated start commands while a pass is in progress; OnDestroy clears
            // the flag.
            if (!_isRunning)
            {
                _isRunning = true;
                _task.Start();
            }
            // Sticky asks Android to recreate the service after it is killed, which brings a fresh
            // OnCreate and a new Task.
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// The returned task of upload is not awaited, so this method returns at the first await
        /// inside upload and _task counts as finished then, while the work goes on and ends in
        /// StopSelf.
        /// </summary>
        public async void DoWorkAsync()
        {
            upload();

        }

        public async Task upload()
        {
            try
            {

                // Hour is a whole number, so "> 9" is true only from 10:00 local time; 9:00 to
                // 9:59 is skipped.
                if (DateTime.Now.Hour > 9)
                {

                    string _networkConnectionStatus = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                    if (_networkConnectionStatus == "Connected")
                    {

                        // Reads the stored login row with key 1; SQLite-net Get throws when no
                        // such row exists, and the catch below then ends the pass silently.
                        Login_sql lg = conn.Get<Login_sql>(1);
                        // Only accounts whose Type is not "user" send reminders, and a phone_no of
                        // "hello" also skips the whole pass.
                        if (lg.phone_no != "hello" && lg.Type != "user")
                        {

                            //user not enable location and needs updates
                            Uri uri = new Uri(App.BaseApi + "Notify/no_location");
                            using (var client_loc = new HttpClient())
                            {

                                var content = await client_loc.GetStringAsync(uri);
                                // The server answers with the JSON string "error", quotes
                                // included, instead of an array when it has nothing usable; any
                                // other body is parsed as an array of
                                // user_detail_notify_cls.RootObject.
                                if (content != "\"error\"")
                                {

                                    user_detail_notify_cls.RootObject[] staff_list = JsonConvert.DeserializeObject<user_detail_notify_cls.RootObject[]>(content);
                                    foreach (var a in staff_list)
                                    {

                                        using (var client_noti_send = new HttpClient())
                                        {
                                            string json = "";
                                            // The payload is built by concatenation, so a token or
                                            // user_name holding a quote or backslash would produce
                                            // invalid JSON. A "data" payload, unlike
                                            // "notification", is delivered to the app's own
                                            // handler rather than shown by the system.
                                            json = "{" +
                                            "\"to\": \"" + a.token + "\"," +
                                                   "\"data\": {\"title\" : \"Please turn on location\"" +
                                                    ",\"body\":\"" + a.user_name + " Please turn on your location on high accuracy to update us \"" +
                                                   " }," +
                                                    "\"priority\": \"high\"" +
                                            "}";

                                            client_noti_send.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("key", "=YOUR_FCM_SERVER_KEY");
                                            // ConfigureAwait(false) lets the rest of the loop
                                            // continue off the original context; nothing after it
                                            // touches UI.
                                            var response = await client_noti_send.PostAsync(FcmSendUrl, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);
                                            // A failed send throws here, which skips the remaining
                                            // recipients and the later lists, because the single
                                            // catch wraps all three stages.
                                            response.EnsureSuccessStatusCode();


                                        }
                                    }


                                }
                            }

                            //user not updated there task for today
                            Uri uri1 = new Uri(App.BaseApi + "Notify/no_task");
                            using (var client_loc = new HttpClient())
                            {

                                var content = await client_loc.GetStringAsync(uri1);
                                if (content != "\"error\"")
                                {

                                    user_detail_notify_cls.RootObject[] staff_list = JsonConvert.DeserializeObject<user_detail_notify_cls.RootObject[]>(content);
                                    foreach (var a in staff_list)
                                    {

                                        using (var client_noti_send = new HttpClient())
                                        {
                                            string json = "";
                                            json = "{" +
                                            "\"to\": \"" + a.token + "\"," +
                                                   "\"data\": {\"title\" : \"Please update task\"" +
                                                    ",\"body\":\"" + a.user_name + " you have not  update the task for today please do update the task for today\"" +
                                                   " }," +
                                                    "\"priority\": \"high\"" +
                                            "}";

                                            client_noti_send.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("key", "=YOUR_FCM_SERVER_KEY");
                                            var response = await client_noti_send.PostAsync(FcmSendUrl, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);
                                            response.EnsureSuccessStatusCode();


                                        }
                                    }

                                }
                            }
                            // Sends the not-logged-in reminders after the location and task lists;
                            // it is reached only if both earlier stages finished without an
                            // exception.
                            Uri uri2 = new Uri(App.BaseApi + "Notify/not_logged_in");
                            using (var client_loc = new HttpClient())
                            {

                                var content = await client_loc.GetStringAsync(uri2);
                                if (content != "\"error\"")
                                {

                                    user_detail_notify_cls.RootObject[] staff_list = JsonConvert.DeserializeObject<user_detail_notify_cls.RootObject[]>(content);
                                    foreach (var a in staff_list)
                                    {

                                        using (var client_noti_send = new HttpClient())
                                        {
                                            string json = "";
                                            json = "{" +
                                            "\"to\": \"" + a.token + "\"," +
                                                   "\"data\": {\"title\" : \"Please Do Login\"" +
                                                    ",\"body\":\"" + a.user_name + " you have not done login for today please do login\"" +
                                                   " }," +
                                                    "\"priority\": \"high\"" +
                                            "}";

                                            client_noti_send.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("key", "=YOUR_FCM_SERVER_KEY");
                                            var response = await client_noti_send.PostAsync(FcmSendUrl, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);
                                            response.EnsureSuccessStatusCode();


                                        }
                                    }

                                }
                            }
                        }


                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Runs after every path, including the early exits and any swallowed exception, so
                // each start performs at most one pass and then stops the service.
                StopSelf();
            }

        }
    }
}
