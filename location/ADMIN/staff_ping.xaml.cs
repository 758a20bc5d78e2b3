/*
 * Each time the page appears, it fetches every staff location report from the server, groups the
 * reports by address, puts one map pin per address and centres the map on the last report. The
 * grouped entries live in new_list. Each entry's text fields hold "|"-joined values for the people
 * reported at that address. A loading popup covers the whole load. On no connection, a "No data"
 * reply or any exception, the popup is closed, an alert is shown and the page removes itself from
 * navigation. Distance1 is a separate great-circle distance helper measured from
 * sourceLat/sourceLog.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static location.Classess.admin_map_location;

namespace location.ADMIN
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class staff_ping : ContentPage
    {
        /// <summary>
        /// Holds one entry per distinct address. The entries are rebuilt from scratch on every
        /// appearance.
        /// </summary>
        public ObservableCollection<sf_ping_common_location> new_list { get; set; }
        public staff_ping()
        {
            InitializeComponent();
            // Loading runs on Appearing, not in the constructor, so it repeats each time the page
            // appears, clearing the old pins first.
            Appearing += Staff_ping_AppearingAsync;
            new_list = new ObservableCollection<sf_ping_common_location>();
        }
        /// <summary>
        /// Origin point for Distance1, in degrees.
        /// </summary>
        double sourceLat;
        double sourceLog;
        /// <summary>
        /// Uses the spherical law of cosines. The arc is converted to degrees, and each degree is
        /// 60 nautical miles, or 60*1.1515 = 69.09 statute miles. So 1 degree of arc gives 69.09
        /// miles; with the default 'M' that becomes 69.09*1609.344 ≈ 111,190 metres. 'N' returns
        /// nautical miles, and 'L' or any other char returns statute miles.
        /// </summary>
        public double Distance1(double destinationLat, double destinationLog, char unit = 'M')
        {
            double rlat1 = Math.PI * sourceLat / 180;
            double rlat2 = Math.PI * destinationLat / 180;
            double theta = sourceLog - destinationLog;
            double rtheta = Math.PI * theta / 180;
            double dist =
                Math.Sin(rlat1) * Math.Sin(rlat2) + Math.Cos(rlat1) *
                Math.Cos(rlat2) * Math.Cos(rtheta);
            dist = Math.Acos(dist);
            dist = dist * 180 / Math.PI;
            dist = dist * 60 * 1.1515;
            switch (unit)
            {
                case 'M':
                    return dist * 1.609344 * 1000;
                case 'N':
                    return dist * 0.8684;
                case 'L':
                    return dist;
            }
            return dist;
        }
        private async void Staff_ping_AppearingAsync(object sender, EventArgs e)
        {
            // The connectivity result becomes a string, and that string is compared below.
            var status = CrossConnectivity.Current.IsConnected == true ? "Connected" : "No Connection";
            var page = new LoadingPopupPage();
            // The popup is pushed before the try so that every exit path, including the catch, can
            // remove it.
            await Navigation.PushPopupAsync(page);
            try
            {
                if (status == "Connected")
                {
                    // Both collections are cleared before the reload so that pins from an earlier
                    // appearance are not duplicated.
                    new_list.Clear();
                    customMap.Pins.Clear();
                    var uri = new Uri(App.BaseApi + "staff_locaton_by_admin/all_staff_location");
                    using (var client = new HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);
                        // The server sends the JSON string literal "No data", quotes included,
                        // when there are no records.
                        if (response == "\"No data\"")
                        {
                            await Navigation.RemovePopupPageAsync(page);
                            await DisplayAlert("Notification", "No record found", "OK");
                            Navigation.RemovePage(this);
                            return;
                        }
                        var pings = Newtonsoft.Json.JsonConvert.DeserializeObject<sf_ping[]>(response);
                        foreach (var item in pings)
                        {

                            // latitude_longitude is "lat,lng". It is parsed with InvariantCulture
                            // so that "." is read as the decimal point whatever the device locale.
                            var item_lat_log_1 = Convert.ToDouble(item.latitude_longitude.ToString().Split(',')[0], CultureInfo.InvariantCulture);
                            var item_lat_log_2 = Convert.ToDouble(item.latitude_longitude.ToString().Split(',')[1], CultureInfo.InvariantCulture);
                            // Includes item itself. Because the outer loop visits every report,
                            // each address group is walked once per member. For example, reports A
                            // and B at address X: on A, A creates the entry and B is appended; on
                            // B, both are already listed and are skipped by the check below.
                            var same_address = pings.Where(x => x.address==item.address).ToList();
                            foreach (var ping in same_address)
                            {
                                // The first grouped report always starts a new entry, since there
                                // is nothing to match against yet.
                                if (new_list.Count() == 0)
                                {
                                    // Times are built from Hour and the two-digit Minute, so
                                    // 9:05 is shown as "9:05".
                                    new_list.Add(new sf_ping_common_location {address=ping.address,cur_date=ping.cur_date.Hour+":"+ping.cur_date.Minute.ToString("00"),latitude_longitude=ping.latitude_longitude,phone_no=ping.phone_no,user_name=ping.user_name,name_time=ping.user_name+"("+ping.cur_date.Hour+":"+ping.cur_date.Minute.ToString("00")+")" });
                                }
                                else  
                                {
                                    // An entry with the same address gets this report.
                                    var res= new_list.Where(c => c.address == ping.address);
                                    // Matching is by exact address string, so an address spelled
                                    // differently starts its own entry.
                                    if (res.Any())
                                    {
                                        // The name must equal one whole "|"-separated part; a
                                        // substring of another name does not count as a match.
                                        if (!res.FirstOrDefault().user_name.Split('|').Contains(ping.user_name))
                                        {
                                            // Runs only when this address already has an entry
                                            // that does not list this user_name, so a repeat
                                            // report from a listed person is dropped. Fields are
                                            // joined with "|" in the same order, so position k in
                                            // each field belongs to the same person.
                                            res.FirstOrDefault().cur_date = res.FirstOrDefault().cur_date +"|"+ ping.cur_date.Hour + ":" + ping.cur_date.Minute.ToString("00");
                                            res.FirstOrDefault().latitude_longitude = res.FirstOrDefault().latitude_longitude +"|"+ ping.latitude_longitude;
                                            res.FirstOrDefault().phone_no = res.FirstOrDefault().phone_no +"|"+ ping.phone_no;
                                            res.FirstOrDefault().user_name = res.FirstOrDefault().user_name +"|"+ping.user_name;
                                            res.FirstOrDefault().name_time = res.FirstOrDefault().name_time + "|" + ping.user_name + "(" + ping.cur_date.Hour + ":" + ping.cur_date.Minute.ToString("00") + ")";
                                        }
                                    }
                                    else
                                    {
                                        // This is the first report for this address, so it starts
                                        // a new entry in the same single-value format.
                                        new_list.Add(new sf_ping_common_location { address = ping.address, cur_date = ping.cur_date.Hour + ":" + ping.cur_date.Minute.ToString("00"), latitude_longitude = ping.latitude_longitude, phone_no = ping.phone_no, user_name = ping.user_name, name_time = ping.user_name + "(" + ping.cur_date.Hour + ":" + ping.cur_date.Minute.ToString("00") + ")" });
                                    }
                                }
                              
                            }
                    
                        }
                        // Each entry gets one pin, placed at its first person's coordinates. For
                        // example, "12.9,77.5|13.0,77.6" yields Split('|')[0] = "12.9,77.5", so
                        // lat 12.9 and lng 77.5. Label and Id carry the full "|"-joined name/time
                        // and phone lists.
                        foreach (var item1 in new_list)
                        {
                            var item_lat_log_1_1 = Convert.ToDouble(item1.latitude_longitude.Split('|')[0].Split(',')[0], CultureInfo.InvariantCulture);
                            var item_lat_log_2_1 = Convert.ToDouble(item1.latitude_longitude.Split('|')[0].Split(',')[1], CultureInfo.InvariantCulture);
                            var customPin1 = new Xamarin.Forms.Maps.Pin
                            {
                                Type = Xamarin.Forms.Maps.PinType.Place,
                                Position = new Xamarin.Forms.Maps.Position(item_lat_log_1_1, item_lat_log_2_1),
                                Label = item1.name_time,
                                Address = item1.address,
                                Id =item1.phone_no

                            };
                            customMap.Pins.Add(customPin1);
                        }
                        // The map centres on the last report in server order, with a 15-mile
                        // radius. An empty array makes lastdata null, and the exception that
                        // follows goes to the catch below.
                        var lastdata = pings.LastOrDefault();
                        var item_lat_log_1_lastdata = Convert.ToDouble(lastdata.latitude_longitude.ToString().Split(',')[0], CultureInfo.InvariantCulture);
                        var item_lat_log_2_lastdata = Convert.ToDouble(lastdata.latitude_longitude.ToString().Split(',')[1], CultureInfo.InvariantCulture);
                        customMap.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(item_lat_log_1_lastdata, item_lat_log_2_lastdata), Xamarin.Forms.Maps.Distance.FromMiles(15)));

                        // The popup is closed only after the pins and the map region are set.
                        await Navigation.RemovePopupPageAsync(page);
                    }
                }
                else
                {
                    // With no connection, nothing is fetched and the page leaves the navigation
                    // stack.
                    await Navigation.RemovePopupPageAsync(page);
                    await DisplayAlert("Notification", "No Internet", "OK");
                    Navigation.RemovePage(this);
                    return;
                }
            }
            catch (Exception ex)
            {

                // Any network, JSON or coordinate-parsing failure ends here. Every such failure is
                // handled alike: a generic alert, then the page is removed.
                await Navigation.RemovePopupPageAsync(page);
                await  DisplayAlert("Notification", "something went wrong", "OK");
                Navigation.RemovePage(this);
                ex.ToString();
                return;
            }


        }
    }
}
