// The stand-in device's console: `dotnet run --project stubs/AndroidHost` starts the app against
// LOCATION_SERVER (default http://127.0.0.1:5080/), with its storage in $HOME, and takes the
// commands that Phone.Do describes, one a line, printing the screen after each.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = Environment.GetEnvironmentVariable("LOCATION_SERVER") ?? "http://127.0.0.1:5080/";
            using (var phone = new Phone(Environment.GetEnvironmentVariable("HOME"), server))
            {
                Console.WriteLine(phone.Launch());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length == 0)
                        continue;
                    Console.WriteLine("> " + line.Trim());
                    Console.WriteLine(phone.Do(line));
                }
            }
        }
    }
}
