/*
 * Shows a sign-in form and a sign-up form on one page, keeps the signed-in profile in a local
 * SQLite table, and replaces the app's main page once the server accepts the user. The constructor
 * opens the connection and creates any missing tables. Each time the page appears, it asks for
 * location permission and then storage permission. Sign-up gathers the form fields, the picked
 * photo held in fileName_M and fileData_M, the user type held in TYPE, a GPS fix from location()
 * and a reverse-geocoded address, then posts them as JSON to the login endpoint. Sign-in posts a
 * form to the same endpoint and copies the returned profile into the local row, and both flows
 * first need a row in Firebase_token_sqllite.
 */
using location.Classess;
using location.Interface;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.Text.RegularExpressions;
using Xamarin.Forms.Maps;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using XamarinForms.SQLite;
using SQLite;
using System.Dynamic;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Connectivity;
using XamarinForms.Login;
using location.ADMIN;

namespace location
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage
	{
        /// <summary>
        /// Name of the picked photo, keeping only the part after the last '/'; Pick_img sets it,
        /// and sign-up prefixes it with the phone number to build photo_path.
        /// </summary>
        public string fileName_M;
		/// <summary>
		/// Bytes of the picked photo; this stays null until Pick_img succeeds, and sign-up refuses
		/// to continue while it is null.
		/// </summary>
		public byte[] fileData_M;
        private double lat;
        private double lng;
		/// <summary>
		/// The platform's ISQLite service supplies this connection in the constructor, and every
		/// table read and write on this page goes through it.
		/// </summary>
		readonly SQLiteConnection _sqLiteConnection;

		public Login ()
		{
          
			InitializeComponent ();
            // The connection must exist before create_tbl runs, because create_tbl queries and
            // creates tables through it.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
			create_tbl();
			// The permission prompts and the logo animation run each time the page appears, rather
			// than once during construction.
			Appearing += Login_AppearingAsync;

		}
        /// <summary>
        /// User type copied from picker_type by picker_type_SelectedIndexChanged; it is empty until
        /// a choice is made. Sign-up branches on "admin" and sends and stores this value as Type.
        /// </summary>
        string TYPE = "";
		/// <summary>
		/// Checks the storage permission. If it is not granted, shows the rationale alert when the
		/// platform asks for one, then requests the permission. The denied alert appears only for a
		/// final status other than Granted or Unknown. Any exception is swallowed, so the caller
		/// never sees a failure.
		/// </summary>
		public async Task per_storage_Async()
		{
			try
			{
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
				if (status != PermissionStatus.Granted)
				{
					if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
					{
						await Application.Current.MainPage.DisplayAlert("Need Storage", "Gunna need that location", "OK");
					}

					// The request returns a dictionary keyed by permission; reading the answer
					// back replaces the earlier status, so the final check sees the user's reply.
					var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
					status = results[Permission.Storage];
				}

				// Unknown passes along with Granted, so only the remaining statuses, such as
				// Denied, lead to the alert.
				if (status != PermissionStatus.Granted && status != PermissionStatus.Unknown)
				{
					await Application.Current.MainPage.DisplayAlert("Storage Denied", "Can not continue, try again.", "OK");
				}
			}
			catch (Exception ex)
			{

			}
		}
		/// <summary>
		/// Runs the same check, rationale, request and alert sequence as per_storage_Async, here
		/// for the location permission that location() and sign-up need.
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
					status = results[Permission.Location];
				}

				if (status != PermissionStatus.Granted && status != PermissionStatus.Unknown)
				{
					await Application.Current.MainPage.DisplayAlert("Location Denied", "Can not continue, try again.", "OK");
				}
			}
			catch (Exception ex)
			{

			}
		}
        /// <summary>
        /// Awaits the two permission prompts one after another, location first, so their dialogs
        /// come in sequence. The scaling of img to 1.4 over 8000 ms with a cubic ease-in starts
        /// only after both prompts finish.
        /// </summary>
        async void Login_AppearingAsync(object sender, EventArgs e)
		{
			await per_location_Async();
			await per_storage_Async();
			await img.ScaleTo(1.4, 8000, Easing.CubicIn);
		}
        /// <summary>
        /// Switches from the sign-in form to the sign-up form; OnBackButtonPressed switches back.
        /// </summary>
        void Sign_up_label_tab(object sender,EventArgs e)
        {
            sign_in_grid.IsVisible = false;
            sign_up_grid.IsVisible = true;
        }
        /// <summary>
        /// Returning false while sign-in is showing lets the back button act normally. On the
        /// sign-up form, the press is consumed and only flips the page back to sign-in.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (sign_in_grid.IsVisible == true)
            {
                return false;
            }
            else
            {
                sign_in_grid.IsVisible = true;
                sign_up_grid.IsVisible = false;
                return true;
            }
        }
        /// <summary>
        /// Lets the user pick a gallery photo at medium size. Stores its name and bytes for
        /// sign-up, shows the name in File_name_lbl and shows the image in Avatar_img. If the
        /// picker is unsupported, nothing happens; any exception shows a generic alert.
        /// </summary>
        async void Pick_img(object sender, EventArgs e)
        {
            try
            {
                bool? actBool1 = false;
                MediaFile file;
                actBool1 = CrossMedia.Current.IsPickPhotoSupported;
                if (actBool1 == true)
                {
                    await Task.Delay(100);
                        file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
                    {
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                    });
                    // A cancelled pick gives null, and returning here leaves any earlier
                    // fileName_M and fileData_M unchanged.
                    if (file == null)
                    {
                        return;
                    }

                    string filenamenew = file.Path;
                    // Keeps only the text after the last '/': /storage/pics/IMG_01.jpg becomes
                    // IMG_01.jpg. When there is no '/', LastIndexOf gives -1, so the whole path is
                    // kept.
                    filenamenew = file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    fileName_M = filenamenew;
                    File_name_lbl.Text = fileName_M;
                    Stream i = file.GetStream();
                    using (var data = new BinaryReader(i))
                    {

                        // Reads the whole stream in one call, using the stream's Length as the
                        // byte count; the cast to int limits that count to the int range.
                        fileData_M = data.ReadBytes((int)i.Length);
                    }

                    // The lambda captures this local array, so each time the image source asks for
                    // data it gets a new MemoryStream over the same bytes, even after file is
                    // disposed.
                    var photo = fileData_M;
                    file.Dispose();
                    Avatar_img.Source = ImageSource.FromStream(() => new MemoryStream(photo));
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }

        }
        /// <summary>
        /// Copies a stream from its current position to the end into a memory buffer and returns
        /// the bytes; it does not dispose the stream it is given.
        /// </summary>
        public byte[] load(Stream i)
        {
            using (var memoryStream = new MemoryStream())
            {
                i.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
        /// <summary>
        /// Validates the sign-up form. Then, given a token row, a connection and an enabled
        /// location service, it gets a GPS fix and an address, posts the profile to the login
        /// endpoint and acts on the reply. The loading popup pushed first is removed before each
        /// alert. Any exception clears all popups and shows a generic alert.
        /// </summary>
        async void sign_btn_clicked(object sender, EventArgs e)
        {

            try
            {
                // validate sets each of these to "success" or "error"; both must read "success"
                // before anything is sent.
                string email_succ = null, phone_succ = null;

                LoadingPopupPage loadingPage = new LoadingPopupPage();
                await Navigation.PushPopupAsync(loadingPage);
                // ^ binds tighter than ||, so each pair tests one field. A string can't be both ""
                // and null, so each XOR is true exactly when that field is empty or null.
                // Whitespace-only text still passes here.
                if (UserName.Text == "" ^ UserName.Text == null || Pwd1.Text == "" ^ Pwd1.Text == null || phone1.Text == "" ^ phone1.Text == null || email_id.Text == "" ^ email_id.Text == null)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "Please Enter Proper Details", "OK");
                    return;
                }
                else if (picker_type.SelectedIndex == -1)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please select type of user", "OK");
                    return;
                }
                else if (fileData_M == null)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please select profile image", "OK");
                    return;
                }

                if (email_id.Text == null || email_id.Text == "")
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please Enter proper Email", "OK");
                    return;
                }
                else
                {
                    // validate("email") checks the trimmed email_id text against its pattern; text
                    // that fails the pattern stops here with the email alert.
                    email_succ = validate("email");
                    if (email_succ == "error")
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "please Enter proper Email", "OK");
                        return;
                    }
                }
                if (phone1.Text == null || phone1.Text == "")
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "please Enter proper phone no.", "OK");
                    return;
                }
                else
                {
                    // The trimmed length must be exactly 10 before the digit check. Combined with
                    // validate's \d{10}, only ten consecutive digits pass: 9876543210 is accepted,
                    // while "98765 4321" has length 10 but fails the pattern.
                    if (phone1.Text.Trim().Length == 10)
                    {
                        phone_succ = validate("");
                        if (phone_succ == "error")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "please Enter proper phone no.", "OK");
                            return;
                        }
                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "please Enter proper phone no.", "OK");
                        return;
                    }
                    
                }

                if (UserName.Text == "" ^ UserName.Text == null || Pwd1.Text == "" ^ Pwd1.Text == null || phone1.Text == "" ^ phone1.Text == null || email_id.Text == "" ^ email_id.Text == null || fileData_M == null || picker_type.SelectedIndex == -1)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "Please Enter Proper Details", "OK");
                }
                else
                {
                    if (email_succ == "success" && phone_succ == "success")
                    {
                        // The device details and the push token come from the first row of this
                        // table; with no rows, sign-up stops with "No Token is Generated".
                        var tk_data = _sqLiteConnection.Table<Firebase_token_sqllite>();

                        if (tk_data.Any())
                        {
                            // Admin sign-up adds a pin check. Every other type goes to the else
                            // branch, which runs the same steps without the pin check.
                            if(TYPE == "admin")
                            {
                                // The phone is known to be 10 characters by now, so Substring(6)
                                // gives its last four: 9876543210 gives 3210, which must equal the
                                // trimmed pin entry.
                                var phone_pin = phone1.Text.Trim().Substring(6);
                                if(phone_pin != pin.Text.Trim())
                                {
                                    await Navigation.RemovePopupPageAsync(loadingPage);
                                    await DisplayAlert("Notification", "please please Enter proper Pin", "OK");
                                    return;
                                }
                                var connectivity = CrossConnectivity.Current;
                                if (connectivity.IsConnected)
                                {

                                    // The platform service reports whether location can be used.
                                    // Any answer other than "success" ends the flow with the popup
                                    // removed and no alert.
                                    string loc_succ = await DependencyService.Get<ILocation_enable>().loc();
                                    if (loc_succ == "success")
                                    {
                                        // location() returns "lat,lng" formatted with the
                                        // invariant culture, or "error" on failure or timeout.
                                        var ll = await location();
                                        if(ll == "error")
                                        {
                                            await DisplayAlert("Notification", "enable to get your location please turn it on", "OK");
                                            await Navigation.RemovePopupPageAsync(loadingPage);
                                            return;
                                        }
                                        // Splitting at the comma and parsing with the invariant
                                        // culture reverses location()'s formatting: "12.97,77.59"
                                        // gives 12.97 and 77.59.
                                        double lattd = Convert.ToDouble(ll.ToString().Split(',')[0], CultureInfo.InvariantCulture);
                                        double longtd = Convert.ToDouble(ll.ToString().Split(',')[1], CultureInfo.InvariantCulture);
                                        Geocoder geoCoder = new Geocoder();

                                        var addr = "";
                                        Position position = new Position(lattd, longtd);

                                        // Reverse geocoding can return several candidate
                                        // addresses. They are joined in order, each followed by
                                        // two spaces, so results A and B give "A  B  ".
                                        IEnumerable<string> possibleAddresses = await geoCoder.GetAddressesForPositionAsync(position);

                                        foreach (var add in possibleAddresses)
                                        {
                                            addr = addr + add + "  ";
                                        }

                                        string fileNameNew = null;
                                        // Prefixing the phone number makes the stored file name
                                        // per user: 9876543210 with IMG_01.jpg gives
                                        // 9876543210_IMG_01.jpg. Without a name, photo_path is
                                        // sent as an empty string.
                                        if (fileName_M != null)
                                        {
                                            fileNameNew = phone1.Text.Trim() + "_" + fileName_M;
                                        }



                                        string result = null;
                                        // The sign-in form goes to this same endpoint; this
                                        // request instead sends a JSON body with dmltype set to
                                        // "save".
                                        var uri = new Uri(App.BaseApi + "login");

                                        sign_up s = new sign_up();
                                        s.Address = addr;
                                        s.databyte = fileData_M;
                                        s.dmltype = "save";
                                        s.email = email_id.Text.Trim();
                                        s.Latitude_longitude = ll;
                                        // Each FirstOrDefault re-queries the token table; the
                                        // check above guarantees a row, so these reads get the
                                        // first row's fields.
                                        s.Mac_address = tk_data.FirstOrDefault().ip_addres;
                                        s.Manufacturer = tk_data.FirstOrDefault().manufacturer;
                                        s.Model = tk_data.FirstOrDefault().model_name;
                                        s.phone_no = phone1.Text.Trim();
                                        s.Token = tk_data.FirstOrDefault().token;
                                        if(fileNameNew == null)
                                        {
                                            s.photo_path = "";
                                        }
                                        else
                                        {
                                            s.photo_path = fileNameNew;
                                        }
                                        s.Type = TYPE;
                                        s.pwd = Pwd1.Text.Trim();
                                        // In this admin branch, the user name is sent uppercased,
                                        // while the local row saved below keeps the trimmed text
                                        // as typed.
                                        s.User_name = UserName.Text.Trim().ToUpper();
                                        var json = JsonConvert.SerializeObject(s);
                                        HttpClient l = new HttpClient();
                                            // Sends the serialized sign_up object as UTF-8 with
                                            // media type text/json, and reads the reply as a raw
                                            // string.
                                            var response = await l.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"));
                                            result = await response.Content.ReadAsStringAsync();




                                        // The reply is compared with its quotes included, that is,
                                        // as a JSON-encoded string. "exist" sends the user back to
                                        // the sign-in form, "saved" stores the profile locally,
                                        // and any other reply shows an error.
                                        if (result == "\"exist\"")
                                        {
                                            await Navigation.RemovePopupPageAsync(loadingPage);
                                            await DisplayAlert("Notification", "user exist please do sign in", "OK");
                                            sign_up_grid.IsVisible = false;
                                            sign_in_grid.IsVisible = true;
                                        }
                                        else if (result == "\"saved\"")
                                        {
                                            // Update matches on ID = 1 and never inserts, so this
                                            // overwrites the row that create_tbl seeds. It is
                                            // filled with the profile just sent, minus the token.
                                            _sqLiteConnection.Update(new Login_sql
                                            {
                                                ID = 1,
                                                Address = addr,
                                                databyte = fileData_M,
                                                phone_no = phone1.Text.Trim(),
                                                Model = tk_data.FirstOrDefault().model_name,
                                                email = email_id.Text.Trim(),
                                                Latitude_longitude = ll,
                                                Mac_address = tk_data.FirstOrDefault().ip_addres,
                                                Manufacturer = tk_data.FirstOrDefault().manufacturer,
                                                photo_path = fileNameNew,
                                                pwd = Pwd1.Text.Trim(),
                                                User_name = UserName.Text.Trim(),
                                                Type = TYPE

                                            });
                                            await Navigation.RemovePopupPageAsync(loadingPage);
                                            // Inside the admin branch, TYPE is "admin", so the
                                            // else case runs and opens Admin_Master_bottom_page.
                                            if (TYPE == "user")
                                            {
                                                Application.Current.MainPage = new NavigationPage(new Master_bottom_page());
                                            }
                                            else
                                            {
                                                Application.Current.MainPage = new NavigationPage(new Admin_Master_bottom_page());
                                            }

                                        }
                                        else
                                        {
                                            await Navigation.RemovePopupPageAsync(loadingPage);
                                            await DisplayAlert("Notification", "error please try again", "OK");
                                        }
                                    }
                                    else
                                    {
                                        // Location reported unavailable: the popup is removed
                                        // without any message.
                                        await Navigation.RemovePopupPageAsync(loadingPage);
                                    }
                                }
                                else
                                {
                                    await Navigation.RemovePopupPageAsync(loadingPage);
                                    await DisplayAlert("Notification", "No Internet", "OK");
                                }

                            }
                            else
                            {
                                // Same steps as the admin branch, minus the pin check; the user
                                // name here is sent trimmed but not uppercased.
                                var connectivity = CrossConnectivity.Current;
                                if (connectivity.IsConnected)
                                {

                                    string loc_succ = await DependencyService.Get<ILocation_enable>().loc();
                                    if (loc_succ == "success")
                                    {
                                        var ll = await location();
                                        if (ll == "error")
                                        {
                                            await DisplayAlert("Notification", "enable to get your location please turn it on", "OK");
                                            await Navigation.RemovePopupPageAsync(loadingPage);
                                            return;
                                        }
                                        double lattd = Convert.ToDouble(ll.ToString().Split(',')[0], CultureInfo.InvariantCulture);
                                        double longtd = Convert.ToDouble(ll.ToString().Split(',')[1], CultureInfo.InvariantCulture);
                                        Geocoder geoCoder = new Geocoder();

                                        var addr = "";
                                        Position position = new Position(lattd, longtd);

                                        IEnumerable<string> possibleAddresses = await geoCoder.GetAddressesForPositionAsync(position);

                                        foreach (var add in possibleAddresses)
                                        {
                                            addr = addr + add + "  ";
                                        }

                                        string fileNameNew = null;
                                        if (fileName_M != null)
                                        {
                                            fileNameNew = phone1.Text.Trim() + "_" + fileName_M;
                                        }



                                        string result = null;
                                        var uri = new Uri(App.BaseApi + "login");

                                        sign_up s = new sign_up();
                                        s.Address = addr;
                                        s.databyte = fileData_M;
                                        s.dmltype = "save";
                                        s.email = email_id.Text.Trim();
                                        s.Latitude_longitude = ll;
                                        s.Mac_address = tk_data.FirstOrDefault().ip_addres;
                                        s.Manufacturer = tk_data.FirstOrDefault().manufacturer;
                                        s.Model = tk_data.FirstOrDefault().model_name;
                                        s.phone_no = phone1.Text.Trim();
                                        s.Token = tk_data.FirstOrDefault().token;
                                        if (fileNameNew == null)
                                        {
                                            s.photo_path = "";
                                        }
                                        else
                                        {
                                            s.photo_path = fileNameNew;
                                        }
                                        s.Type = TYPE;
                                        s.pwd = Pwd1.Text.Trim();
                                        s.User_name = UserName.Text.Trim();
                                        var json = JsonConvert.SerializeObject(s);
                                        HttpClient l = new HttpClient();
                                        var response = await l.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"));
                                        result = await response.Content.ReadAsStringAsync();




                                        if (result == "\"exist\"")
                                        {
                                            await Navigation.RemovePopupPageAsync(loadingPage);
                                            await DisplayAlert("Notification", "user exist please do sign in", "OK");
                                            sign_up_grid.IsVisible = false;
                                            sign_in_grid.IsVisible = true;
                                        }
                                        else if (result == "\"saved\"")
                                        {
                                            // Same overwrite of the ID 1 row as in the admin
                                            // branch, with this branch's trimmed user name.
                                            _sqLiteConnection.Update(new Login_sql
                                            {
                                                ID = 1,
                                                Address = addr,
                                                databyte = fileData_M,
                                                phone_no = phone1.Text.Trim(),
                                                Model = tk_data.FirstOrDefault().model_name,
                                                email = email_id.Text.Trim(),
                                                Latitude_longitude = ll,
                                                Mac_address = tk_data.FirstOrDefault().ip_addres,
                                                Manufacturer = tk_data.FirstOrDefault().manufacturer,
                                                photo_path = fileNameNew,
                                                pwd = Pwd1.Text.Trim(),
                                                User_name = UserName.Text.Trim(),
                                                Type = TYPE

                                            });
                                            await Navigation.RemovePopupPageAsync(loadingPage);

                                            // Both outcomes in this branch open
                                            // Master_bottom_page.
                                            if (TYPE == "user")
                                            {
                                                Application.Current.MainPage = new NavigationPage(new Master_bottom_page());
                                            }
                                            else
                                            {
                                                Application.Current.MainPage = new NavigationPage(new Master_bottom_page());
                                            }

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
                                    }
                                }
                                else
                                {
                                    await Navigation.RemovePopupPageAsync(loadingPage);
                                    await DisplayAlert("Notification", "No Internet", "OK");
                                }
                            }
                           


                        }
                        else
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "No Token is Generated", "OK");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // PopAllPopupAsync clears the loading popup whichever step threw, since that step
                // may have failed before removing it.
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }
       /// <summary>
       /// Sign-in needs a phone and a password, a connection and a token row. It posts these as a
       /// form, treats a quoted "error" reply as bad credentials, and otherwise reads a JSON list
       /// of profiles. For each profile, it stores the profile with its picture and opens the home
       /// page for its type.
       /// </summary>
       async void login_btn_clicked(object sender,EventArgs e)
        {
            try
            {
                 LoadingPopupPage loadingPage = new LoadingPopupPage();
                await Navigation.PushPopupAsync(loadingPage);
                // Same XOR idiom as in sign-up: each pair is true when that field is empty or
                // null.
                if (Pwd.Text == "" ^ Pwd.Text == null || phone_no.Text == "" ^ phone_no.Text == null)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "Please Enter Proper Details", "OK");
                }
                else
                {
                    var connectivity = CrossConnectivity.Current;
                    if (connectivity.IsConnected)
                    {
                            var tk_data = _sqLiteConnection.Table<Firebase_token_sqllite>();
                            if (tk_data.Any())
                            {
                                string login_url = App.BaseApi + "login";
                                Uri uri1 = new Uri(login_url);
                                // The client is disposed only after the profile picture downloads
                                // below, since those downloads reuse it.
                                using (var client = new HttpClient())
                                {
                                    // The password goes in the form body, so no URL carries it.
                                    var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "phone_no", phone_no.Text.Trim() }, { "Pwd", Pwd.Text.Trim() }, { "Token", tk_data.FirstOrDefault().token } });
                                    // The first await gets the response and the second reads its
                                    // body as a string, so "\"error\"" is matched with its quotes.
                                    string result = await (await client.PostAsync(uri1, form)).Content.ReadAsStringAsync();
                                    if (result == "\"error\"")
                                    {
                                        await Navigation.RemovePopupPageAsync(loadingPage);
                                        await DisplayAlert("Notification", "Invalid user Id or Password", "OK");
                                        return;
                                    }
                                    else
                                    {
                                        byte[] bytedata = null;
                                        // Any other reply is parsed as a list of login_local_cls;
                                        // a body that isn't such JSON throws and ends in the
                                        // catch.
                                        List<login_local_cls> all_details = JsonConvert.DeserializeObject<List<login_local_cls>>(result);
                                        foreach (var item in all_details)
                                        {
                                            // A missing photo_path falls back to avatar04.png in
                                            // the portal's Profile_pic folder; otherwise the named
                                            // file is fetched from that folder. Either way,
                                            // picture bytes are stored locally.
                                            if (item.photo_path == "" || item.photo_path == null)
                                            {
                                                bytedata = await client.GetByteArrayAsync(App.BasePortal + "Location/Profile_pic/avatar04.png");
                                                // Stores the typed phone and password together with
                                                // the server's profile fields into the ID 1 row.
                                                // With several list items, each one overwrites the
                                                // row, so the last item's data remains.
                                                _sqLiteConnection.Update(new Login_sql
                                                {
                                                    ID = 1,
                                                    phone_no = phone_no.Text.Trim(),
                                                    pwd = Pwd.Text.Trim(),
                                                    Address = item.address,
                                                    email = item.email,
                                                    Latitude_longitude = item.latitude_longitude,
                                                    Mac_address = item.mac_address,
                                                    Manufacturer = item.manufacturer,
                                                    Model = item.model,
                                                    photo_path = item.photo_path,
                                                    Type = item.type,
                                                    User_name = item.user_name,
                                                    databyte = bytedata
                                                });
                                            }
                                            else
                                            {
                                                bytedata = await client.GetByteArrayAsync(App.BasePortal + "Location/Profile_pic/" + item.photo_path);

                                                _sqLiteConnection.Update(new Login_sql
                                                {
                                                    ID = 1,
                                                    phone_no = phone_no.Text.Trim(),
                                                    pwd = Pwd.Text.Trim(),
                                                    Address = item.address,
                                                    email = item.email,
                                                    Latitude_longitude = item.latitude_longitude,
                                                    Mac_address = item.mac_address,
                                                    Manufacturer = item.manufacturer,
                                                    Model = item.model,
                                                    photo_path = item.photo_path,
                                                    Type = item.type,
                                                    User_name = item.user_name,
                                                    databyte = bytedata
                                                });
                                            }

                                            // Type "user" opens Master_bottom_page; any other type
                                            // opens Admin_Master_bottom_page. The popup is removed
                                            // after MainPage has been replaced.
                                            if (item.type == "user")
                                            {
                                                Application.Current.MainPage = new NavigationPage(new Master_bottom_page());

                                                await Navigation.RemovePopupPageAsync(loadingPage);

                                            }
                                            else
                                            {
                                                Application.Current.MainPage = new NavigationPage(new Admin_Master_bottom_page());

                                                await Navigation.RemovePopupPageAsync(loadingPage);
                                            }
                                        }

                                    }
                                }
                            }
                            else
                            {
                                await Navigation.RemovePopupPageAsync(loadingPage);
                                await DisplayAlert("Notification", "No Token is Generated", "OK");
                            }
                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "No Internet", "OK");
                    }
                }
            }catch(Exception ex)
            {
                ex.ToString();
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("Notification", "something went wrong", "OK");
            }
        }
        /// <summary>
        /// Copies the chosen item into TYPE and shows Pin_stack12 for every type except "user". A
        /// cleared selection (-1) leaves TYPE and the visibility of Pin_stack12 as they were.
        /// </summary>
        void picker_type_SelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = picker_type.SelectedIndex;
            if (selectedIndex != -1)
            {
                var selected_type = picker_type.Items[selectedIndex];
                if (selected_type == "user")
                {
                    Pin_stack12.IsVisible = false;
                    TYPE = selected_type;
                }
                else
                {
                    Pin_stack12.IsVisible = true;
                    TYPE = selected_type;
                }
            }
        }
        /// <summary>
        /// Returns "success" or "error". The argument "email" checks email_id against the address
        /// pattern; any other argument checks phone1 for ten consecutive digits. Null text throws
        /// inside and is reported as "error".
        /// </summary>
        public string validate(string type)
        {
            try
            {
                if (type == "email")
                {
                    Regex sr = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
                    if (sr.Match(email_id.Text.Trim()).Success)
                    {
                        return "success";
                    }
                    else
                    {
                        return "error";

                    }
                }
                else
                {
                    // The pattern is not anchored, so it needs only ten digits somewhere in the
                    // text; the length check in sign_btn_clicked is what limits input to exactly
                    // ten characters.
                    var matches = Regex.Match(phone1.Text.Trim(), @"\d{10}");
                    if (matches.Success)
                    {
                        return "success";
                    }
                    else
                    {
                        return "error";
                    }
                }


            }
            catch (Exception ex)
            {
                ex.ToString();
                return "error";
            }
        }
        /// <summary>
        /// Gets one GPS fix, waiting up to 10 seconds, and returns it as "lat,lng" with
        /// invariant-culture numbers so callers can split at the comma. Any failure, including a
        /// timeout, returns "error".
        /// </summary>
        public async Task<string> location()
        {
            try
            {
                var locator = CrossGeolocator.Current;
                // Sets the accuracy the shared locator aims for before each request.
                locator.DesiredAccuracy = 50;
                var position =
                    await locator.GetPositionAsync(TimeSpan.FromSeconds(10));

                double lattd = position.Latitude;
                double longtd = position.Longitude;
                string loc = Convert.ToString(lattd, CultureInfo.InvariantCulture) + "," + Convert.ToString(longtd, CultureInfo.InvariantCulture);
                return loc;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return "error";
            }
        }
        /// <summary>
        /// Creates each table this page uses only when GetTableInfo returns no columns for it, so
        /// the method can run on every construction without repeating work or losing rows.
        /// </summary>
        public void create_tbl()
        {
            var table_inf_log = _sqLiteConnection.GetTableInfo("Login_sql");
            if (!table_inf_log.Any())
            {
                _sqLiteConnection.CreateTable<Login_sql>();
                // A single seed row is added only when Login_sql is first created. The Update
                // calls elsewhere match on ID = 1 and don't insert, so the profile is saved only
                // when this row holds that key.
                _sqLiteConnection.Insert(new Login_sql
                {
                    phone_no = "hello",
                });
            }

            var table_inf_log1 = _sqLiteConnection.GetTableInfo("Punch_sql");
            if (!table_inf_log1.Any())
            {
                _sqLiteConnection.CreateTable<Punch_sql>();
            }
            var table_inf_log2 = _sqLiteConnection.GetTableInfo("Pending_job_sql");
            if (!table_inf_log2.Any())
            {
                _sqLiteConnection.CreateTable<Pending_job_sql>();
            }
            // The token table starts empty; sign-in and sign-up both stop with "No Token is
            // Generated" until a row is written to it.
            var table_inf_log4 = _sqLiteConnection.GetTableInfo("Firebase_token_sqllite");
            if (!table_inf_log4.Any())
            {
                _sqLiteConnection.CreateTable<Firebase_token_sqllite>();
            }
        }
	}
}
