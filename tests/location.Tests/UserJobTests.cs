using System.Text.RegularExpressions;
using Xunit;

namespace location.Tests
{
    public class UserJobTests
    {
        [Fact]
        public void Sign_up_refuses_bad_details_then_lands_on_home()
        {
            using (var h = new Harness())
            {
                var phone = h.Device("ravi");
                phone.Do("tap Sign Up ?");
                phone.Do("type UserName Ravi");
                phone.Do("type phone1 98765");
                phone.Do("type email_id ravi-at-example");
                phone.Do("type Pwd1 pw");
                // Each refused tap stops at its first failed check, with one alert.
                string Refused() { var screen = phone.Do("tap Sign Up"); Assert.Single(Regex.Matches(screen, "alert:")); return screen; }
                Assert.Contains("please select type of user", Refused());
                phone.Do("pick picker_type user");
                Assert.Contains("please select profile image", Refused());
                phone.Do("photo " + h.Photo);
                phone.Do("tap camicon.png");
                Assert.Contains("please Enter proper Email", Refused());
                phone.Do("type email_id ravi@example.com");
                Assert.Contains("please Enter proper phone no.", Refused());

                Assert.Contains("== Home ==", h.SignUp(phone, "Ravi", "9876543210", "user"));
                phone.Do("tap md-lock-open");
                Assert.Contains("user exist please do sign in", h.SignUp(phone, "Ravi", "9876543210", "user"));
            }
        }

        [Fact]
        public void Sign_in_checks_the_password_and_opens_the_home_of_the_type()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                phone.Do("tap md-lock-open");
                phone.Do("type phone_no 9876543210");
                phone.Do("type Pwd wrong");
                Assert.Contains("Invalid user Id or Password", phone.Do("tap Sign In"));
                phone.Do("type Pwd pw9876543210");
                var home = phone.Do("tap Sign In");
                Assert.Contains("== Home ==", home);
                Assert.Contains("bottom: md-camera-alt | md-location-on | md-today | md-person | md-lock-open", home);
            }
        }

        [Fact]
        public void Punch_in_and_out_need_a_selfie_a_fix_and_a_punch_in()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                Assert.Contains("Please click photo", phone.Do("tap Login"));
                phone.Do("photo " + h.Photo);
                phone.Do("tap camicon.png");
                Assert.Contains("Please do login for today", phone.Do("tap Logout"));
                phone.Do("gps off");
                var screen = phone.Do("tap Login");
                Assert.DoesNotContain("alert:", screen);
                Assert.Contains("button: Login\n", screen);

                phone.Do("gps 12.5,77.5");
                screen = phone.Do("tap Login");
                Assert.Contains("Login Successfull", screen);
                Assert.Contains("button: Login (disabled)", screen);
                Assert.Contains("Please click photo", phone.Do("tap Logout"));
                phone.Do("photo " + h.Photo);
                phone.Do("tap camicon.png");
                Assert.Contains("Logout Successfull", phone.Do("tap Logout"));
                Assert.Contains("button: Logout (disabled)", h.Device("ravi", out _).Screen());
            }
        }

        [Fact]
        public void Home_lists_pending_jobs_online_and_from_the_cache_offline_once_each()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                h.AddTask(phone, "Depot", "Deliver parts");
                h.AddTask(phone, "Yard", "Count stock");
                phone.Do("back");
                phone.Do("back");
                phone.Do("tap md-person");
                var online = phone.Do("back");
                Assert.Contains("1. Depot | Deliver parts | Created by : Ravi", online);
                Assert.Contains("2. Yard | Count stock | Created by : Ravi", online);

                phone.Do("offline");
                phone.Do("tap md-person");
                var offline = phone.Do("back");
                Assert.Contains("1. Depot | Deliver parts | Created by : Ravi", offline);
                Assert.Contains("2. Yard | Count stock | Created by : Ravi", offline);
                Assert.DoesNotContain("3.", offline);
            }
        }

        [Fact]
        public void Own_task_needs_a_location_and_ticked_jobs_update_as_done()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                phone.Do("tap md-today");
                Assert.Contains("== Add Task ==", phone.Do("tap Add Your Task"));
                Assert.Contains("please enter job location", phone.Do("tap Save"));
                h.AddTask(phone, "Depot", "Deliver parts");
                h.AddTask(phone, "Yard", "Count stock");
                var list = phone.Do("back");
                Assert.Contains("== Update Pending Jobs ==", list);
                Assert.Contains("please select some items", phone.Do("tap Update"));

                Assert.Contains("1. Yard | [done_tick.png]", phone.Do("tap ListView1 2"));
                Assert.Contains("updated successfully", phone.Do("tap Update"));
                var home = phone.Screen();
                Assert.Contains("== Home ==", home);
                phone.Do("tap md-today");
                var left = phone.Screen();
                Assert.Contains("1. Depot", left);
                Assert.DoesNotContain("Yard", left);
            }
        }

        [Fact]
        public void Profile_shows_the_account_and_todays_punches()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                h.PunchIn(phone);
                var profile = phone.Do("tap md-person");
                Assert.Contains("label: Ravi", profile);
                Assert.Contains("label: Phone : 9876543210", profile);
                Assert.Contains("label: Email ID : ravi@example.com", profile);
                Assert.Contains("Summary of today : Logout is pending for today", profile);
                Assert.Matches(@"1\. Date : \| \d\d \w{3} \d{4} \| Login Time : \| \d\d:\d\d:\d\d \| Logout Time :", profile);
            }
        }

        [Fact]
        public void Location_button_opens_the_map_at_the_own_position()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                phone.Do("gps 12.5,77.25");
                var map = phone.Do("tap md-location-on");
                Assert.Contains("== My Location ==", map);
                Assert.Contains("map: centred on 12.5,77.25", map);
            }
        }

        [Fact]
        public void Client_visit_needs_a_place_and_is_listed_with_its_expense()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                Assert.Contains("== Current punch ==", phone.Do("tap md-camera-alt"));
                Assert.Contains("Please enter place", phone.Do("tap Submit"));
                phone.Do("type place Acme Works");
                phone.Do("type c_name Mr Rao");
                phone.Do("type desc Demo");
                phone.Do("tap Click here to Add Expense");
                phone.Do("type tot 12.50");
                Assert.Contains("updated successfully", phone.Do("tap Submit"));
                var visits = phone.Do("tap md-camera-alt");
                Assert.Contains("Client Place  :  Acme Works | Client Name  :  Mr Rao | Job Description  :  Demo", visits);
            }
        }

        [Fact]
        public void Sign_out_returns_to_login_and_offline_pages_say_no_internet()
        {
            using (var h = new Harness())
            {
                var phone = h.Staff("Ravi", "9876543210");
                phone.Do("offline");
                Assert.Contains("No Internet", phone.Do("tap md-today"));
                Assert.Contains("== Home ==", phone.Screen());
                Assert.Contains("== Login ==", phone.Do("tap md-lock-open"));
                Assert.Contains("== Login ==", h.Device("ravi", out _).Screen());
            }
        }
    }
}
