// Replacement for the app's web API ({server}api/), its profile-picture portal
// ({server}Location/Profile_pic/) and the push service ({server}fcm/): accounts, jobs,
// punches, visits, location reports and push messages are kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace LocationServer
{
    public static class Api
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        // A blank 1x1 PNG, the picture of accounts that have none.
        static readonly byte[] Placeholder = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            var app = builder.Build();
            var store = new Store();

            // Sign-in posts a form (phone_no, Pwd, Token); sign-up posts its JSON body.
            app.MapPost("/api/login", async Task<IResult> (HttpContext c) =>
            {
                if (!c.Request.HasFormContentType)
                    return Answer(store.SignUp(await Body<Account>(c)));
                var form = await c.Request.ReadFormAsync();
                return Answer(store.SignIn(form["phone_no"], form["Pwd"], form["Token"]));
            });
            app.MapGet("/api/login", () => Answer(store.Staff()));
            app.MapGet("/Location/Profile_pic/{file}", (string file) =>
            {
                var bytes = file == "avatar04.png" ? Placeholder : store.Picture(file);
                return bytes == null ? Results.NotFound() : Results.File(bytes, "image/png");
            });
            app.MapPost("/api/pending_job", async Task<IResult> (HttpContext c) => Answer(store.AddJob(await Body<JobBody>(c))));
            app.MapGet("/api/pending_job", (HttpContext c) => Answer(store.Jobs(c.Request.Query["phone_no"], c.Request.Query.ContainsKey("admin"))));
            app.MapPost("/api/pending_job_update", async Task<IResult> (HttpContext c) => Answer(store.UpdateJobs(await Body<JobUpdate>(c))));
            app.MapPost("/api/Punch", async Task<IResult> (HttpContext c) => Answer(store.Punch(await Body<PunchBody>(c))));
            app.MapGet("/api/Punch", (HttpContext c) => Answer(store.Punches(c.Request.Query["phone_no"])));
            app.MapGet("/api/Current_punch", (HttpContext c) =>
            {
                var q = c.Request.Query;
                if (!q.ContainsKey("Client_place"))
                    return Answer(store.Visits(q["phone_number"]));
                return Answer(store.AddVisit(new Visit
                {
                    client_place = q["Client_place"], client_name = q["Client_name"], job_desc = q["job_desc"], user_id = q["user_id"],
                    user_name = q["user_name"], phone_number = q["phone_number"], latitude_longitude = q["latitude_longitude"], address = q["address"],
                    exp_from = q["exp_from"], exp_to = q["exp_to"], exp_total = q["exp_total"], exp_remark = q["exp_remark"]
                }));
            });
            app.MapGet("/api/staff_locaton_by_admin/all_staff_location", () => Answer(store.LatestReports()));
            app.MapGet("/api/staff_locaton_by_admin/single_staff_datewise_location", (HttpContext c) => Answer(store.Route(c.Request.Query["phone_no"], c.Request.Query["date"])));
            app.MapGet("/api/Notify/{list}", (string list) => Answer(store.Notify(list)));
            app.MapPost("/fcm/send", async Task<IResult> (HttpContext c) =>
            {
                var key = c.Request.Headers.Authorization.ToString();
                if (!key.StartsWith("key ", StringComparison.Ordinal) && !key.StartsWith("key=", StringComparison.Ordinal))
                    return Results.Unauthorized();
                var message = JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync());
                store.Queue((string)message["to"], message["data"]);
                return Results.Json(new { success = 1 });
            });
            app.MapGet("/fcm/messages", (HttpContext c) => Results.Json(store.Messages(c.Request.Query["token"])));
            return app;
        }

        // The app posts its JSON as text/json, so the body is read here rather than bound.
        static async Task<T> Body<T>(HttpContext c)
        {
            using (var reader = new StreamReader(c.Request.Body))
                return JsonSerializer.Deserialize<T>(await reader.ReadToEndAsync(), Options);
        }

        static IResult Answer(object value)
        {
            return Results.Json(value);
        }
    }

    public class Account
    {
        public string User_name { get; set; }
        public string pwd { get; set; }
        public string phone_no { get; set; }
        public string email { get; set; }
        public string Type { get; set; }
        public string photo_path { get; set; }
        public byte[] databyte { get; set; }
        public string Address { get; set; }
        public string Latitude_longitude { get; set; }
        public string Mac_address { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Token { get; set; }
    }

    public class JobBody
    {
        public string job_detail { get; set; }
        public string job_location { get; set; }
        public string Phone_no { get; set; }
        public string User_name { get; set; }
        public string created_by_name { get; set; }
        public string created_by_type { get; set; }
    }

    public class Job
    {
        public int tbl_id { get; set; }
        public string phone_no { get; set; }
        public string user_name { get; set; }
        public string job_location { get; set; }
        public string job_detail { get; set; }
        public bool iS_pending { get; set; }
        public DateTime created_date { get; set; }
        public bool del_flag { get; set; }
        public string del_date { get; set; }
        public string mod_date { get; set; }
        public string created_by_type { get; set; }
        public string created_by_name { get; set; }
    }

    public class JobChange
    {
        public int tbl_id { get; set; }
        public string Phone_no { get; set; }
        public bool IS_pending { get; set; }
        public DateTime mod_date { get; set; }
    }

    public class JobUpdate
    {
        public JobChange[] pending_job { get; set; }
    }

    public class PunchBody
    {
        public string tbl_id { get; set; }
        public string Phone_no { get; set; }
        public string User_name { get; set; }
        public string Latitude_longitude_IN { get; set; }
        public string Latitude_longitude_OUT { get; set; }
        public string Address_IN { get; set; }
        public string Address_OUT { get; set; }
        public string photo_path_IN { get; set; }
        public string photo_path_OUT { get; set; }
        public string dmltype { get; set; }
        public byte[] databyte { get; set; }
    }

    public class PunchDay
    {
        public string tbl_id;
        public string phone_no;
        public DateTime? login;
        public DateTime? logout;
    }

    public class Visit
    {
        public string user_id { get; set; }
        public string user_name { get; set; }
        public string phone_number { get; set; }
        public string client_place { get; set; }
        public string client_name { get; set; }
        public string job_desc { get; set; }
        public string latitude_longitude { get; set; }
        public string address { get; set; }
        public string created_date { get; set; }
        public string exp_from { get; set; }
        public string exp_to { get; set; }
        public string exp_total { get; set; }
        public string exp_remark { get; set; }
        internal DateTime time;
    }

    public class Report
    {
        public string user_name { get; set; }
        public string phone_no { get; set; }
        public string latitude_longitude { get; set; }
        public string address { get; set; }
        public DateTime cur_date { get; set; }
    }

    /// <summary>
    /// The server's data, in memory; every call takes the lock.
    /// </summary>
    public class Store
    {
        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, byte[]> pictures = new Dictionary<string, byte[]>();
        readonly List<Job> jobs = new List<Job>();
        readonly List<PunchDay> punches = new List<PunchDay>();
        readonly List<Visit> visits = new List<Visit>();
        readonly List<Report> reports = new List<Report>();
        readonly Dictionary<string, List<JsonNode>> queued = new Dictionary<string, List<JsonNode>>();

        static string Day(DateTime time)
        {
            return time.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
        }

        void Report(string phone, string name, string latLng, string address)
        {
            if (!string.IsNullOrEmpty(latLng))
                reports.Add(new Report { phone_no = phone, user_name = name, latitude_longitude = latLng, address = address, cur_date = DateTime.Now });
        }

        static object AsLoginCls(Account a)
        {
            return new
            {
                user_name = a.User_name, phone_no = a.phone_no, email = a.email, type = a.Type, photo_path = a.photo_path, address = a.Address,
                latitude_longitude = a.Latitude_longitude, mac_address = a.Mac_address, manufacturer = a.Manufacturer, model = a.Model
            };
        }

        public object SignUp(Account account)
        {
            lock (this)
            {
                if (accounts.Any(a => a.phone_no == account.phone_no))
                    return "exist";
                if (account.databyte != null && !string.IsNullOrEmpty(account.photo_path))
                    pictures[account.photo_path] = account.databyte;
                account.databyte = null;
                accounts.Add(account);
                Report(account.phone_no, account.User_name, account.Latitude_longitude, account.Address);
                return "saved";
            }
        }

        public object SignIn(string phone, string pwd, string token)
        {
            lock (this)
            {
                var account = accounts.FirstOrDefault(a => a.phone_no == phone && a.pwd == pwd);
                if (account == null)
                    return "error";
                account.Token = token;
                return new[] { AsLoginCls(account) };
            }
        }

        public object Staff()
        {
            lock (this) return accounts.Where(a => a.Type == "user").Select(AsLoginCls).ToArray();
        }

        public byte[] Picture(string file)
        {
            lock (this) return pictures.TryGetValue(file, out var bytes) ? bytes : null;
        }

        public object AddJob(JobBody body)
        {
            lock (this)
            {
                jobs.Add(new Job
                {
                    tbl_id = jobs.Count + 1, phone_no = body.Phone_no, user_name = body.User_name, job_location = body.job_location, job_detail = body.job_detail,
                    created_date = DateTime.Now, created_by_name = body.created_by_name, created_by_type = body.created_by_type
                });
                return "saved";
            }
        }

        // A staff member's jobs not yet done, or all of them for the admin.
        public object Jobs(string phone, bool admin)
        {
            lock (this)
            {
                var found = jobs.Where(j => j.phone_no == phone && (admin || !j.iS_pending)).ToArray();
                return found.Length == 0 ? "No data" : (object)found;
            }
        }

        public object UpdateJobs(JobUpdate update)
        {
            lock (this)
            {
                foreach (var change in update.pending_job ?? new JobChange[0])
                    foreach (var job in jobs.Where(j => j.tbl_id == change.tbl_id && j.phone_no == change.Phone_no))
                    {
                        job.iS_pending = change.IS_pending;
                        job.mod_date = change.mod_date.ToString("o", CultureInfo.InvariantCulture);
                    }
                return "saved";
            }
        }

        // A punch in ("save") or out ("update") of the day that tbl_id names.
        public object Punch(PunchBody body)
        {
            lock (this)
            {
                var day = punches.FirstOrDefault(p => p.tbl_id == body.tbl_id);
                if (body.dmltype == "save")
                {
                    if (day != null && day.login != null)
                        return "already login";
                    punches.Add(new PunchDay { tbl_id = body.tbl_id, phone_no = body.Phone_no, login = DateTime.Now });
                    Report(body.Phone_no, body.User_name, body.Latitude_longitude_IN, body.Address_IN);
                    return "saved";
                }
                if (body.dmltype == "update")
                {
                    if (day == null || day.login == null)
                        return "Please do login";
                    if (day.logout != null)
                        return "already logout";
                    day.logout = DateTime.Now;
                    Report(body.Phone_no, body.User_name, body.Latitude_longitude_OUT, body.Address_OUT);
                    return "saved";
                }
                return "error";
            }
        }

        // One row a day, newest first.
        public object Punches(string phone)
        {
            lock (this)
            {
                var days = punches.Where(p => p.phone_no == phone).OrderByDescending(p => p.login).ToArray();
                if (days.Length == 0)
                    return "error";
                return days.Select(p => new
                {
                    cur_date = Day(p.login.Value),
                    login_time = p.login?.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                    logout_time = p.logout?.ToString("HH:mm:ss", CultureInfo.InvariantCulture)
                }).ToArray();
            }
        }

        public object AddVisit(Visit visit)
        {
            lock (this)
            {
                visit.time = DateTime.Now;
                visit.created_date = visit.time.ToString("dd MMM yyyy HH:mm", CultureInfo.InvariantCulture);
                visits.Add(visit);
                Report(visit.phone_number, visit.user_name, visit.latitude_longitude, visit.address);
                return "success";
            }
        }

        public object Visits(string phone)
        {
            lock (this)
            {
                var found = visits.Where(v => v.phone_number == phone).OrderByDescending(v => v.time).ToArray();
                return found.Length == 0 ? "No data" : (object)found;
            }
        }

        // Each staff member's latest report, in time order.
        public object LatestReports()
        {
            lock (this)
            {
                var staff = accounts.Where(a => a.Type == "user").Select(a => a.phone_no).ToHashSet();
                var latest = reports.Where(r => staff.Contains(r.phone_no)).GroupBy(r => r.phone_no).Select(g => g.Last()).OrderBy(r => r.cur_date).ToArray();
                return latest.Length == 0 ? "No data" : (object)latest;
            }
        }

        // A staff member's reports on a day given as d-Mon-yyyy, oldest first.
        public object Route(string phone, string date)
        {
            lock (this)
            {
                if (!DateTime.TryParseExact(date, "d-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    return "No data";
                var found = reports.Where(r => r.phone_no == phone && r.cur_date.Date == day.Date).ToArray();
                return found.Length == 0 ? "No data" : (object)found;
            }
        }

        // Staff with a push token who, today, sent no location / did no task / did not punch in.
        public object Notify(string list)
        {
            lock (this)
            {
                var today = DateTime.Now.Date;
                var staff = accounts.Where(a => a.Type == "user" && !string.IsNullOrEmpty(a.Token));
                if (list == "no_location")
                    staff = staff.Where(a => !reports.Any(r => r.phone_no == a.phone_no && r.cur_date.Date == today));
                else if (list == "no_task")
                    staff = staff.Where(a => !jobs.Any(j => j.phone_no == a.phone_no && j.iS_pending && DateTime.TryParse(j.mod_date, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var done) && done.Date == today)
                                          && !visits.Any(v => v.phone_number == a.phone_no && v.time.Date == today));
                else if (list == "not_logged_in")
                    staff = staff.Where(a => !punches.Any(p => p.phone_no == a.phone_no && p.login?.Date == today));
                else
                    return "error";
                return staff.Select(a => new { user_name = a.User_name, phone_no = a.phone_no, token = a.Token }).ToArray();
            }
        }

        public void Queue(string token, JsonNode data)
        {
            lock (this)
            {
                if (!queued.TryGetValue(token ?? "", out var list))
                    queued[token ?? ""] = list = new List<JsonNode>();
                list.Add(new JsonObject { ["data"] = data?.DeepClone() });
            }
        }

        public List<JsonNode> Messages(string token)
        {
            lock (this)
            {
                if (!queued.Remove(token ?? "", out var list))
                    list = new List<JsonNode>();
                return list;
            }
        }
    }
}
