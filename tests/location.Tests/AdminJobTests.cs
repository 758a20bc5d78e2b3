using System;
using System.Globalization;
using AndroidHost;
using Xunit;

namespace location.Tests
{
    public class AdminJobTests
    {
        // Runs the phones in a culture that writes decimals with a comma.
        sealed class CommaCulture : IDisposable
        {
            public CommaCulture() { CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE"); }
            public void Dispose() { CultureInfo.DefaultThreadCurrentCulture = null; }
        }

        static Phone Admin(Harness h)
        {
            var phone = h.Device("boss");
            Assert.Contains("Assign The Task For Today", h.SignUp(phone, "Boss", "9000001234", "admin", "1234"));
            return phone;
        }

        [Fact]
        public void Admin_sign_up_needs_the_last_four_digits_as_pin_and_sign_in_opens_the_admin_home()
        {
            using (var h = new Harness())
            {
                var phone = h.Device("boss");
                Assert.Contains("please please Enter proper Pin", h.SignUp(phone, "Boss", "9000001234", "admin", "4321"));
                phone.Do("type pin 1234");
                var home = phone.Do("tap Sign Up");
                Assert.Contains("Assign The Task For Today", home);
                Assert.Contains("bottom: md-home | md-location-on | md-directions-walk | md-today | md-person | md-lock-open", home);
                Assert.Contains("== Login ==", phone.Do("tap md-lock-open"));
                phone.Do("type phone_no 9000001234");
                phone.Do("type Pwd pw9000001234");
                Assert.Contains("Assign The Task For Today", phone.Do("tap Sign In"));
            }
        }

        [Fact]
        public void An_assigned_task_reaches_the_picked_staff_members_home()
        {
            using (var h = new Harness())
            {
                h.Staff("Ravi", "9876543210");
                h.Staff("Asha", "9123456789");
                var admin = Admin(h);
                Assert.Contains("picker user_picker: Select the staff of [Select the staff, Ravi, Asha]", admin.Screen());
                admin.Do("type ent_location Depot");
                admin.Do("type ent_detail Deliver parts");
                Assert.Contains("please select the staff", admin.Do("tap Save"));
                admin.Do("pick user_picker Asha");
                Assert.Contains("updated successfully", admin.Do("tap Save"));

                h.Device("asha", out var asha);
                Assert.Contains("1. Depot | Deliver parts | Created by : Boss", asha);
                h.Device("ravi", out var ravi);
                Assert.Contains("No Pending Task", ravi);
            }
        }

        [Fact]
        public void Staff_ping_shows_one_pin_per_place_with_the_staff_there()
        {
            using (var h = new Harness())
            {
                var admin = Admin(h);
                Assert.Contains("No record found", admin.Do("tap md-location-on"));
                Assert.Contains("Assign The Task For Today", admin.Screen());

                h.Staff("Ravi", "9876543210");
                h.Staff("Asha", "9123456789");
                var mohan = h.Device("mohan");
                mohan.Do("gps 13.5,78.5");
                h.SignUp(mohan, "Mohan", "9555555555", "user");
                var ping = h.Device("boss").Do("tap md-location-on");
                Assert.Matches(@"pin: Ravi\(\d+:\d+\)\|Asha\(\d+:\d+\) @ 12\.9716,77\.5946", ping);
                Assert.Matches(@"pin: Mohan\(\d+:\d+\) @ 13\.5,78\.5", ping);
                Assert.Contains("map: centred on 13.5,78.5", ping);
            }
        }

