/*
 * Fills a profile page with the signed-in user's stored details and a summary of today's punches,
 * reloading each time the page appears. A loading popup is shown first. The local login row with
 * key 1 supplies the photo bytes, phone, email and name. When the device is online, that phone
 * number's punch records are fetched from the API, gathered in st_list and bound to the list view.
 * A date string built with getMonthName is compared with each record's cur_date to choose the
 * summary text, and the popup is removed on both success and failure.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;
using Newtonsoft.Json;
using location.Classess;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using FFImageLoading.Transformations;
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Permissions.Abstractions;

namespace location
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class profile : ContentPage
	{
		private readonly SQLiteConnection _sqLiteConnection;

		public ObservableCollection<get_punch> st_list { get; set; }

		public profile()
		{
			InitializeComponent();
			_sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
			st_list = new ObservableCollection<get_punch>();
			
			// Hooking Appearing rather than loading once means the data is refreshed every time
			// the page comes back into view.
			this.Appearing += Profile_AppearingAsync;
		}
		
		private async void Profile_AppearingAsync(object sender, EventArgs e)
		{
			LoadingPopupPage loadingPage = new LoadingPopupPage();
			await Navigation.PushPopupAsync(loadingPage);

			try
			{
				// Without clearing, each later appearance would add the fetched records again.
				if (st_list.Count > 0)
				{
					st_list.Clear();
				}

				// sqlite-net's Get throws when no row has key 1, so the catch only removes the
				// popup and the fields stay unfilled.
				Login_sql data = _sqLiteConnection.Get<Login_sql>(1);
				profile_pic.Source = ImageSource.FromStream(() =>
				{
					return new MemoryStream(data.databyte);
				});
				phn.Text = "Phone : " + data.phone_no;
				eml.Text = "Email ID : " + data.email;
				full_name.Text = data.User_name;
				if (CrossConnectivity.Current.IsConnected)
				{
					// Builds cur_date's expected form, for example day 5 of month 3 gives "05 Mar"
					// followed by the year.
					int todayD = DateTime.Now.Day;
					string todayDay;
					if (todayD.ToString().Length == 1)
					{
						todayDay = "0" + todayD.ToString();
					}
					else
					{
						todayDay = todayD.ToString();
					}
					string todayMnt = getMonthName(DateTime.Now.Month.ToString());
					var today = todayDay + " " + todayMnt + " " + DateTime.Now.Year;

					var uri = new Uri(App.BaseApi + "Punch?phone_no=" + data.phone_no);
					using (var client = new HttpClient())
					{
						var jsonStringm = await client.GetStringAsync(uri);
						var obj = JsonConvert.DeserializeObject<get_punch[]>(jsonStringm);

						// If several records carry today's date, the last one's text is kept.
						bool c = false;

						foreach (var item in obj)
						{
							if (item.cur_date == today)
							{
								if (item.login_time == null && item.logout_time == null)
								{
									summary.Text = "Summary of today : No punch for today";
									c = true;
								}
								else if (item.login_time != null && item.logout_time == null)
								{
									summary.Text = "Summary of today : Logout is pending for today";
									c = true;
								}
								else if (item.login_time == null && item.logout_time != null)
								{
									summary.Text = "Summary of today : Login is pending for today";
									c = true;
								}
								else if (item.login_time != null && item.logout_time != null)
								{
									summary.Text = "Summary of today : successfull punch for today";
									c = true;
								}
							}
							// Every record is listed, not only today's.
							st_list.Add(item);
						}

						if (c==false)
						{
							summary.Text = "Summary of today : No punch for today";
						}

						ListView1.ItemsSource = st_list;
					}
				}
				await Navigation.RemovePopupPageAsync(loadingPage);

			}
			catch (Exception)
			{
				await Navigation.RemovePopupPageAsync(loadingPage);
			}
		}

		/// <summary>
		/// Maps "1" to "12" to three-letter month names; any other input yields an empty string.
		/// </summary>
		private string getMonthName(string mntID)
		{
			string mnt = "";
			if (mntID == "1")
			{
				mnt = "Jan";
			}
			else if (mntID == "2")
			{
				mnt = "Feb";
			}
			else if (mntID == "3")
			{
				mnt = "Mar";
			}
			else if (mntID == "4")
			{
				mnt = "Apr";
			}
			else if (mntID == "5")
			{
				mnt = "May";
			}
			else if (mntID == "6")
			{
				mnt = "Jun";
			}
			else if (mntID == "7")
			{
				mnt = "Jul";
			}
			else if (mntID == "8")
			{
				mnt = "Aug";
			}
			else if (mntID == "9")
			{
				mnt = "Sep";
			}
			else if (mntID == "10")
			{
				mnt = "Oct";
			}
			else if (mntID == "11")
			{
				mnt = "Nov";
			}
			else if (mntID == "12")
			{
				mnt = "Dec";
			}
			return mnt;
		}
	}
}
