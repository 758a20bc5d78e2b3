using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using LocationServer;
using Xunit;

namespace location.Tests
{
    public class ServerRuleTests
    {
        static string Json(object value) { return JsonSerializer.Serialize(value); }

        static PunchBody Punch(string dml, string day = "13-Dec-2026-9876543210")
        {
            return new PunchBody { tbl_id = day, Phone_no = "9876543210", User_name = "Ravi", dmltype = dml, Latitude_longitude_IN = "1,2", Latitude_longitude_OUT = "1,2" };
        }

        [Fact]
        public void A_phone_signs_up_once_and_signs_in_with_its_password()
        {
            var store = new Store();
            Assert.Equal("saved", store.SignUp(new Account { phone_no = "9876543210", pwd = "pw", Type = "user", User_name = "Ravi" }));
            Assert.Equal("exist", store.SignUp(new Account { phone_no = "9876543210", pwd = "other", Type = "admin" }));
            Assert.Equal("error", store.SignIn("9876543210", "other", "t"));
            Assert.Contains("\"type\":\"user\"", Json(store.SignIn("9876543210", "pw", "t")));
        }

        [Fact]
        public void A_day_has_one_punch_in_then_one_punch_out()
        {
            var store = new Store();
            Assert.Equal("Please do login", store.Punch(Punch("update")));
            Assert.Equal("saved", store.Punch(Punch("save")));
            Assert.Equal("already login", store.Punch(Punch("save")));
            Assert.Equal("saved", store.Punch(Punch("update")));
            Assert.Equal("already logout", store.Punch(Punch("update")));
            Assert.Equal("saved", store.Punch(Punch("save", "14-Dec-2026-9876543210")));
        }

        [Fact]
        public void Punch_days_read_as_the_pages_build_today()
        {
            var store = new Store();
            Assert.Equal("error", store.Punches("9876543210"));
            store.Punch(Punch("save"));
            var today = DateTime.Now.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
            Assert.Contains("\"cur_date\":\"" + today + "\"", Json(store.Punches("9876543210")));
            Assert.Contains("\"logout_time\":null", Json(store.Punches("9876543210")));
        }

        [Fact]
        public void Done_jobs_leave_the_staff_list_and_stay_in_the_admin_list()
        {
            var store = new Store();
            Assert.Equal("No data", store.Jobs("9876543210", false));
            store.AddJob(new JobBody { Phone_no = "9876543210", job_location = "Depot" });
            store.AddJob(new JobBody { Phone_no = "9000000000", job_location = "Elsewhere" });
            Assert.Contains("Depot", Json(store.Jobs("9876543210", false)));
            Assert.DoesNotContain("Elsewhere", Json(store.Jobs("9876543210", false)));

            store.UpdateJobs(new JobUpdate { pending_job = new[] { new JobChange { tbl_id = 1, Phone_no = "9876543210", IS_pending = true, mod_date = DateTime.Now } } });
            Assert.Equal("No data", store.Jobs("9876543210", false));
            Assert.Contains("\"iS_pending\":true", Json(store.Jobs("9876543210", true)));
        }

        [Fact]
        public void A_route_is_read_by_the_pages_day_format()
        {
            var store = new Store();
            store.SignUp(new Account { phone_no = "9876543210", Type = "user", User_name = "Ravi", Latitude_longitude = "1,2", Address = "Depot" });
            var day = DateTime.Now.Day + "-" + DateTime.Now.ToString("MMM-yyyy", CultureInfo.InvariantCulture);
            Assert.Contains("\"address\":\"Depot\"", Json(store.Route("9876543210", day)));
            Assert.Equal("No data", store.Route("9876543210", "1-Jan-2001"));
        }

        [Fact]
        public void The_push_service_wants_its_key_and_hands_each_message_once()
        {
            using (var h = new Harness())
            using (var client = new HttpClient())
            {
                var body = "{\"to\":\"tok\",\"data\":{\"title\":\"T\",\"body\":\"B\"}}";
                Assert.Equal(HttpStatusCode.Unauthorized, client.PostAsync(h.Url + "fcm/send", new StringContent(body)).Result.StatusCode);
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("key", "=k");
                client.PostAsync(h.Url + "fcm/send", new StringContent(body)).Result.EnsureSuccessStatusCode();
                Assert.Contains("\"title\":\"T\"", client.GetStringAsync(h.Url + "fcm/messages?token=tok").Result);
                Assert.Equal("[]", client.GetStringAsync(h.Url + "fcm/messages?token=tok").Result);
            }
        }
    }
}