        [Fact]
        public void Staff_route_pins_each_move_of_the_day_and_draws_the_line()
        {
            using (new CommaCulture())
            using (var h = new Harness())
            {
                var ravi = h.Staff("Ravi", "9876543210");
                ravi.Do("gps 12.5,77.5");
                h.PunchIn(ravi);
                ravi.Do("gps 13.25,78.5");
                ravi.Do("tap md-camera-alt");
                ravi.Do("type place Acme");
                ravi.Do("type c_name Mr Rao");
                ravi.Do("type desc Demo");
                ravi.Do("tap Submit");
                var admin = Admin(h);
                admin.Do("tap md-directions-walk");
                admin.Do("pick user_picker Ravi");
                admin.Do("pick dat_picker 2001-01-01");
                Assert.Contains("No record found", admin.Do("tap Get Route"));
                admin.Do("pick dat_picker " + DateTime.Now.ToString("yyyy-MM-dd"));
                var route = admin.Do("tap Get Route");
                Assert.Contains("== Route ==", route);
                Assert.Matches(@"pin: Ravi\(.*\) @ 12\.9716,77\.5946", route);
                Assert.Matches(@"pin: Ravi\(.*\) @ 12\.5,77\.5 \(Near 12\.5,77\.5\)", route);
                Assert.Matches(@"pin: Ravi\(.*\) @ 13\.25,78\.5 \(Near 13\.25,78\.5\)", route);
                Assert.Contains("route: 12.9716,77.5946 -> 12.5,77.5 -> 13.25,78.5", route);
            }
        }

        [Fact]
        public void Staff_jobs_show_as_red_pending_and_green_done_cards()
        {
            using (var h = new Harness())
            {
                var ravi = h.Staff("Ravi", "9876543210");
                h.AddTask(ravi, "Depot", "Work", "Boss");
                h.AddTask(ravi, "Yard", "Work", "Boss");
                ravi.Do("back");
                ravi.Do("tap ListView1 2");
                ravi.Do("tap Update");
                h.Staff("Asha", "9123456789");
                var admin = Admin(h);
                admin.Do("tap md-today");
                admin.Do("pick user_picker Asha");
                Assert.Contains("No record found for the staff", admin.Do("tap Get Data"));
                admin.Do("pick user_picker Ravi");
                var cards = admin.Do("tap Get Data");
                Assert.Matches(@"\[#FFEF9A9A\] \| Depot \| Assign Date : \d+ \w{3} \d{4} \| Work \| Given by : Boss", cards);
                Assert.Matches(@"\[#FFA5D6A7\] \| Yard \| Assign Date : \d+ \w{3} \d{4} \| Work \| Given by : Boss", cards);
            }
        }

        [Fact]
        public void Staff_visits_are_listed_with_their_expense()
        {
            using (var h = new Harness())
            {
                var ravi = h.Staff("Ravi", "9876543210");
                ravi.Do("tap md-camera-alt");
                ravi.Do("type place Acme Works");
                ravi.Do("type c_name Mr Rao");
                ravi.Do("type desc Demo");
                ravi.Do("tap Click here to Add Expense");
                ravi.Do("type frm Office");
                ravi.Do("type to Acme");
                ravi.Do("type tot 250");
                ravi.Do("type remark Taxi");
                ravi.Do("tap Submit");
                var admin = Admin(h);
                admin.Do("tap md-today");
                Assert.DoesNotContain("please select the staff", admin.Do("tap Punch of employee"));
                var visits = admin.Do("pick user_picker Ravi");
                Assert.Contains("Client Place  :  Acme Works | Client Name  :  Mr Rao | Job Description  :  Demo | Expenditure From : Office | Expenditure To : Acme | Total Expense: 250 | Expense Remark: Taxi", visits);
            }
        }

        [Fact]
        public void Staff_punch_timings_show_todays_summary_and_a_row_a_day()
        {
            using (var h = new Harness())
            {
                h.PunchIn(h.Staff("Ravi", "9876543210"));
                var admin = Admin(h);
                admin.Do("tap md-person");
                admin.Do("pick user_picker Ravi");
                var punches = admin.Do("tap Get Data");
                Assert.Contains("Summary of today : Logout is pending for today", punches);
                Assert.Matches(@"1\. Date : \| \d\d \w{3} \d{4} \| Login Time : \| \d\d:\d\d:\d\d \| Logout Time :\n", punches);
            }
        }
    }
}
