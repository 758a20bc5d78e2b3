/*
 * Admin page that lists a chosen staff member's jobs. Each time the page appears it downloads the
 * staff list from the "login" endpoint and fills the picker with a placeholder entry followed by
 * user names, keeping the records in dt_list in the same order. The button handler maps the picker
 * choice back to a dt_list record and requests that person's jobs by phone number. It turns each
 * returned job into a display row with a formatted date, a colour and a prefixed name, then binds
 * the rows to ListView1. Each handler shows a loading popup and turns any exception into one
 * generic alert.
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
    public partial class pending_job : ContentPage
    {
        /// <summary>
        /// Picker item i refers to dt_list[i - 1], because picker item 0 is the placeholder and has
        /// no record here.
        /// </summary>
        public ObservableCollection<login_local_cls> dt_list { get; set; }
        /// <summary>
        /// Holds the display rows built by get_data_btn. The collection is cleared before each
        /// request and then used again as the list's ItemsSource.
        /// </summary>
        public ObservableCollection<admin_job_details> st_list { get; set; }

        public pending_job()
        {
            InitializeComponent();
            // The handler runs on every appearance, so the staff list is downloaded again each
            // time the page comes back into view.
            Appearing += Pending_job_Appearing;
            dt_list = new ObservableCollection<login_local_cls>();
            st_list = new ObservableCollection<admin_job_details>();
        }

        private async void Pending_job_Appearing(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            // The flag lets the popup cleanup and the alert be awaited after the try/catch,
            // outside the catch block.
            int others_error = 0;
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    var rest_url = new Uri(App.BaseApi + "login");
                    using (var client = new HttpClient())
                    {
                        String Sresult = await client.GetStringAsync(rest_url);

                        // The server reports failure as the JSON string "error", including its
                        // quotes, rather than as an array.
                        if (Sresult == "\"error\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "something went wrong", "OK");
                            return;
                        }
                        else
                        {
                            // Clearing the list and the picker first keeps repeated appearances
                            // from adding duplicate entries, and it keeps picker positions aligned
                            // with dt_list.
                            dt_list.Clear();
                            user_picker.Items.Clear();
                            user_picker.Items.Add("Select the staff");
                            login_local_cls[] rest_data = JsonConvert.DeserializeObject<login_local_cls[]>(Sresult);
                            foreach (login_local_cls rd in rest_data)
                            {
                                dt_list.Add(rd);
                                user_picker.Items.Add(rd.user_name);
                            }
                            // Starts on the placeholder, which get_data_btn refuses as a
                            // selection.
                            user_picker.SelectedIndex = 0;
                            
                        }
                    }
                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet", "OK");
                }
            }
            catch (Exception)
            {
                others_error = 1;
            }

            // Covers failed requests, non-success responses and JSON that does not deserialize
            // into the expected array.
            if (others_error == 1)
            {
                await Navigation.PopAllPopupAsync();

                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }

        /// <summary>
        /// Fetches and shows the jobs of the staff member selected in the picker.
        /// </summary>
        private async void get_data_btn(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            int others_error = 0;
            try

            {
                int selected_index = user_picker.SelectedIndex;
                // -1 means nothing is selected, and 0 is the "Select the staff" placeholder.
                if (selected_index == -1 || selected_index == 0)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please select the staff", "OK");
                }
                else
                {
                    // For example, picker index 3 reads dt_list element 2, which is the third
                    // staff record loaded.
                    string uid_value = dt_list.ElementAt(selected_index - 1).phone_no;
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        st_list.Clear();
                        // The phone number is escaped for the query string, and a null number is
                        // sent as an empty value.
                        var rest_url = new Uri(App.BaseApi + "pending_job?phone_no=" + Uri.EscapeDataString(uid_value ?? "") + "&admin={admin}");
                        using (var client = new HttpClient())
                        {
                            String Sresult = await client.GetStringAsync(rest_url);
                            // The JSON string "No data" means the person has no jobs. The list is
                            // hidden, and because st_list was already cleared, older rows are not
                            // left behind.
                            if (Sresult == "\"No data\"")
                            {
                                await Navigation.RemovePopupPageAsync(loadingPage);
                                await DisplayAlert("Notification", "No record found for the staff", "OK");
                                ListView1.IsVisible = false;
                                return;
                            }
                            else
                            {
                                admin_job_details[] rest_data = JsonConvert.DeserializeObject<admin_job_details[]>(Sresult);
                                foreach (admin_job_details rd in rest_data)
                                {
                                    // Each row is a new object holding only display fields, so the
                                    // prefixed text does not change the deserialized data.
                                    admin_job_details d2 = new admin_job_details();
                                    d2.iS_pending = rd.iS_pending;
                                    d2.job_detail = rd.job_detail;
                                    d2.job_location = rd.job_location;
                                    // For example, a created_date with day 5 and month 3 gives
                                    // "Assign Date : 5 Mar " followed by the year.
                                    d2.assign_date = "Assign Date : " + rd.created_date.Day + " " + getMonthName(rd.created_date.Month.ToString()) + " " + rd.created_date.Year + "";

                                    // Rows that are not pending get the first colour, and pending
                                    // rows get the second.
                                    if (rd.iS_pending == false)
                                    {
                                        d2.bk_clr = Color.FromHex("#EF9A9A");
                                    }
                                    else
                                    {
                                        d2.bk_clr = Color.FromHex("#A5D6A7");
                                    }

                                    d2.created_by_name = "Given by : " + rd.created_by_name;

                                    st_list.Add(d2);
                                }

                                // The same collection is assigned again on every fetch, so the
                                // list shows its current contents.
                                ListView1.ItemsSource = st_list;
                                ListView1.IsVisible = true;
                            }
                        }
                        await Navigation.RemovePopupPageAsync(loadingPage);
                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "No Internet", "OK");
                    }
                }
            }
            catch (Exception)
            {
                others_error = 1;
            }

            if (others_error == 1)
            {
                // The exception may have come after the loading popup was removed, so all popups
                // are removed rather than only the loading popup.
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }

        /// <summary>
        /// Returns the three-letter month name for the text of a month number from "1" to "12", and
        /// an empty string for any other input. A DateTime month always falls in that range.
        /// </summary>
        private string getMonthName(string mntID)
        {
            string mnt_name = "";
            if (mntID == "1")
            {
                mnt_name = "Jan";
            }
            else if (mntID == "2")
            {
                mnt_name = "Feb";
            }
            else if (mntID == "3")
            {
                mnt_name = "Mar";
            }
            else if (mntID == "4")
            {
                mnt_name = "Apr";
            }
            else if (mntID == "5")
            {
                mnt_name = "May";
            }
            else if (mntID == "6")
            {
                mnt_name = "Jun";
            }
            else if (mntID == "7")
            {
                mnt_name = "Jul";
            }
            else if (mntID == "8")
            {
                mnt_name = "Aug";
            }
            else if (mntID == "9")
            {
                mnt_name = "Sep";
            }
            else if (mntID == "10")
            {
                mnt_name = "Oct";
            }
            else if (mntID == "11")
            {
                mnt_name = "Nov";
            }
            else if (mntID == "12")
            {
                mnt_name = "Dec";
            }
            return mnt_name;
        }

        private void MenuItem2_Clicked(object sender, EventArgs e)
        {
            // Pushes curr_punch_admin onto the navigation stack without awaiting the push.
            Navigation.PushAsync(new curr_punch_admin());
        }
    }
}
