using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SQLite;
using Xunit;
using XamarinForms.SQLite;

namespace location.Tests
{
    public class DeviceJobTests
    {
        // Sets the process's time zone so that the local hour is the one given.
        sealed class LocalHour : IDisposable
        {
            readonly string old = Environment.GetEnvironmentVariable("TZ");

            public LocalHour(int hour)
            {
                var offset = ((hour - DateTime.UtcNow.Hour) % 24 + 36) % 24 - 12;
                Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
                TimeZoneInfo.ClearCachedData();
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("TZ", old);
                TimeZoneInfo.ClearCachedData();
            }
        }

        static SQLiteConnection Storage(Harness h, string device)
        {
            return new SQLiteConnection(Path.Combine(Path.GetDirectoryName(h.Photo), device, "Documents", "location.db3"));
        }

        [Fact]
        public void Relaunch_opens_the_home_of_the_signed_in_account()
        {
            using (var h = new Harness())
            {
                h.Staff("Ravi", "9876543210");
                h.Device("ravi", out var user);
                Assert.Contains("== Home ==", user);
                var boss = h.Device("boss");
                h.SignUp(boss, "Boss", "9000001234", "admin", "1234");
                h.Device("boss", out var admin);
                Assert.Contains("Assign The Task For Today", admin);
                h.Device("boss").Do("tap md-lock-open");
                h.Device("boss", out var login);
                Assert.Contains("== Login ==", login);
            }
        }

        [Fact]
        public void The_push_token_stays_with_the_storage_and_sign_in_needs_it()
        {
            using (var h = new Harness())
            {
                h.Staff("Ravi", "9876543210");
                var phone = h.Device("ravi");
                using (var db = Storage(h, "ravi"))
                {
                    var tokens = db.Table<Firebase_token_sqllite>().ToList();
                    Assert.True(tokens.Count >= 2);
                    Assert.Single(tokens.Select(t => t.token).Distinct());
                    phone.Do("tap md-lock-open");
                    db.DeleteAll<Firebase_token_sqllite>();
                }
                phone.Do("type phone_no 9876543210");
                phone.Do("type Pwd pw9876543210");
                Assert.Contains("No Token is Generated", phone.Do("tap Sign In"));
            }
        }

        [Fact]
        public async Task A_push_whose_picture_cannot_be_fetched_is_still_shown()
        {
            using (var h = new Harness())
            using (var client = new HttpClient())
            {
                h.Staff("Ravi", "9876543210");
                string token;
                using (var db = Storage(h, "ravi"))
                    token = db.Table<Firebase_token_sqllite>().First().token;
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("key", "=k");
                var body = "{\"to\":\"" + token + "\",\"data\":{\"title\":\"Hello\",\"body\":\"Come in\",\"img_url\":\"" + h.Url + "none.png\"}}";
                (await client.PostAsync(h.Url + "fcm/send", new StringContent(body))).EnsureSuccessStatusCode();
                Assert.Contains("notification: Hello: Come in", h.Device("ravi").Screen());
            }
        }

        [Fact]
        public void Admin_launch_past_ten_reminds_staff_who_did_not_punch_in()
        {
            using (new LocalHour(11))
            using (var h = new Harness())
            {
                var ravi = h.Staff("Ravi", "9876543210");
                ravi.Do("photo " + h.Photo);
                ravi.Do("tap camicon.png");
                ravi.Do("tap Login");
                h.Staff("Asha", "9123456789");
                h.Device("ravi");
                Assert.DoesNotContain("notification:", h.Device("asha").Screen());

                var boss = h.Device("boss");
                h.SignUp(boss, "Boss", "9000001234", "admin", "1234");
                h.Device("boss");
                var asha = h.Device("asha").Screen();
                Assert.Contains("notification: Please Do Login: Asha you have not done login for today please do login", asha);
                Assert.Contains("notification: Please update task: Asha you have not  update the task for today please do update the task for today", asha);
                Assert.DoesNotContain("Please turn on location", asha);
                var reminded = h.Device("ravi").Screen();
                Assert.Contains("notification: Please update task", reminded);
                Assert.DoesNotContain("Please Do Login", reminded);
            }
        }

        [Fact]
        public void Admin_launch_before_ten_sends_nothing()
        {
            using (new LocalHour(8))
            using (var h = new Harness())
            {
                h.Staff("Asha", "9123456789");
                var boss = h.Device("boss");
                h.SignUp(boss, "Boss", "9000001234", "admin", "1234");
                h.Device("boss");
                Assert.DoesNotContain("notification:", h.Device("asha").Screen());
            }
        }
    }
}
