/*
 * Lets an admin pick a staff member and a date, then fetches and shows that person's route for the
 * day. Each time the page appears, it reloads the staff list from the login endpoint into dt_list
 * and the picker, with a placeholder at picker index 0, so picker index n maps to dt_list[n-1].
 * The button handler sends the chosen staff member's phone number and the date to the location
 * endpoint and appends the results to dt_route. It then opens staff_route with that collection and
 * removes this page from the navigation stack. Both handlers show a loading popup, remove it on
 * each exit path, and report any exception as a generic alert.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace location.ADMIN
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class staff_selection_route : ContentPage
    {
        /// <summary>
        /// Staff entries in the same order as the picker items that follow the placeholder.
        /// </summary>
        public ObservableCollection<Classess.login_local_cls> dt_list { get; set; }
        /// <summary>
        /// Route entries that are passed to staff_route.
        /// </summary>
        public ObservableCollection<Classess.admin_map_location.sf_route> dt_route { get; set; }
        public staff_selection_route()
        {
            InitializeComponent();
            // Handled on Appearing, so the staff list reloads every time the page is shown, not
            // only on first construction.
            this.Appearing += Staff_selection_route_Appearing;
            dt_list = new ObservableCollection<Classess.login_local_cls>( );
            dt_route = new ObservableCollection<Classess.admin_map_location.sf_route>( );

        }
        private async void Staff_selection_route_Appearing( object sender, EventArgs e )
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage( );
            await Navigation.PushPopupAsync( loadingPage );
            // Set in the catch block so that popup removal and the alert run after the try block.
            int others_error = 0;
            try
            {
                //checking internet connection

                var networkConnection = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if ( networkConnection == "Connected" )
                {

                    Uri uri = new Uri( App.BaseApi + "login" );
                  
                    using ( var client = new HttpClient( ) )
                    {
                        // GetStringAsync throws on a non-success status, which ends in the generic
                        // alert.
                        string response = await client.GetStringAsync( uri );
                        // The server reports failure as a JSON string literal, so the comparison
                        // includes the quotes.
                        if ( response == "\"error\"" )
                        {
                            await Navigation.RemovePopupPageAsync( loadingPage );
                            await DisplayAlert( "Notification", "something went wrong", "OK" );
                            return;
                        }
                        else
                        {
                            dt_list.Clear( );
                            user_picker.Items.Clear( );
                            // The placeholder keeps index 0 free, so staff entries start at picker
                            // index 1.
                            user_picker.Items.Add( "Select the staff" );
                            var dt_array = JsonConvert.DeserializeObject<Classess.login_local_cls[]>( response );
                            foreach ( var s in dt_array )
                            {
                                dt_list.Add( s);
                                user_picker.Items.Add(s.user_name);
                            }
                            // Selecting the placeholder means the button refuses to run until a
                            // staff member is chosen explicitly.
                            user_picker.SelectedIndex = 0;
                        }

                    }
                    await Navigation.RemovePopupPageAsync( loadingPage );

                }
                else
                {
                    await Navigation.RemovePopupPageAsync( loadingPage );
                    await DisplayAlert( "Notification", "No Internet", "OK" );
                  
                }
            }
            catch ( Exception )
            {
                others_error = 1;
            }
            if ( others_error == 1 )
            {
                await Navigation.RemovePopupPageAsync( loadingPage );
                await DisplayAlert( "Notification", "something went wrong", "OK" );
            }
        }
        private async void route_btn(object sender,EventArgs e )
        {
           
            LoadingPopupPage loadingPage = new LoadingPopupPage( );
            await Navigation.PushPopupAsync( loadingPage );
            int others_error = 0;
            try
            {
                int index = user_picker.SelectedIndex;
                // Index 0 is the placeholder and -1 means nothing is selected; both stop here.
                if ( index ==0 || index ==-1 )
                {
                    await Navigation.RemovePopupPageAsync( loadingPage );
                    await DisplayAlert( "Notification", "please select the staff", "OK" );
                  
                }
                else
                {
                    //checking internet connection

                    var networkConnection = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                    // Subtracts one for the placeholder; picker index 3 reads dt_list[2].
                    var phn_no =dt_list.ElementAt(index - 1).phone_no;
                    // Produces day-Mon-year with no zero padding; day 5 of month 3 gives "5-Mar-"
                    // followed by the four-digit year.
                    string date = dat_picker.Date.Day + "-" + getMonthName( dat_picker.Date.Month.ToString())
                        + "-" + dat_picker.Date.Year;
                    if ( networkConnection == "Connected" )
                    {

                        // phone_no is escaped; the date goes into the query string as it is.
                        Uri uri = new Uri( App.BaseApi + "staff_locaton_by_admin/single_staff_datewise_location?phone_no=" + Uri.EscapeDataString( phn_no ?? "" ) + "&date=" + date );
                        using ( var client = new HttpClient( ) )
                        {
                            string response = await client.GetStringAsync( uri );
                            // An empty result comes back as the JSON string literal "No data",
                            // quotes included.
                            if ( response == "\"No data\"" )
                            {
                                await Navigation.RemovePopupPageAsync( loadingPage );
                                await DisplayAlert( "Notification", "No record found", "OK" );
                                return;
                            }
                            else
                            {
                                var dt_array = JsonConvert.DeserializeObject<Classess.admin_map_location.sf_route[]>( response );
                                foreach ( var dt in dt_array )
                                {
                                    // Entries are appended in server order, and staff_route plots
                                    // them in that order.
                                    dt_route.Add( dt );
                                }
                                // After pushing the route page, this page is removed, so going
                                // back skips the selection page; the popup is still removed below.
                                await Navigation.PushAsync( new staff_route( dt_route ) );
                                Navigation.RemovePage( this );
                            }

                        }
                        await Navigation.RemovePopupPageAsync( loadingPage );

                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync( loadingPage );
                        await DisplayAlert( "Notification", "No Internet", "OK" );

                    }
                }
            }
            catch ( Exception )
            {
                others_error = 1;
            }
            if ( others_error == 1 )
            {
                await Navigation.RemovePopupPageAsync( loadingPage );
                await DisplayAlert( "Notification", "something went wrong", "OK" );
            }
        }
        /// <summary>
        /// Maps "1" to "12" to English three-letter abbreviations and returns "" for anything else;
        /// DateTime months always fall in range.
        /// </summary>
        private string getMonthName(string mntID)
        {
                string mName = "";

                if ( mntID == "1" )
                    mName = "Jan";
                else if ( mntID == "2" )
                    mName = "Feb";
                else if ( mntID == "3" )
                    mName = "Mar";
                else if ( mntID == "4" )
                    mName = "Apr";
                else if ( mntID == "5" )
                    mName = "May";
                else if ( mntID == "6" )
                    mName = "Jun";
                else if ( mntID == "7" )
                    mName = "Jul";
                else if ( mntID == "8" )
                    mName = "Aug";
                else if ( mntID == "9" )
                    mName = "Sep";
                else if ( mntID == "10" )
                    mName = "Oct";
                else if ( mntID == "11" )
                    mName = "Nov";
                else if ( mntID == "12" )
                    mName = "Dec";
                return mName;
            

        }
    }
}
