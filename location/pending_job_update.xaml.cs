/*
 * Lists the signed-in user's pending jobs from the web API, lets the user tick jobs by tapping
 * their image, and posts the ticked jobs back. Each time the page appears, it shows a loading
 * popup and checks connectivity. It then reads the login row stored under key 1 in SQLite to get
 * the phone number, fetches the jobs as JSON and copies them into st_list, which the list view
 * shows. Tapping toggles img_src and iS_pending on matching rows in st_list, and the update button
 * sends only rows where both values mark them ticked. Each handler removes its loading popup
 * before showing an alert, and some also remove the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xamarin.Forms;

using System.Diagnostics;
using XamarinForms.SQLite;
using Newtonsoft.Json;
using System.Net.Http;
using XamarinForms.SQLite.SQLite;
using System.Dynamic;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using location.Classess;
using Xamarin.Forms.Xaml;

namespace location
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class pending_job_update : ContentPage
    {
        /// <summary>
        /// Connection comes from the platform SQLite service in the constructor and is used only to
        /// read the stored login row.
        /// </summary>
        private readonly SQLite.SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// Working list of jobs shared by all handlers. The tick state lives in each item's img_src
        /// and iS_pending rather than in a separate selection set.
        /// </summary>
        public ObservableCollection<job_detail_cls> st_list { get; set; }

        

        public pending_job_update()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            st_list = new ObservableCollection<job_detail_cls>();
            // Loading is attached to Appearing instead of running in the constructor, so the list
            // is fetched again every time the page comes back into view.
            Appearing += Pending_job_update_AppearingAsync;
        }

        private async void Pending_job_update_AppearingAsync(object sender, EventArgs e)
        {

            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                // Clearing st_list and the item source first means a failed or empty fetch leaves
                // no stale rows on screen.
                st_list.Clear();
                ListView1.ItemsSource = null;

                var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (status == "Connected")
                {

                    // Get with key 1 reads the login row stored under that primary key. If the
                    // read throws, the catch below closes the page.
                    XamarinForms.SQLite.Login_sql user2 = _sqLiteConnection.Get<XamarinForms.SQLite.Login_sql>(1);


                    Uri uri = new Uri( App.BaseApi + "pending_job?phone_no=" + user2.phone_no);
                    using (HttpClient client = new HttpClient())
                    {
                        string response = await client.GetStringAsync(uri);
                        // The server answers with a JSON string literal, so an empty result
                        // arrives as No data wrapped in quotes. Any other text is parsed as a job
                        // array.
                        if (response == "\"No data\"")
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "No data", "OK");
                            return;
                        }
                        else
                        {
                            var jobs = JsonConvert.DeserializeObject<job_detail_cls[]>(response);

                            // Each parsed job is copied into a new object with img_src set to
                            // null, so every job starts unticked. created_by_name gets a display
                            // prefix, so admin becomes Created by : admin.
                            job_detail_cls job_detail = null;
                            foreach (var item in jobs)
                            {
                                job_detail = new job_detail_cls();
                                job_detail.created_date = item.created_date;
                                job_detail.del_date = item.del_date;
                                job_detail.del_flag = item.del_flag;
                                job_detail.img_src = null;
                                job_detail.iS_pending = item.iS_pending;
                                job_detail.job_detail = item.job_detail;
                                job_detail.job_location = item.job_location;
                                job_detail.mod_date = item.mod_date;
                                job_detail.phone_no = item.phone_no;
                                job_detail.tbl_id = item.tbl_id;
                                job_detail.user_name = item.user_name;
                                job_detail.created_by_name = "Created by : " + item.created_by_name;
                                job_detail.created_by_type = item.created_by_type;
                                st_list.Add(job_detail);
                            }
                            // st_list itself is bound here. The tap handler later swaps in a
                            // sorted query over the same items.
                            ListView1.ItemsSource = st_list;

                        }

                        
                    }

                    await Navigation.RemovePopupPageAsync(loadingPage);

                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);

                    await DisplayAlert("Notification", "No Internet", "OK");
                    // Without a connection, the page removes itself from the navigation stack
                    // after the alert, returning the user to the previous page.
                    Navigation.RemovePage(this);

                }


            }
            catch (Exception ex)
            {
                // Any failure, such as a network error, a parse error or a failed login read, is
                // logged, and the page then closes the same way as with no connection.
                Debug.WriteLine(ex.ToString());
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "something went wrong", "OK");
                Navigation.RemovePage(this);

            }


        }
        /// <summary>
        /// Toggles the tick for the tapped job. The job comes from the BindingContext of the tapped
        /// Image, so this handler only works on an Image inside a list row. Any other sender fails
        /// the cast and lands in the catch.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
              var id =  (job_detail_cls)(((Image)sender).BindingContext);


                // The null test is on the tapped item, not on x. If the tapped job is unticked,
                // every row with the same tbl_id and phone_no is ticked. Otherwise the else branch
                // unticks them. The rows are listed before the loop ticks the tapped one.
                var statusCheck = st_list.Where(x => x.tbl_id == id.tbl_id && x.phone_no == id.phone_no && id.img_src == null).ToList();
                if (statusCheck.Any())
                {
                    foreach (var status in statusCheck)
                    {
                        // The self-assignments leave values as they are, and only img_src and
                        // iS_pending change. For example, a tapped job with img_src null becomes
                        // done_tick.png with iS_pending true.
                        status.created_date = status.created_date;
                        status.del_date = status.del_date;
                        status.del_flag = status.del_flag;
                        status.img_src = "done_tick.png";
                        status.iS_pending = true;
                        status.job_detail = status.job_detail;
                        status.job_location = status.job_location;
                        status.mod_date = status.mod_date;
                        status.phone_no = status.phone_no;
                        status.tbl_id = status.tbl_id;
                        status.user_name = status.user_name;

                    }
                }
                else
                {
                    // This branch runs when the tapped job already shows an image, so every
                    // matching row goes back to img_src null and iS_pending false.
                    var statusCheck2 = st_list.Where(x => x.tbl_id == id.tbl_id && x.phone_no == id.phone_no);
                    if (statusCheck2.Any())
                    {
                        foreach (var status in statusCheck2)
                        {
                            status.created_date = status.created_date;
                            status.del_date = status.del_date;
                            status.del_flag = status.del_flag;
                            status.img_src = null;
                            status.iS_pending = false;
                            status.job_detail = status.job_detail;
                            status.job_location = status.job_location;
                            status.mod_date = status.mod_date;
                            status.phone_no = status.phone_no;
                            status.tbl_id = status.tbl_id;
                            status.user_name = status.user_name;

                        }
                    }
                }
                
                // The view is rebound to a query over st_list sorted by newest created_date. The
                // source is cleared before being set again so the rows reload with their changed
                // images.
                var job_list = st_list.OrderByDescending(item => item.created_date);
                ListView1.ItemsSource = null;
                ListView1.ItemsSource = job_list;
                await Navigation.RemovePopupPageAsync(loadingPage);


            }
            catch (Exception)
            {
                await Navigation.RemovePopupPageAsync(loadingPage);

                await DisplayAlert("Notification", "something went wrong", "OK");
            }



        }

        /// <summary>
        /// Sends the ticked jobs to the server. A job counts as ticked only when iS_pending is true
        /// and img_src is not null, which is the state the tap handler sets. Freshly loaded jobs
        /// have img_src null, so they are not sent until tapped.
        /// </summary>
        private async void update_btn_Clicked(object sender, EventArgs e)
        {

            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {

                var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (status == "Connected")
                {
                    XamarinForms.SQLite.Login_sql user2 = _sqLiteConnection.Get<XamarinForms.SQLite.Login_sql>(1);

                    var update_pendingCheck = st_list.Where(i => i.iS_pending == true && i.img_src != null);
                    if (update_pendingCheck.Any())
                    {
                        // The outer object carries fixed header values, and the data for each job
                        // goes in the pending_job array.
                        var pud = new Pending_job_Update();
                        pud.IS_pending = 1;
                        pud.Phone_no = "";
                        pud.tbl_id = 1;


                        List<pending_job> plist = new List<pending_job>();
                        // Each ticked job becomes one entry stamped with the current local time
                        // and the phone number of the stored login, not the phone number on the
                        // job row. For example, two ticked jobs give an array of two entries.
                        foreach (var status1 in update_pendingCheck)
                        {
                            var pd = new pending_job();
                            pd.del_flag = status1.del_flag;
                            pd.IS_pending = status1.iS_pending;
                            pd.mod_date = DateTime.Now;
                            pd.Phone_no = user2.phone_no;
                            pd.tbl_id = status1.tbl_id;
                            plist.Add(pd);
                        }
                        pud.mod_date = DateTime.Now;
                        pud.del_flag = false;
                        pud.pending_job = plist.ToArray();

                        var jsonData = new Uri(App.BaseApi + "pending_job_update");

                        var json = JsonConvert.SerializeObject(pud);

                        var httpClient = new HttpClient();

                        // The serialized object is posted as UTF-8 text with media type text/json.
                        var response = await httpClient.PostAsync(jsonData, new StringContent(json, Encoding.UTF8, "text/json"));
                        var resString = await response.Content.ReadAsStringAsync();
                        // Success is recognised only by the exact JSON string saved. Any other
                        // body, including one sent with an error status, shows the failure alert
                        // and keeps the page open so the user can retry.
                        if (resString == "\"saved\"")
                        {
                            

                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "updated successfully", "OK");
                            // After a successful save the page closes, and opening it again
                            // fetches the list from the server.
                            Navigation.RemovePage(this);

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
                        // Nothing is posted when no job is ticked.
                        await DisplayAlert("Notification", "please select some items", "OK");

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
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "something went wrong", "OK");
            }

        }

        private async void MenuItem3_Clicked(object sender, EventArgs e)
        {
           
            // Pushes Add_task onto the stack. When it is popped, this page appears again and its
            // Appearing handler reloads the jobs.
            await Navigation.PushAsync(new Add_task());
        }
    }
}
