/*
 * Loads the staff list into a picker each time the page appears, and shows the selected staff
 * member's current punch records in a list view. The Appearing handler fetches staff from the
 * API's "login" endpoint. It fills dt_list and the picker behind a placeholder entry, and only
 * then attaches the selection handler. Picking a staff member maps the picker index back to
 * dt_list and queries "Current_punch" by that member's phone number. It then fills st_list with
 * labelled copies of the records, which becomes the ListView's source. Both handlers show a
 * loading popup first and take it down on each path out: success, server error, no connection or
 * exception.
 */
using location.Classess;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace location.ADMIN
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class curr_punch_admin : ContentPage
    {
        /// <summary>
        /// Holds staff in the same order as the picker items after the placeholder, so picker index
        /// i corresponds to dt_list[i-1].
        /// </summary>
        public ObservableCollection<login_local_cls> dt_list { get; set; }
        /// <summary>
        /// Holds display-ready copies of the punch records, with a text label in front of each
        /// value.
        /// </summary>
        public ObservableCollection<current_punch_cls> st_list { get; set; }

        public curr_punch_admin()
        {
            InitializeComponent();
            // Loading in Appearing rather than in the constructor means the staff list is fetched
            // again every time the page comes back into view.
            Appearing += Curr_punch_admin_Appearing;
            dt_list = new ObservableCollection<login_local_cls>();
            st_list = new ObservableCollection<current_punch_cls>();
        }

        private async void Curr_punch_admin_Appearing(object sender, EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                String net_stat = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (net_stat == "Connected")
                {
                    var url = new Uri(App.BaseApi + "login");

                    using (var client = new HttpClient())
                    {
                        var result = await client.GetStringAsync(url);

                        // The API reports failure as the JSON string "error", which arrives as raw
                        // text with its quotes, so the comparison includes the escaped quotes.
                        if (result == "\"error\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "something went wrong", "OK");
                            return;
                        }
                        else
                        {
                            // Appearing can fire many times, so the list and picker items are
                            // cleared first. Without this, staff would appear more than once and
                            // the offset from the placeholder would break. The selection handler
                            // is detached meanwhile, as no one picks a staff member here.
                            user_picker.SelectedIndexChanged -= user_picker_SelectedIndexChanged;
                            dt_list.Clear();

                            user_picker.Items.Clear();
                            user_picker.Items.Add("Select the staff");

                            var response = JsonConvert.DeserializeObject<login_local_cls[]>(result);

                            foreach (var item in response)
                            {
                                dt_list.Add(item);
                                user_picker.Items.Add(item.user_name);
                            }
                            // Selecting the placeholder while the handler is detached avoids an
                            // immediate punch fetch, so only a user's pick triggers one.
                            user_picker.SelectedIndex = 0;
                            user_picker.SelectedIndexChanged += user_picker_SelectedIndexChanged;
                        }
                    }
                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);

                    await DisplayAlert("Notification", "No Internet", "OK");
                    return;
                }
                

            }
            catch (Exception)
            {
                // Here PopAllPopupAsync is used rather than removing loadingPage, so the popup is
                // cleared whether or not an earlier step already removed it.
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }
        private async void user_picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                int i = user_picker.SelectedIndex;
                // -1 means nothing is selected and 0 is the "Select the staff" placeholder, so
                // neither maps to a staff member.
                if (i == -1 || i == 0)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please select the staff", "OK");

                }
                else
                {
                   
                    // Example: with picker items ["Select the staff", A, B], choosing B gives i =
                    // 2, and dt_list.ElementAt(1) is B's record.
                    string phone_number = dt_list.ElementAt(i-1).phone_no;
                   
                    // Clearing the old results before the request means a "No data" reply or a
                    // failure leaves an empty list rather than the previous staff member's
                    // punches.
                    st_list.Clear();
                    
                    ListView1.ItemsSource = null;
                    String net_stat = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                    if (net_stat == "Connected")
                    {
                        // The phone number is escaped so characters such as '+' reach the server
                        // intact, and a null number is sent as an empty value.
                        var url = new Uri(App.BaseApi + "Current_punch?phone_number=" + Uri.EscapeDataString(phone_number ?? ""));

                        using (var client = new HttpClient())
                        {
                            var result = await client.GetStringAsync(url);

                            // "No data" is another quoted JSON string, and returning here leaves
                            // ItemsSource null, so the list view stays blank.
                            if (result == "\"No data\"")
                            {
                               
                                await Navigation.RemovePopupPageAsync(loadingPage);
                                return;
                            }
                            else
                            {
                                var response = JsonConvert.DeserializeObject<current_punch_cls[]>(result);

                                foreach (var item in response)
                                {
                                    // Each record is copied into a new object whose text fields
                                    // carry labels for display. The date goes into created_date_d,
                                    // and the location, phone, id and name are copied without
                                    // labels.
                                    current_punch_cls ct = new current_punch_cls();
                                    ct.created_date_d = "Date  :  " + item.created_date;
                                    ct.address =        "Address  :  " +item.address;
                                    ct.client_name =    "Client Name  :  "+item.client_name;
                                    ct.client_place =   "Client Place  :  "+item.client_place;
                                    ct.job_desc =       "Job Description  :  "+item.job_desc;
                                    ct.latitude_longitude = item.latitude_longitude;
                                    ct.phone_number = item.phone_number;
                                    ct.user_id = item.user_id;
                                    ct.user_name = item.user_name;
                                    

                                    ct.exp_from = "Expenditure From : "+item.exp_from;
                                    ct.exp_to = "Expenditure To : "+item.exp_to;
                                    ct.exp_total = "Total Expense: "+item.exp_total;
                                    ct.exp_remark = "Expense Remark: "+item.exp_remark;
                                    st_list.Add(ct);
                                }
                            }
                        }
                        // The source is assigned only after every record has been added, and it
                        // remains null if nothing was reached.
                        ListView1.ItemsSource = st_list;
                        await Navigation.RemovePopupPageAsync(loadingPage);

                    }
                    else
                    {
                        await DisplayAlert("Notification", "No Internet", "OK");
                        await Navigation.RemovePopupPageAsync(loadingPage);
                    }
                }

            }
            catch (Exception)
            {
                // The popup may already be gone if the exception came from a later step such as an
                // alert.
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }
    } 
}
