/*
 * Sets up the app's local SQLite store and chooses the first page from the saved login row, then
 * wires Firebase push events in OnStart. The constructor creates four tables only when they are
 * missing, seeding the login table with a placeholder row whose phone_no is "hello". Row 1 of that
 * table then picks the login page or one of two main pages. A single connection is kept in a field
 * and shared with the token-refresh handler.
 */
using location.ADMIN;
using Plugin.DeviceInfo;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using SQLite;
using System;
using System.Linq;
using Xamarin.Forms;
using XamarinForms.SQLite;

namespace location
{
    public partial class App : Xamarin.Forms.Application
    {
        public static string BaseApi = "http://location.example/api/";

        public static string BasePortal = "http://203.0.113.76/";
        /// <summary>
        /// Opened once in the constructor through the platform's ISQLite service and reused later
        /// by the token-refresh handler.
        /// </summary>
        readonly SQLiteConnection _sqLiteConnection;


        public App()
        {
            InitializeComponent();

            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            // GetTableInfo lists a table's columns, so an empty list means the table does not
            // exist yet. The seed row is inserted only on that first creation, so later launches
            // keep whatever row is stored.
            if ((from info in _sqLiteConnection.GetTableInfo("Login_sql") select info).Any())
            {

            }
            else
            {
                _sqLiteConnection.CreateTable<Login_sql>();
                Login_sql sQlite_Table = new Login_sql();
                sQlite_Table.phone_no = "hello";
                _sqLiteConnection.Insert(sQlite_Table);


            }

            if ((from info in _sqLiteConnection.GetTableInfo("Punch_sql") select info).Any())
            {
            }
            else
            {
                _sqLiteConnection.CreateTable<Punch_sql>();


            }

            if ((from info in _sqLiteConnection.GetTableInfo("Pending_job_sql") select info).Any())
            {
            }
            else
            {
                _sqLiteConnection.CreateTable<Pending_job_sql>();


            }

            if ((from info in _sqLiteConnection.GetTableInfo("Firebase_token_sqllite") select info).Any())
            {
            }
            else
            {
                _sqLiteConnection.CreateTable<Firebase_token_sqllite>();



            }
            // Reads the row with primary key 1, and sqlite-net's Get throws if there is none. A
            // phone_no still equal to "hello" means no login has been saved. Otherwise a Type of
            // "user" opens the user pages and any other value opens the admin pages.
            Login_sql query = _sqLiteConnection.Get<Login_sql>(1);
            if (query.phone_no == "hello")
            {
                NavigationPage navigationPage = new NavigationPage(new Login());
                // Only the login page hides its navigation bar.
                NavigationPage.SetHasNavigationBar(navigationPage.CurrentPage, false);
                MainPage = navigationPage;
            }
            else
            {
                if (query.Type == "user")
                {
                    NavigationPage navigationPage = new NavigationPage(new Master_bottom_page());

                    MainPage = navigationPage;
                }
                else
                {
                    NavigationPage navigationPage = new NavigationPage(new Admin_Master_bottom_page());

                    MainPage = navigationPage;
                }
            }
        }

        protected override void OnStart()
        {
            // Subscribes to the "general" topic before the event handlers are attached.
            CrossFirebasePushNotification.Current.Subscribe("general");




            // Each refresh appends a new row instead of replacing the earlier token, so the table
            // keeps every token received.
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                var deviceId = CrossDeviceInfo.Current.Id;
                var deviceManufacture = CrossDeviceInfo.Current.Manufacturer;
                var deviceModle = CrossDeviceInfo.Current.Model;

                // Phone and user name are left blank, and the device id is stored in ip_addres.
                // dt_time is day-month-year without zero padding, for example "5-3-" followed by
                // the year.
                _sqLiteConnection.Insert(new Firebase_token_sqllite
                {

                    phone_number = "",
                    dt_time = DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year.ToString(),
                    user_name = "",
                    token = p.Token,
                    ip_addres = deviceId,
                    manufacturer = deviceManufacture,
                    model_name = deviceModle,
                });
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {

                // Any exception while reading the payload is caught and ignored, so it does not
                // leave the handler.
                try
                {


                    if (p.Data.ContainsKey("body"))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                        });

                    }
                }
                catch (Exception)
                {

                }
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {


                }

                // Runs only for events with no Identifier. The "color" key is checked first, and
                // "aps.alert.title" is checked only when "color" is absent.
                if (string.IsNullOrEmpty(p.Identifier))
                {
                    if (p.Data.ContainsKey("color"))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                        });
                    }
                    else
                    {
                        if (p.Data.ContainsKey("aps.alert.title"))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                            });
                        }

                    }
                }
            };



            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
                // Only events that carry an Identifier are handled here.
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    foreach (var data in p.Data)
                    {
                    }
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {

            };
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
