using System;
using System.IO;
using System.Linq;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace location.Tests
{
    /// <summary>
    /// The replacement server on a loopback port and stand-in devices against it, each with its
    /// own storage folder.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        readonly WebApplication server;
        readonly string root = Path.Combine(Path.GetTempPath(), "location-tests-" + Guid.NewGuid().ToString("N"));

        public Harness()
        {
            server = LocationServer.Api.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            server.StartAsync().Wait();
            Url = server.Urls.First() + "/";
            Photo = Path.Combine(root, "me.png");
            Directory.CreateDirectory(root);
            File.WriteAllBytes(Photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
        }

        public string Url { get; }
        public string Photo { get; }

        // A device on the storage folder of that name, launched.
        public Phone Device(string storage, out string screen)
        {
            var phone = new Phone(Path.Combine(root, storage), Url);
            screen = phone.Launch();
            return phone;
        }

        public Phone Device(string storage)
        {
            return Device(storage, out _);
        }

        // Fills the sign-up form with a photo and taps Sign Up.
        public string SignUp(Phone phone, string name, string number, string type, string pin = null)
        {
            phone.Do("tap Sign Up ?");
            phone.Do("photo " + Photo);
            phone.Do("tap camicon.png");
            phone.Do("type UserName " + name);
            phone.Do("type phone1 " + number);
            phone.Do("type email_id " + name.ToLowerInvariant() + "@example.com");
            phone.Do("type Pwd1 pw" + number);
            phone.Do("pick picker_type " + type);
            if (pin != null)
                phone.Do("type pin " + pin);
            return phone.Do("tap Sign Up");
        }

        // A staff member's device, signed up as "user".
        public Phone Staff(string name, string number)
        {
            var phone = Device(name.ToLowerInvariant());
            SignUp(phone, name, number, "user");
            return phone;
        }

        // Adds a task from the toolbar item of the pending jobs page, staying on the form.
        public void AddTask(Phone phone, string place, string detail, string given = "Ravi")
        {
            if (!phone.Screen().Contains("== Add Task =="))
            {
                phone.Do("tap md-today");
                phone.Do("tap Add Your Task");
            }
            phone.Do("type ent_location " + place);
            phone.Do("type ent_detail " + detail);
            phone.Do("type ent_given " + given);
            Assert.Contains("updated successfully", phone.Do("tap Save"));
        }

        // Takes a selfie and punches in.
        public void PunchIn(Phone phone)
        {
            phone.Do("photo " + Photo);
            phone.Do("tap camicon.png");
            Assert.Contains("Login Successfull", phone.Do("tap Login"));
        }

        public void Dispose()
        {
            server.StopAsync().Wait();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
