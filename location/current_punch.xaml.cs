/*
 * A page that shows the signed-in user's current punches from a web API and lets the user submit a
 * new punch. Each time the page appears, the list is fetched again and shown. The submit button
 * gets a GPS fix and checks the required fields. It then turns the position into an address and
 * sends everything, expense fields included, as one GET query string built with QueryValue. Both
 * handlers read the user from the local SQLite row with key 1. They push a loading popup first and
 * remove it on their exit paths.
 */
using location.Classess;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;

namespace location
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class current_punch : ContentPage
	{
		/// <summary>
		/// Opened once in the constructor and shared by both handlers to read the stored login row.
		/// </summary>
		private readonly SQLiteConnection _sqLiteConnection;
		/// <summary>
		/// Holds display copies of the fetched punches, with label prefixes already added. It is
		/// bound to ListView1 only after a load completes.
		/// </summary>
		public ObservableCollection<current_punch_cls> st_list { get; set; }
		public current_punch()
		{
			InitializeComponent();
			_sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            st_list = new ObservableCollection<current_punch_cls>();
            // Using Appearing instead of loading in the constructor makes the list reload every
            // time the page comes back into view.
            Appearing += Current_punch_Appearing;
        }

        private async void Current_punch_Appearing(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);

            // Set to 1 only by the catch block. The error alert and popup removal then run after
            // the try/catch, through the switch.
            int ret = 0;
            try
            {
                // Clearing the list and detaching ItemsSource first means a failed or empty load
                // leaves the list blank instead of showing old rows.
                st_list.Clear();
                ListView1.ItemsSource = null;
                string networkStatus = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

                if (networkStatus == "Connected")
                {
                    // Sqlite-net's Get throws when no row has key 1, so a missing login ends in
                    // the "Something went wrong" alert.
                    var user = _sqLiteConnection.Get<Login_sql>(1);
                    var url = new Uri(App.BaseApi + "Current_punch?phone_number=" + QueryValue(user.phone_no));
                    using (HttpClient client = new HttpClient())
                    {
                        string content = await client.GetStringAsync(url);
                        // The server sends a JSON string literal, so the expected text includes
                        // its quotes. In this case ItemsSource stays null.
                        if (content == "\"No data\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage, true);
                            return;
                        }
                        else
                        {
                            current_punch_cls[] visits = JsonConvert.DeserializeObject<current_punch_cls[]>(content);
                            foreach (var x in visits)
                            {
                                // Only the display fields get a label. For example, address "Main
                                // St" becomes "Address  :  Main St", while coordinates, phone and
                                // user fields are copied as they are.
                                var t = new current_punch_cls();
                                t.created_date_d = "Date  :  " + x.created_date;
                                t.address = "Address  :  " + x.address;
                                t.client_name = "Client Name  :  " + x.client_name;
                                t.client_place = "Client Place  :  " + x.client_place;
                                t.job_desc = "Job Description  :  " + x.job_desc;
                                t.latitude_longitude = x.latitude_longitude;
                                t.phone_number = x.phone_number;
                                t.user_id = x.user_id;
                                t.user_name = x.user_name;
                                st_list.Add(t);
                            }
                        }
                    }
                    ListView1.ItemsSource = st_list;
                    await Navigation.RemovePopupPageAsync(loadingPage, true);
                }
                else
                {
                    await DisplayAlert("Notification", "No Internet", "OK");
                    await Navigation.RemovePopupPageAsync(loadingPage, true);
                }
            }
            catch (Exception)
            {
                ret = 1;
            }

            switch (ret)
            {
                case 0:
                    {
                        break;
                    }
                case 1:
                    {
                        await DisplayAlert("Notification", "Something went wrong", "OK");
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        break;
                    }
            }

        }

        /// <summary>
        /// Returns "latitude,longitude" or the marker "error", and Button_Clicked relies on both
        /// forms.
        /// </summary>
        public async Task<string> location()
        {
            try
            {
                var locator = CrossGeolocator.Current;
                // The plugin measures this accuracy in meters.
                locator.DesiredAccuracy = 50;
                // If no fix arrives in 10 seconds, the exception is caught below and the caller
                // receives "error". The numbers keep dot decimals in every culture.
                var location = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));
                return (location.Latitude.ToString(CultureInfo.InvariantCulture) + "," + location.Longitude.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception a)
            {
                a.ToString();
                return "error";
            }
        }

        /// <summary>
        /// The location is fetched before the text fields are checked, so an empty field is
        /// reported only after a GPS fix succeeds.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);
            try
            {
                string networkStatus = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (networkStatus == "Connected")
                {
                    string ll = await location();
                    if (ll == "error")
                    {
                        await DisplayAlert("Notification", "enable to get your location please turn it on", "OK");
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        return;
                    }
                    // Fields are checked in the order place, client name, job description. The
                    // first empty one stops the submit with its own message.
                    if (place.Text == null || place.Text == "")
                    {
                       
                        await DisplayAlert("Notification", "Please enter place", "OK");
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        return;
                    }

                    if (c_name.Text == null || c_name.Text == "")
                    {
                       
                        await DisplayAlert("Notification", "Please enter client name", "OK");
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        return;
                    }
                    if (desc.Text == null || desc.Text == "")
                    {
                        
                        await DisplayAlert("Notification", "Please enter job description", "OK");
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        return;
                    }


                    // Both sides use the invariant culture, so the comma can only be the
                    // separator. For example, "12.5,77.3" splits into 12.5 and 77.3.
                    double lat = Convert.ToDouble(ll.ToString().Split(',')[0], CultureInfo.InvariantCulture);
                    double log = Convert.ToDouble(ll.ToString().Split(',')[1], CultureInfo.InvariantCulture);
                    
                    Xamarin.Forms.Maps.Geocoder geocoder = new Xamarin.Forms.Maps.Geocoder();
                    string addr = "";
                    var position = new Xamarin.Forms.Maps.Position(lat, log);
                    IEnumerable<string> possibleAddresses = await geocoder.GetAddressesForPositionAsync(position);
                    // All geocoder results are joined with two spaces, and a trailing pair is
                    // kept. If none are found, the address is sent empty.
                    foreach (var address in possibleAddresses)
                    {
                        addr = addr + address + "  ";
                    }
                    // Every value in the query below passes through QueryValue. The Trim calls are
                    // reached only after the checks above have ruled out null. user_id is sent as
                    // the literal text null.
                    var user = _sqLiteConnection.Get<Login_sql>(1);
                    // The expense total is sent as typed, or 0 when the box is empty.
                    var url = new Uri(App.BaseApi + "Current_punch?Client_place=" + QueryValue(place.Text.Trim()) + "&Client_name=" + QueryValue(c_name.Text.Trim()) + "&job_desc=" + QueryValue(desc.Text.Trim()) + "&user_id=null" + "&user_name=" + QueryValue(user.User_name) + "&phone_number=" + QueryValue(user.phone_no) + "&latitude_longitude=" + QueryValue(ll.ToString()) + "&address=" + QueryValue(addr)+ "&exp_from="+QueryValue(frm.Text)+ "&exp_to="+QueryValue(to.Text)+ "&exp_total="+QueryValue(string.IsNullOrEmpty(tot.Text) ? "0" : tot.Text)+ "&exp_remark="+QueryValue(remark.Text));
                    using (HttpClient client = new HttpClient())
                    {
                        string content = await client.GetStringAsync(url);
                        // Only the exact quoted reply "success" counts. On success the page
                        // removes itself from the navigation stack. Any other reply leaves the
                        // page open with the entered data.
                        if (content == "\"success\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage, true);
                            await DisplayAlert("Notification", "updated successfully", "OK");
                            Navigation.RemovePage(this);
                        }
                        else
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage, true);
                            await DisplayAlert("Notification", "something went wrong", "OK");
                        }
                    }
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage, true);
                    await DisplayAlert("Notification", "No Internet", "OK");
                }
            }
            catch (Exception)
            {
                // This catches failures from geocoding, the request (GetStringAsync throws on a
                // non-success status) or parsing. The popup is still closed before the alert.
                await Navigation.RemovePopupPageAsync(loadingPage, true);
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
            
        }

        /// <summary>
        /// Null becomes an empty value. Anything else is percent-encoded, so "A&amp;B" becomes
        /// "A%26B" and cannot split the query string.
        /// </summary>
        private static string QueryValue(string value)
        {
            return value == null ? "" : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Shows or hides the expense section. Hidden fields are still read and sent on submit.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (exp_stack.IsVisible == true)
            {
                exp_stack.IsVisible = false;
            }
            else
            {
                exp_stack.IsVisible = true;
            }
        }
    }
}
