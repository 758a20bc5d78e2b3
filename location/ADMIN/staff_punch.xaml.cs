/*
 * Admin page that lets a user pick a staff member and view that person's punch records. Each time
 * the page appears it fetches staff from the "login" endpoint and fills dt_list and the picker,
 * with a placeholder at picker index 0, so picker index i maps to dt_list[i - 1]. The button
 * handler uses that mapping to get a phone number, fetches punches from "Punch", binds them to
 * ListView1 and sets a summary for the record whose cur_date equals today's date string. Both
 * handlers show a loading popup that each exit path removes; any exception is caught, then all
 * popups are cleared and a generic alert is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json;
using location.Classess;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FirebasePushNotification;
using System.Linq;

namespace location.ADMIN
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class staff_punch : ContentPage
    {
        /// <summary>
        /// Staff records in the same order as the picker entries after the placeholder; the index -
        /// 1 lookup in get_data_btn_clicked depends on this order.
        /// </summary>
        public ObservableCollection<login_local_cls> dt_list { get; set; }
        /// <summary>
        /// Becomes ListView1's ItemsSource after a successful fetch and is cleared before each new
        /// fetch.
        /// </summary>
        public ObservableCollection<get_punch> st_list { get; set; }
        public staff_punch()
        {
            InitializeComponent();
            // Subscribed here, so the handler runs on every appearance, not only the first, which
            // is why it clears the list and picker before refilling them.
            Appearing += Staff_punch_AppearingAsync;
            dt_list = new ObservableCollection<login_local_cls>();
            st_list = new ObservableCollection<get_punch>();

        }

        private async void Staff_punch_AppearingAsync(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            // Set to 1 in the catch block so the alert is awaited after the try/catch has
            // finished.
            int statuscode = 0;
            try
            {
                string connected = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (connected == "Connected")
                {
                    Uri uri = new Uri(App.BaseApi + "login");
                    using (HttpClient client = new HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);
                        // The API reports failure as the JSON string "error", so the raw body,
                        // quotes included, is compared before any attempt to deserialize an array.
                        if (response == "\"error\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "something went wrong", "OK");
                            return;
                        }
                        else
                        {
                            dt_list.Clear();
                            user_picker.Items.Clear();

                            // Placeholder entry at index 0; the button handler treats selecting it
                            // the same as having no selection.
                            user_picker.Items.Add("Select the staff");
                            foreach (login_local_cls dt in JsonConvert.DeserializeObject<login_local_cls[]>(response))
                            {
                                dt_list.Add(dt);
                                user_picker.Items.Add(dt.user_name);
                            }
                            // Resets the choice to the placeholder every time the page appears.
                            user_picker.SelectedIndex = 0;
                        }

                        await Navigation.RemovePopupPageAsync(loadingPage);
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
                statuscode = 1;
            }

            if (statuscode == 1)
            {
                // Clears every popup rather than only loadingPage, because the exception may be
                // thrown after loadingPage has already been removed, for example by DisplayAlert.
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }

        }

        private async void get_data_btn_clicked(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            int statuscode = 0;

            try
            {
                var index = user_picker.SelectedIndex;
                // -1 means nothing is selected and 0 is the placeholder; either case stops before
                // any network call.
                if (index == -1 || index == 0)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please select the staff", "OK");
                    return;
                }



                // Undoes the placeholder offset: picker index 3 reads dt_list[2], the third staff
                // record.
                var phoneno = dt_list.ElementAt(index - 1).phone_no;
                string connected = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (connected == "Connected")
                {

                    // Cleared before the request, so even on the error path the previous results
                    // do not stay in the bound collection.
                    st_list.Clear();

                    // Pads the day to two digits, so day 7 becomes "07".
                    string mnt = DateTime.Now.Day.ToString();
                    if (mnt.Length == 1)
                    {
                        mnt = "0" + mnt;
                    }
                    // For day 7 of month 3 this gives "07 Mar " followed by the year; cur_date
                    // must match this text exactly, since the comparison below is a plain string
                    // equality.
                    string today = mnt+" "+getMonthName(DateTime.Now.Month.ToString()) + " " + DateTime.Now.Year;
                    // The phone number is escaped for the query string, and a null number is sent
                    // as an empty value.
                    Uri uri = new Uri(App.BaseApi + "Punch?phone_no=" + Uri.EscapeDataString(phoneno ?? ""));
                    using (HttpClient client = new HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);
                        if (response == "\"error\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "No record found for the staff", "OK");
                            // Hides the list and summary so results from an earlier query are not
                            // shown for this staff member.
                            ListView1.IsVisible = false;
                            summary_stack.IsVisible = false;
                            return;
                        }
                        else
                        {
                            bool isFound = false;
                            foreach (get_punch dt in JsonConvert.DeserializeObject<get_punch[]>(response))
                            {
                                // Only records dated today affect the summary, but every record is
                                // added to st_list below.
                                if (dt.cur_date == today)
                                {
                                    // Covers all four null combinations of login and logout times;
                                    // if several records match today, the last one decides the
                                    // text.
                                    if (dt.login_time == null && dt.logout_time==null)
                                    {
                                        summary.Text = "Summary of today : No punch for today";
                                        isFound = true;
                                    }
                                    else if (dt.login_time != null && dt.logout_time == null)
                                    {
                                        summary.Text = "Summary of today : Logout is pending for today";
                                        isFound = true;
                                    }
                                    else if (dt.login_time == null && dt.logout_time != null)
                                    {
                                        summary.Text = "Summary of today : Login is pending for today";
                                        isFound = true;
                                    }
                                    else if (dt.login_time != null && dt.logout_time != null)
                                    {
                                        summary.Text = "Summary of today : successfull punch for today";
                                        isFound = true;
                                    }
                                }


                                st_list.Add(dt);
                            }

                            // With no record for today the text is the same as for a today record
                            // that has neither time.
                            if (!isFound)
                            {
                                summary.Text = "Summary of today : No punch for today";
                            }

                            ListView1.ItemsSource = st_list;
                            ListView1.IsVisible = true;
                            summary_stack.IsVisible = true;
                        }

                        await Navigation.RemovePopupPageAsync(loadingPage);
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
                statuscode = 1;
            }

            if (statuscode == 1)
            {
                // As on appearing, the popup may already be removed, so all popups are cleared.
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }

        }

        /// <summary>
        /// Maps an unpadded month number string "1" to "12" onto a three-letter abbreviation; any
        /// other input, such as "03", falls through every branch and returns an empty string.
        /// </summary>
        private string getMonthName(string mntID)
        {
            var mntname = "";
            if (mntID == "1")
            {
                mntname = "Jan";
            }
            else if (mntID == "2")
            {
                mntname = "Feb";
            }
            else if (mntID == "3")
            {
                mntname = "Mar";
            }
            else if (mntID == "4")
            {
                mntname = "Apr";
            }
            else if (mntID == "5")
            {
                mntname = "May";
            }
            else if (mntID == "6")
            {
                mntname = "Jun";
            }
            else if (mntID == "7")
            {
                mntname = "Jul";
            }
            else if (mntID == "8")
            {
                mntname = "Aug";
            }
            else if (mntID == "9")
            {
                mntname = "Sep";
            }
            else if (mntID == "10")
            {
                mntname = "Oct";
            }
            else if (mntID == "11")
            {
                mntname = "Nov";
            }
            else if (mntID == "12")
            {
                mntname = "Dec";
            }
            return mntname;
        }
    }
}
