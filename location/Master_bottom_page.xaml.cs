/*
 * Runs a home page for daily punch-in and punch-out plus a pending-job list, all keyed to the
 * login row stored in SQLite under key 1. Each time the page appears it checks location
 * permission, disables the punch buttons already used today according to local Punch_sql rows, and
 * loads pending jobs from the server (caching new ones) or from the cache when offline. A punch
 * needs a photo taken first through the tap handler, then connectivity, an enabled location
 * service and a position fix. The fix is reverse-geocoded and posted as a Punch, and a "saved"
 * reply is mirrored in Punch_sql. Today's row id is built the same way in three places from
 * getMonthName and the phone number. App logout resets the login row, drops cached tables and
 * makes Login the main page.
 */
using location.Classess;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace location
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Master_bottom_page : ContentPage
	{
        /// <summary>
        /// Jobs returned by the server on the last online refresh, each with its creator name
        /// already prefixed; it is bound to ListView1 only on that path.
        /// </summary>
        public ObservableCollection<job_detail_cls> st_list { get; set; }
        /// <summary>
        /// Single connection from the platform SQLite service, shared by every read and write on
        /// this page.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// Only the jobs found new during the current refresh; pending_task empties it each time
        /// before refilling and inserting it.
        /// </summary>
        public ObservableCollection<XamarinForms.SQLite.Pending_job_sql> sql_job { get; set; }

        public Master_bottom_page()
		{
			InitializeComponent ();
            // Every later database call depends on this connection, so it is fetched right after
            // the XAML is built and before the Appearing handler can run.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

            st_list = new ObservableCollection<job_detail_cls>();
            sql_job = new ObservableCollection<XamarinForms.SQLite.Pending_job_sql>();

            // Appearing fires on every return to this page, including coming back from pages
            // pushed below, so the permission check, button state and pending list are all
            // refreshed each time.
            this.Appearing += Master_bottom_page_Appearing;
        }

        /// <summary>
        /// Asks for location permission only when it isn't already granted, first showing a
        /// rationale alert if the platform asks for one. A denial shows a message, an Unknown
        /// result shows nothing, and any exception is swallowed, so callers continue whatever the
        /// outcome.
        /// </summary>
        public async Task per_location_Async()
        {

            try
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location))
                    {
                        await Application.Current.MainPage.DisplayAlert("Need location", "Gunna need that location", "OK");
                    }

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    // RequestPermissionsAsync returns a dictionary keyed by permission, so the
                    // outcome for Location is read from it.
                    status = results[Plugin.Permissions.Abstractions.Permission.Location];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {

                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    await Application.Current.MainPage.DisplayAlert("Location Denied", "Can not continue, try again.", "OK");
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// The permission prompt runs before the loading popup is pushed, so the two never overlap.
        /// Every step after the popup runs outside any try block; sqlite-net's Get throws when no
        /// login row has key 1.
        /// </summary>
        private async void Master_bottom_page_Appearing(object sender, EventArgs e)
        {

            await per_location_Async();
            //open loading popup here
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await this.Navigation.PushPopupAsync(loadingPage);

            XamarinForms.SQLite.Login_sql data = _sqLiteConnection.Get<XamarinForms.SQLite.Login_sql>(1);
            // Today's id is the day without zero padding, a three-letter month, the four-digit
            // year and the phone number joined by dashes; day 7 of month 3 gives "7-Mar-", then
            // the year and phone. It must match the id the punch handlers store.
            string id_name = DateTime.Now.Day + "-" + getMonthName(DateTime.Now.Month.ToString()) + "-" + DateTime.Now.Year + "-" + data.phone_no;

            List<XamarinForms.SQLite.Punch_sql> result1 = _sqLiteConnection.Table<XamarinForms.SQLite.Punch_sql>().ToList();
            if (result1.Any())
            {
                // A stored login value of null also differs from "", so such a row still disables
                // the button; only an empty string leaves it enabled.
                if (result1.Where(x => x.Phone_no == data.phone_no && x.tbl_id == id_name && x.login != "").Any())
                {
                    login_btn.IsEnabled = false;
                }
                // Logout is checked separately from login, so after a stored login alone only the
                // login button is disabled.
                if (result1.Where(x => x.Phone_no == data.phone_no && x.tbl_id == id_name && x.logout != "").Any())
                {
                    logout_btn.IsEnabled = false;
                }
            }

            //for pending list
            await pending_task();

            // The popup is removed only after the pending list has loaded, so it covers the whole
            // refresh.
            await this.Navigation.RemovePopupPageAsync(loadingPage);
        }

        /// <summary>
        /// Online, it fetches the user's pending jobs, shows all of them and saves to SQLite only
        /// those not already stored; offline, it shows whatever was saved earlier. Errors anywhere
        /// end in one generic alert.
        /// </summary>
        public async Task pending_task() 
        {
            
            try
            {
                // Clearing before fetching means a failed request leaves the list empty rather
                // than stale, and the catch below tells the user.
                st_list.Clear();
                // Detaching the source first keeps the list from showing old rows while the
                // request is in flight.
                ListView1.ItemsSource = null;
                var network = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (network == "Connected")
                {
                    // The phone number from login row 1 selects whose jobs the server returns.
                    XamarinForms.SQLite.Login_sql data = _sqLiteConnection.Get<XamarinForms.SQLite.Login_sql>(1);
                    var uri = new Uri(App.BaseApi + "pending_job?phone_no=" + data.phone_no);

                    using (var client = new System.Net.Http.HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);
                        // The server replies with a JSON-encoded string, so an empty result
                        // arrives wrapped in quotes and is compared that way; on this path the
                        // list keeps a null source.
                        if(response == "\"No data\"")
                        {
                            lbl_pending.Text = "No Pending Task";
                            return;
                        }
                        // Deserialisation happens only after the "No data" check, because that
                        // reply is a JSON string rather than an array.
                        job_detail_cls[] dt = JsonConvert.DeserializeObject<job_detail_cls[]>(response);

                        List < XamarinForms.SQLite.Pending_job_sql > result = _sqLiteConnection.Table<XamarinForms.SQLite.Pending_job_sql>().ToList();
                        sql_job.Clear();

                        foreach (var item in dt)
                        {
                            // A job counts as already stored when phone number, tbl_id and
                            // created_date all match a saved row; matching jobs are still
                            // displayed but not inserted again.
                            if (!result.Where(x => x.phone_no == item.phone_no && x.tbl_id == item.tbl_id && x.created_date == item.created_date).Any())
                            {
                                XamarinForms.SQLite.Pending_job_sql sql = new XamarinForms.SQLite.Pending_job_sql();
                                sql.created_date = item.created_date;
                                sql.del_date = item.del_date;
                                sql.del_flag = item.del_flag;
                                sql.img_src = null;
                                sql.iS_pending = item.iS_pending;
                                sql.is_read = true;
                                sql.job_detail = item.job_detail;
                                sql.job_location = item.job_location;
                                sql.mod_date = item.mod_date;
                                sql.phone_no = item.phone_no;
                                sql.tbl_id = item.tbl_id;
                                sql.user_name = item.user_name;
                                // Stored rows get the "Created by : " prefix too, so the offline
                                // list shows the same text as the online one.
                                sql.created_by_name = "Created by : " + item.created_by_name;
                                sql.created_by_type = item.created_by_type;
                                sql_job.Add(sql);
                            }
                            // The prefix is added after the copy above, which already adds its
                            // own, so neither side gets it twice.
                            item.created_by_name = "Created by : " +item.created_by_name;
                            st_list.Add(item);
                        }
                        // sql_job is emptied at the start of each refresh, so only the jobs new on
                        // this one are stored. InsertAll runs as one transaction, so a failing row
                        // rolls back the whole batch.
                        _sqLiteConnection.InsertAll(sql_job, true);
                        // Binding happens after the loop, so the list receives the finished
                        // collection in one step.
                        ListView1.ItemsSource = st_list;
                    }
                }
                else
                {
                    List<XamarinForms.SQLite.Pending_job_sql> result = _sqLiteConnection.Table<XamarinForms.SQLite.Pending_job_sql>().ToList();
                    // Offline the list is bound straight to the stored rows, not to st_list.
                    ListView1.ItemsSource = result;
                }

            }
            catch (Exception s)
            {
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }

        /// <summary>
        /// Uses the Geolocator plugin with a desired accuracy of 50 and a ten-second timeout; a
        /// timeout or any other failure falls into the catch.
        /// </summary>
        public async Task<string> location()
        {
            try
            {
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));
                // Returns "lat,lng" text with dot decimals, or "error" on any failure. Callers
                // compare against "error" and then split on the comma, so both forms must stay as
                // they are.
                return Convert.ToString(position.Latitude, CultureInfo.InvariantCulture) + "," + Convert.ToString(position.Longitude, CultureInfo.InvariantCulture);
            }
            catch (Exception exes)
            {
                exes.ToString();
                return "error";
            }
        }

        /// <summary>
        /// Takes a front-camera photo and keeps its bytes in fileData_M, which both punch handlers
        /// require before doing anything else. A cancelled capture returns null and leaves the
        /// previous photo in place.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Plugin.Media.CrossMedia.Current.IsCameraAvailable && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Task.Delay(100);
                    // The photo is capped at 125 pixels on its longest side and compressed to
                    // quality 50, which keeps the byte array small enough to post inside the punch
                    // JSON.
                    var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        Directory = "Location App",
                        SaveToAlbum = true,
                        MaxWidthHeight = 125,
                        CompressionQuality = 50,
                        SaveMetaData = true,
                        Location = new Plugin.Media.Abstractions.Location(),
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
                        AllowCropping = true,
                        RotateImage = true
                    });

                    if (file == null)
                        return;

                    var stream = file.GetStream();
                    using (var br = new BinaryReader(stream))
                    {
                        // The whole stream is read in one call using its reported length, so the
                        // saved bytes are exactly the stored image file.
                        fileData_M = br.ReadBytes((int)(stream.Length));
                    }

                    // The local copy gives the image factory below its own reference, so clearing
                    // fileData_M after a punch doesn't affect the preview.
                    var photo = fileData_M;
                    file.Dispose();
                    // FromStream calls the factory whenever it needs the image, and each call gets
                    // a fresh MemoryStream over the same bytes.
                    profile_pic.Source = ImageSource.FromStream(() => new MemoryStream(photo));

                }
            }
            catch (Exception ss)
            {
                ss.ToString();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }

        /// <summary>
        /// Cleared together with fileData_M after a successful punch; nothing shown here sets it to
        /// a value.
        /// </summary>
        public string fileName_M;

        /// <summary>
        /// Bytes of the last photo taken; null means no photo yet, and both punch handlers stop
        /// with a prompt in that case.
        /// </summary>
        public byte[] fileData_M;

        private double lat = 0;

        private double lng = 0;

        /// <summary>
        /// Records today's punch-in. The loading popup is pushed first, and every exit path removes
        /// it, either directly or through PopAllPopupAsync in the no-photo and exception paths. The
        /// server decides whether today's login already exists, and the button is disabled only
        /// after a "saved" or "already login" reply.
        /// </summary>
        async void login_btn_Clicked(object sender, System.EventArgs e)
        {
            //open loading popup here
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await this.Navigation.PushPopupAsync(loadingPage);
            try
            {
                if (fileData_M == null)
                {
                    await this.Navigation.PopAllPopupAsync();
                    await DisplayAlert("Notification", "Please click photo", "OK");
                    return;
                }

                var network = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (network == "Connected")
                {
                    XamarinForms.SQLite.Login_sql data = _sqLiteConnection.Get<XamarinForms.SQLite.Login_sql>(1);

                    // Same id format as in the Appearing handler, so the stored row is found there
                    // on the next appearance.
                    string id_name = DateTime.Now.Day + "-" + getMonthName(DateTime.Now.Month.ToString()) + "-" + DateTime.Now.Year + "-" + data.phone_no;

                    // The platform location service must report "success"; any other answer just
                    // removes the popup and returns, with no message from this page.
                    if(await DependencyService.Get<Interface.ILocation_enable>().loc()== "success")
                    {
                        var result1 = await this.location();

                        if (result1 == "error")
                        {
                            await DisplayAlert("Notification", "enable to get your location please turn it on", "OK");
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            return;
                        }

                        // location() built the string with the invariant culture, so it is parsed
                        // with it too, whatever the device culture.
                        double latt = Convert.ToDouble(result1.ToString().Split(',')[0], CultureInfo.InvariantCulture);
                        // Index 1 is the longitude, the part after the only comma in the string
                        // that location() builds.
                        double lon = Convert.ToDouble(result1.ToString().Split(',')[1], CultureInfo.InvariantCulture);

                        var locator = new Xamarin.Forms.Maps.Geocoder();
                        var address = "";
                        var position = new Xamarin.Forms.Maps.Position(latt, lon);
                        // Every address the geocoder returns is appended with two spaces between
                        // them; when none is found the address stays empty and the punch still
                        // goes ahead.
                        var possibleAddresses = await locator.GetAddressesForPositionAsync(position);
                        foreach (var addr in possibleAddresses)
                            address = address + addr + "  ";

                        Punch punch = new Punch();
                        punch.Address_IN = address;
                        punch.Address_OUT = "";
                        punch.databyte = fileData_M;
                        punch.Latitude_longitude_IN = result1.ToString();
                        punch.Latitude_longitude_OUT = "";
                        punch.photo_path_IN = id_name + "_IN.jpg";
                        punch.photo_path_OUT = "";
                        punch.tbl_id = id_name;
                        punch.Phone_no = data.phone_no;
                        punch.User_name = data.User_name;
                        // The "save" value marks this post as a punch-in; the logout handler sends
                        // the same shape with "update" and the OUT fields filled in.
                        punch.dmltype = "save";

                        string response = null;
                        //call api
                        var uri = new Uri(App.BaseApi + "Punch");

                        var json = JsonConvert.SerializeObject(punch);
                        var httpClient = new System.Net.Http.HttpClient();
                        // The body is sent as UTF-8 text/json and the reply is read as raw text,
                        // so the checks below compare against quoted JSON strings.
                        response = await (await httpClient.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"))).Content.ReadAsStringAsync();

                        if (response == "\"error\"")
                        {
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "please try again", "OK");
                            return;
                        }
                        else if (response == "\"saved\"")
                        {
                            // The local row records the login time that Appearing later checks to
                            // disable the login button, and an empty logout value that keeps the
                            // logout button enabled.
                            _sqLiteConnection.Insert(new XamarinForms.SQLite.Punch_sql
                            {
                                Address_IN = address,
                                Address_OUT = "",
                                databyte = fileData_M,
                                Latitude_longitude_IN = result1.ToString(),
                                Latitude_longitude_OUT = "",
                                photo_path_IN = id_name + "_IN.jpg",
                                photo_path_OUT = "",
                                tbl_id = id_name,
                                Phone_no = data.phone_no,
                                User_name = data.User_name,
                                login = DateTime.Now.ToString(),
                                logout = ""
                            });
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Login Successfull", "OK");
                            // Resetting the preview and clearing fileData_M forces a new photo
                            // before the logout punch.
                            profile_pic.Source = "avatar.png";
                            fileData_M = null;
                            fileName_M = null;
                            login_btn.IsEnabled = false;
                            return;
                        }
                        else if (response == "\"already login\"")
                        {
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "already login for today", "OK");
                            // No local row is written for this reply, so the button stays disabled
                            // only until the next Appearing rebuilds the state from stored rows.
                            login_btn.IsEnabled = false;
                            return;
                        }
                        else
                        {
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "error please try again", "OK");
                            return;
                        }
                    }
                    else
                    {
                        await this.Navigation.RemovePopupPageAsync(loadingPage);
                        return;
                    }
                }
                else
                {
                    await this.Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet", "OK");
                }

            }
            catch (Exception sss)
            {
                await this.Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");

            }
        }

        /// <summary>
        /// Maps a month number given as text to its three-letter English abbreviation; "3" gives
        /// "Mar". The input must be unpadded ("03" doesn't match), and anything outside "1" to "12"
        /// returns an empty string.
        /// </summary>
        private string getMonthName(string mntID)
        {
            string strMonthName = "";
            if (mntID == "1")
                strMonthName = "Jan";
            else if (mntID == "2")
                strMonthName = "Feb";
            else if (mntID == "3")
                strMonthName = "Mar";
            else if (mntID == "4")
                strMonthName = "Apr";
            else if (mntID == "5")
                strMonthName = "May";
            else if (mntID == "6")
                strMonthName = "Jun";
            else if (mntID == "7")
                strMonthName = "Jul";
            else if (mntID == "8")
                strMonthName = "Aug";
            else if (mntID == "9")
                strMonthName = "Sep";
            else if (mntID == "10")
                strMonthName = "Oct";
            else if (mntID == "11")
                strMonthName = "Nov";
            else if (mntID == "12")
                strMonthName = "Dec";
            return strMonthName;
        }

        /// <summary>
        /// Records today's punch-out in the same way as the login handler, except that the post
        /// carries only the OUT fields and a "saved" reply updates the existing local rows instead
        /// of inserting one.
        /// </summary>
        async void logout_btn_Clicked(object sender, System.EventArgs e)
        {
            //open loading popup here
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await this.Navigation.PushPopupAsync(loadingPage);
            try
            {
                if (fileData_M == null)
                {
                    await this.Navigation.PopAllPopupAsync();
                    await DisplayAlert("Notification", "Please click photo", "OK");
                    return;
                }
                var network = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (network == "Connected")
                {
                    XamarinForms.SQLite.Login_sql data = _sqLiteConnection.Get<XamarinForms.SQLite.Login_sql>(1);
                    string id_name = DateTime.Now.Day + "-" + getMonthName(DateTime.Now.Month.ToString()) + "-" + DateTime.Now.Year + "-" + data.phone_no;

                    if(await DependencyService.Get<Interface.ILocation_enable>().loc()== "success")
                    {
                        var result1 = await this.location();

                        if (result1 == "error")
                        {
                            await DisplayAlert("Notification", "enable to get your location please turn it on", "OK");
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            return;
                        }

                        double latt = Convert.ToDouble(result1.ToString().Split(',')[0], CultureInfo.InvariantCulture);
                        double lon = Convert.ToDouble(result1.ToString().Split(',')[1], CultureInfo.InvariantCulture);

                        var locator = new Xamarin.Forms.Maps.Geocoder();
                        var address = "";
                        var position = new Xamarin.Forms.Maps.Position(latt, lon);
                        var possibleAddresses = await locator.GetAddressesForPositionAsync(position);
                        foreach (var addr in possibleAddresses)
                            address = address + addr + "  ";

                        Punch punch = new Punch();
                        punch.Address_IN = "";
                        punch.Address_OUT = address;
                        punch.Latitude_longitude_IN = "";
                        // The raw "lat,lng" string is sent unchanged; the parse above only feeds
                        // the geocoder.
                        punch.Latitude_longitude_OUT = result1;
                        punch.photo_path_IN = "";
                        punch.photo_path_OUT = id_name + "_OUT.jpg";
                        punch.tbl_id = id_name;
                        punch.Phone_no = data.phone_no;
                        punch.User_name = data.User_name;
                        // "update" marks this post as the punch-out for the row the server already
                        // holds under the same tbl_id.
                        punch.dmltype = "update";
                        punch.databyte = fileData_M;

                        string response = null;
                        //call api
                        var uri = new Uri(App.BaseApi + "Punch");

                        var json = JsonConvert.SerializeObject(punch);
                        var httpClient = new System.Net.Http.HttpClient();
                        response = await (await httpClient.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"))).Content.ReadAsStringAsync();

                        if (response == "\"error\"")
                        {
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "please try again", "OK");
                            return;
                        }
                        else if (response == "\"saved\"")
                        {

                            // ToList loads the table into memory before filtering, so the updates
                            // inside the loop don't change the sequence being enumerated.
                            var data2 = _sqLiteConnection.Table<XamarinForms.SQLite.Punch_sql>().ToList().Where(c => c.Phone_no == data.phone_no && c.tbl_id == id_name).Select(c => c.ID);
                            if (data2.Any())
                            {
                                foreach (var i in data2)
                                {
                                    var stored_punch = _sqLiteConnection.Get<XamarinForms.SQLite.Punch_sql>(i);

                                    // sqlite-net's Update writes every column by primary key, so
                                    // the IN fields and login time are copied from the stored row
                                    // to keep them from being reset.
                                    _sqLiteConnection.Update(new XamarinForms.SQLite.Punch_sql
                                    {
                                        ID = i,
                                        Address_IN = stored_punch.Address_IN,
                                        Address_OUT = address,
                                        Latitude_longitude_IN = stored_punch.Latitude_longitude_IN,
                                        Latitude_longitude_OUT = result1,
                                        photo_path_IN = stored_punch.photo_path_IN,
                                        photo_path_OUT = id_name + "_OUT.jpg",
                                        tbl_id = id_name,
                                        Phone_no = data.phone_no,
                                        User_name = data.User_name,
                                        login = stored_punch.login,
                                        logout = DateTime.Now.ToString(),
                                        databyte = fileData_M
                                    });
                                }
                            }
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Logout Successfull", "OK");
                            // If no local row matched, nothing is stored locally, but the success
                            // message still shows and the button is disabled for this visit only.
                            profile_pic.Source = "avatar.png";
                            fileData_M = null;
                            fileName_M = null;
                            logout_btn.IsEnabled = false;
                            return;
                        }
                        else if (response == "\"Please do login\"")
                        {
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Please do login for today", "OK");
                            // The server has no punch-in for today, so the logout button is left
                            // enabled to allow a retry after logging in.
                            return;
                        }
                        else if (response == "\"already logout\"")
                        {
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "already logout for today", "OK");
                            logout_btn.IsEnabled = false;
                            return;
                        }
                        else
                        {
                            await this.Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "error please try again", "OK");
                            return;
                        }
                    }
                    else
                    {
                        await this.Navigation.RemovePopupPageAsync(loadingPage);
                        return;
                    }

                }
                else
                {
                    await this.Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet", "OK");
                }
            }
            catch (Exception ss)
            {
                await this.Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");

            }
        }

        /// <summary>
        /// Opens the page for the current punch; this handler doesn't wait for the navigation to
        /// finish.
        /// </summary>
        private void current_punch_clicked(object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new current_punch());
        }

        /// <summary>
        /// Opens the page for updating pending jobs; the list here refreshes when this page appears
        /// again.
        /// </summary>
        private void pending_job(object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new pending_job_update());
        }

        private void Profile(object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new profile());
        }

        /// <summary>
        /// The map page opens only when the platform location service reports "success"; otherwise
        /// the tap does nothing.
        /// </summary>
        private async void map_loc(object sender, System.EventArgs e)  
        {
            //for location user found or not
            if(await DependencyService.Get<Interface.ILocation_enable>().loc()== "success")
            {
                await this.Navigation.PushAsync(new map_location());
            }
        }

        /// <summary>
        /// Runs only after the user confirms. It resets the stored login, drops the cached punch
        /// and job tables, and replaces the whole navigation stack with the Login page.
        /// </summary>
        private async void logout_clicked(object sender, EventArgs e)
        {
            bool answer = await this.DisplayAlert("Notification", "Are You Sure Want To Logout?", "Ok", "Cancel");
            if(answer == true)
            {
                //for logout
                var login_table = "Login_sql";
                // GetTableInfo returns no columns for a missing table, so each check skips its
                // step when that table was never created.
                var result5 = _sqLiteConnection.GetTableInfo(login_table);
                if (result5.Any())
                {
                    // Because Update writes every column, this row keeps its key and the new phone
                    // number while all its other columns return to defaults.
                    _sqLiteConnection.Update(new XamarinForms.SQLite.Login_sql
                    {
                        ID = 1,
                        phone_no = "hello",
                    });
                }

                var punch_table = "Punch_sql";
                var result4 = _sqLiteConnection.GetTableInfo(punch_table);
                if (result4.Any())
                {
                    _sqLiteConnection.DropTable<XamarinForms.SQLite.Punch_sql>();
                }

                var job_table = "Pending_job_sql";
                var result2 = _sqLiteConnection.GetTableInfo(job_table);
                if (result2.Any())
                {
                    _sqLiteConnection.DropTable<XamarinForms.SQLite.Pending_job_sql>();
                }

                var token_table = "Firebase_token_sqllite";
                var result = _sqLiteConnection.GetTableInfo(token_table);
                if (result.Any())
                {
                    _sqLiteConnection.DropTable<XamarinForms.SQLite.Pending_job_sql>();
                }
                // A new NavigationPage rooted at Login becomes the main page with its bar hidden,
                // so there is no back navigation into this page.
                var navigationPage = new NavigationPage(new Login());
                NavigationPage.SetHasNavigationBar(navigationPage.CurrentPage, false);
                Application.Current.MainPage = navigationPage;
            }
        }
    }
}
