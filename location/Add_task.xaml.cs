/*
 * Lets the user submit a new job to the server. A button press shows a loading popup and checks
 * that the location, detail and giver fields are not blank. It then reads the stored login row
 * from the local SQLite database and, if the device reports a connection, posts the job as JSON to
 * the pending_job endpoint. Every exit path removes the popup before showing an alert, and only a
 * success response clears the fields.
 */
using location.Classess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SQLite;
using System;
using System.Net.Http;
using XamarinForms.SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace location
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Add_task : ContentPage
    {

        private readonly SQLiteConnection _sqLiteConnection;
        public Add_task()
        {
            InitializeComponent();
            // The connection comes from the platform's dependency service and is kept for the
            // page's lifetime, so each button press reuses it.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            // The popup is pushed before validation, so each early return below must remove it
            // first or it stays on screen.
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                // Text that is empty or only whitespace counts as empty.
                if (string.IsNullOrWhiteSpace(ent_location.Text))
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please enter job location", "OK");
                    return;
                }
                if (string.IsNullOrWhiteSpace(ent_detail.Text))
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please enter job description", "OK");
                    return;
                }
                if (string.IsNullOrWhiteSpace(ent_given.Text))
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please enter name how gave you task", "OK");
                    return;
                }
                // The login row is fetched by primary key 1; if no such row exists, sqlite-net's
                // Get throws, and the catch block reports it as "something went wrong".
                var data_login = _sqLiteConnection.Get<Login_sql>(1);
                var network_connection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (network_connection == "Connected")
                {
                    var api_url = new Uri(App.BaseApi + "pending_job");
                    var data_req = new Pending_job_save();
                    // A newly submitted job is always sent with IS_pending set to false.
                    data_req.IS_pending = false;
                    data_req.job_detail = ent_detail.Text.Trim();
                    data_req.job_location = ent_location.Text.Trim();
                    data_req.Phone_no = data_login.phone_no;
                    data_req.User_name = data_login.User_name;
                    // Unlike location and detail, the giver name is sent without trimming, so
                    // surrounding spaces reach the server.
                    data_req.created_by_name = ent_given.Text;
                    data_req.created_by_type = data_login.Type;
                    var jsonData = JsonConvert.SerializeObject(data_req);
                    var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "text/json");
                    var httpclient = new HttpClient();
                    var response = await httpclient.PostAsync(api_url, content);
                    var res = await response.Content.ReadAsStringAsync();
                    // Success requires the body to be exactly the JSON string "saved", including
                    // its quotes; any other body, whatever the HTTP status, goes to the failure
                    // branch.
                    if (res == "\"saved\"")
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "updated successfully", "OK");
                        // Fields are cleared only after a confirmed save, so a failed attempt
                        // keeps the input for a retry.
                        ent_given.Text = "";
                        ent_detail.Text = "";
                        ent_location.Text = "";
                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "something went wrong", "OK");
                    }
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet", "OK");

                }


            }
            catch (Exception)
            {
                // Any exception, such as a network failure or a missing login row, also removes
                // the popup before alerting.
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }
    }
}
