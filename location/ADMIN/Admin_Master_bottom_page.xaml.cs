/*
 * Admin screen that loads the staff list from the web API each time it appears and lets the admin
 * post a job for one chosen staff member. It also opens other staff pages and logs out by clearing
 * local SQLite tables. The page keeps two collections in step: picker entries and dt_list. Index 0
 * of the picker is a placeholder, so picker index i matches dt_list[i - 1]. The save handler
 * relies on the appearing handler having filled both collections, and on the SQLite row with key 1
 * holding the signed-in user.
 */
using location.Classess;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;

namespace location.ADMIN
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Admin_Master_bottom_page : ContentPage
    {
        /// <summary>
        /// Set once in the constructor from DependencyService; the save handler reads the signed-in
        /// user through it and logout resets tables through it.
        /// </summary>
        private readonly SQLite.SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Holds staff records in the same order as their names in user_picker, one position behind
        /// because of the placeholder entry.
        /// </summary>
        public ObservableCollection<location.Classess.login_local_cls> dt_list { get; set; }
        public Admin_Master_bottom_page()
        {
            InitializeComponent();
            // Appearing fires every time the page is shown, so the permission check and staff
            // download run again on each return to this page.
            this.Appearing += Admin_Master_bottom_page_Appearing;
            dt_list = new ObservableCollection<login_local_cls>();
            //--------------------------------SQLITE-------------------------------------
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
        }
        /// <summary>
        /// Checks location permission and requests it if not granted, first showing a rationale
        /// alert when the platform asks for one. Nothing is returned: a denial only shows an alert,
        /// an Unknown status shows nothing, and any exception is swallowed, so the caller goes on
        /// loading either way.
        /// </summary>
        public async Task per_location_Async()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await Application.Current.MainPage.DisplayAlert("Need location", "Gunna need that location", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // RequestPermissionsAsync returns a dictionary keyed by permission; only the
                    // Location entry is read.
                    status = results[Permission.Location];
                }

                if (status == PermissionStatus.Granted)
                {
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await Application.Current.MainPage.DisplayAlert("Location Denied", "Can not continue, try again.", "OK");
                }
            }
            catch (Exception e)
            {
            }
        }
        private async void Admin_Master_bottom_page_Appearing(object sender, EventArgs e)
        {
           
             // The permission prompt finishes before the loading popup is pushed.
             await per_location_Async();
             LoadingPopupPage loadingPage = new LoadingPopupPage();
             await Navigation.PushPopupAsync(loadingPage);

             // The catch only sets this flag; the alert and popup cleanup after the try block run
             // once, whichever step threw.
             int others_error = 0;
           try
            {
                if (CrossConnectivity.Current.IsConnected)
                { 
                    Uri url = new Uri(App.BaseApi + "login");
                    using (var client = new HttpClient()) //Instantitate a new client for our Web API function call
                    {
                        var staff_json = await client.GetStringAsync(url);
                        // The API reports failure with a body that is the JSON string "error", so
                        // the raw text is compared including its quotes.
                        if(staff_json == "\"error\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "something went wrong", "OK");
                            return;
                        }
                        // Both collections are cleared before refilling so repeated appearances do
                        // not duplicate staff; the placeholder goes in first so it takes index 0.
                        dt_list.Clear();
                        user_picker.Items.Clear();
                        user_picker.Items.Add("Select the staff");
                        // If the body deserializes to null, the foreach throws and the shared
                        // failure path below shows the alert.
                        var employee = JsonConvert.DeserializeObject<login_local_cls[]>(staff_json);
                        foreach (var staff in employee)
                        {
                            dt_list.Add(staff);
                            user_picker.Items.Add(staff.user_name);
                        }
                        // Selecting the placeholder makes the save handler reject until a real
                        // staff member is picked.
                        user_picker.SelectedIndex = 0;
                    }
                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet", "OK");
                }
            }
            catch (Exception k)
            {
                others_error = 1;
            }

            if (others_error == 1)
            {
                // PopAllPopupAsync clears any open popup, so the loading page is removed whichever
                // step threw.
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
           
        }
        private void staff_punch_clicked(object sender, EventArgs e)
        {
           
            // The navigation is not awaited, so the handler returns at once.
            Navigation.PushAsync(new staff_punch());
        }
        /// <summary>
        /// Validates the picker and both text fields, builds a Pending_job_save from the chosen
        /// staff member and the signed-in user, and posts it as JSON; every exit path removes the
        /// loading popup before its alert.
        /// </summary>
        private async void save_btn_clicked(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                int selected_index = user_picker.SelectedIndex;
                // -1 means nothing is selected and 0 is the placeholder; both are refused.
                if (selected_index == -1 || selected_index == 0)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please select the staff", "OK");
                    return; 
                }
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
                // The index is shifted past the placeholder: picker index 3 maps to dt_list
                // element 2, the third staff record.
                string phone_no = dt_list.ElementAt(selected_index - 1).phone_no;
                string user_name = dt_list.ElementAt(selected_index - 1).user_name;
                if (CrossConnectivity.Current.IsConnected)
                {
                   
                    // Reads the row with primary key 1 as the creator; if no such row exists Get
                    // throws, and the catch below reports a generic error.
                    var table_Punch = _sqLiteConnection.Get<Login_sql>(1);
                    Pending_job_save tt = new Pending_job_save();
                    tt.IS_pending = false;
                    tt.job_detail = ent_detail.Text.Trim();
                    tt.job_location = ent_location.Text.Trim();
                    tt.Phone_no = phone_no;
                    tt.User_name = user_name;
                    tt.created_by_name = table_Punch.User_name;
                    tt.created_by_type = table_Punch.Type;

                    Uri url = new Uri(App.BaseApi + "pending_job"); //Create Uri from string
                    var json = JsonConvert.SerializeObject(tt);
                    HttpClient client = new HttpClient();
                    HttpResponseMessage response = await client.PostAsync(url, //Use HTTPs Post method tocreate a new record
                    new StringContent(json, Encoding.UTF8, "text/json")); //We are going to submit the data as json.
                    String responseString = await response.Content.ReadAsStringAsync();
                    var resultObject = responseString;
                    // Only a body that is exactly the JSON string "saved" counts as success. Any
                    // other body, whatever the status code, gets the generic error. On success the
                    // form is reset to the placeholder and empty fields.
                    if (resultObject == "\"saved\"")
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "updated successfully", "OK");
                        user_picker.SelectedIndex = 0;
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
            catch (Exception ex)
            {
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }
        private void sf_ping(object sender, EventArgs e)
        {
            Navigation.PushAsync(new staff_ping());
        }
      
        private void sf_route_btn(object sender, EventArgs e)
        {
            Navigation.PushAsync(new staff_selection_route());
        }
        /// <summary>
        /// After confirmation, resets local tables and replaces MainPage with a new Login
        /// navigation page, which discards the current navigation stack.
        /// </summary>
        private async void logout_clicked(object sender,EventArgs e)
        {
            var answer = await DisplayAlert("Notification", "Are You Sure Want To Logout?", "Ok", "Cancel");
            if (answer)
            {
                var tabl = "Login_sql";
                // GetTableInfo returns the table's columns; an empty result means the table does
                // not exist, so each step is skipped for missing tables.
                var val = _sqLiteConnection.GetTableInfo(tabl);
                if (val.Any())
                {
                    // Row 1 is overwritten rather than removed; Update writes every column from
                    // this new object, so columns not set here take their default values.
                    _sqLiteConnection.Update(new Login_sql { ID = 1, phone_no = "hello" });
                }
                var tabl2 = "Punch_sql";
                var val2 = _sqLiteConnection.GetTableInfo(tabl2);
                if (val2.Any())
                {
                    _sqLiteConnection.DropTable<Punch_sql>();
                }
                var tabl3 = "Pending_job_sql";
                var val3 = _sqLiteConnection.GetTableInfo(tabl3);
                if (val3.Any())
                {
                    _sqLiteConnection.DropTable<Pending_job_sql>();
                }
                var tabl4 = "Firebase_token_sqllite";
                var val4 = _sqLiteConnection.GetTableInfo(tabl4);
                if (val4.Any())
                {
                    _sqLiteConnection.DropTable<Pending_job_sql>();
                }
                var startPage = new NavigationPage(new Login());
                // Hides the navigation bar on the login page inside the new NavigationPage.
                NavigationPage.SetHasNavigationBar(startPage.CurrentPage, false);
                Application.Current.MainPage = startPage;
            }
        }
        private void pending_job_admin(object sender,EventArgs e)
        {
            Navigation.PushAsync(new pending_job());
        }
    }
}
