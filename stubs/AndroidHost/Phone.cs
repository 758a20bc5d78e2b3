// The stand-in device: launches the MainLauncher activity of the Android head on the Android
// stand-in, takes a person's commands and shows the screen as text. Tests drive the app through
// the same class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using AndroidStandIn;
using ButtonCircle.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using XfPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidHost
{
    public sealed class Phone : IDisposable
    {
        static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(60);
        readonly string home;
        readonly string server;
        UiThread ui;

        public Phone(string home, string server)
        {
            this.home = home;
            this.server = server.EndsWith("/") ? server : server + "/";
        }

        /// <summary>
        /// Sets the three addresses from the server setting, then starts the launcher activity
        /// on a device whose storage is the home folder.
        /// </summary>
        public string Launch()
        {
            Environment.SetEnvironmentVariable("HOME", home);
            // The app's personal folder, where it keeps its files.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            location.App.BaseApi = server + "api/";
            location.App.BasePortal = server;
            location.Droid.periodic_notify_user.FcmSendUrl = server + "fcm/send";
            Environment.SetEnvironmentVariable("LOCATION_SERVER", server);

            ui?.Stop();
            ActivityManager.Reset();
            XfPlatform.Reset();
            lock (Forms.Alerts) Forms.Alerts.Clear();
            lock (NotificationManager.Device.Shown) NotificationManager.Device.Shown.Clear();
            Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Clear();
            Android.Locations.LocationManager.Device.GpsEnabled = true;
            Plugin.Connectivity.CrossConnectivity.Current = new Plugin.Connectivity.ConnectivityImplementation();
            Plugin.Geolocator.CrossGeolocator.Current = new Plugin.Geolocator.GeolocatorImplementation { Fix = new Plugin.Geolocator.Abstractions.Position { Latitude = 12.9716, Longitude = 77.5946 } };
            Plugin.Media.CrossMedia.Current = new Plugin.Media.MediaImplementation();
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current = new Plugin.FirebasePushNotification.FirebasePushNotificationImplementation();

            ui = new UiThread();
            var launcher = typeof(location.Droid.SplashScreen).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            ui.Post(_ => ActivityManager.Launch(launcher), null);
            ui.Post(_ => Plugin.FirebasePushNotification.FirebasePushNotificationManager.CheckMessages(), null);
            return Settle();
        }

        /// <summary>
        /// Runs one command and answers the screen once the app is idle:
        /// type NAME TEXT, pick NAME ITEM|INDEX|yyyy-mm-dd, tap TARGET, tap LIST ROW, back,
        /// gps LAT,LNG | gps off, photo FILE, offline, online, screen.
        /// </summary>
        public string Do(string command)
        {
            var words = command.Trim().Split(new[] { ' ' }, 2);
            var verb = words[0];
            var rest = words.Length > 1 ? words[1].Trim() : "";
            string note = null;
            switch (verb)
            {
                case "gps":
                    if (rest == "off")
                    {
                        Android.Locations.LocationManager.Device.GpsEnabled = false;
                        Plugin.Geolocator.CrossGeolocator.Current.Fix = null;
                    }
                    else
                    {
                        var parts = rest.Split(',');
                        Android.Locations.LocationManager.Device.GpsEnabled = true;
                        Plugin.Geolocator.CrossGeolocator.Current.Fix = new Plugin.Geolocator.Abstractions.Position
                        {
                            Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                            Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
                        };
                    }
                    break;
                case "photo":
                    Plugin.Media.CrossMedia.Current.NextFile = Path.GetFullPath(rest);
                    break;
                case "offline":
                case "online":
                    Plugin.Connectivity.CrossConnectivity.Current.IsConnected = verb == "online";
                    break;
                case "screen":
                    break;
                case "type":
                case "pick":
                case "tap":
                case "back":
                    ui.Send(_ => note = Act(verb, rest), null);
                    break;
                default:
                    note = "unknown command: " + verb;
                    break;
            }
            ui.Post(_ => Plugin.FirebasePushNotification.FirebasePushNotificationManager.CheckMessages(), null);
            var screen = Settle();
            return note == null ? screen : "(" + note + ")\n" + screen;
        }

        string Settle()
        {
            var idle = ui.WaitIdle(IdleTimeout);
            string text = null;
            ui.Send(_ => text = Screen(), null);
            return idle ? text : text + "(the app is still busy)\n";
        }

        static Page Shown
        {
            get { return XfPlatform.ShownPage; }
        }

        string Act(string verb, string rest)
        {
            var page = Shown;
            if (page == null)
                return "no app on screen";
            if (verb == "back")
            {
                if (!Xamarin.Forms.Application.Current.MainPage.SendBackButtonPressed())
                    return "back: the app closes";
                return null;
            }
            var split = rest.Split(new[] { ' ' }, 2);
            var name = split[0];
            var value = split.Length > 1 ? split[1] : "";
            if (verb == "type")
            {
                var entry = Views(page).OfType<Entry>().FirstOrDefault(e => Named(page, e, name) || string.Equals(e.Placeholder, name, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    return "no entry " + name;
                entry.Text = value;
                return null;
            }
            if (verb == "pick")
            {
                var element = Views(page).FirstOrDefault(e => Named(page, e, name));
                if (element is Picker picker)
                {
                    var index = picker.Items.IndexOf(value);
                    if (index < 0 && !int.TryParse(value, out index))
                        return "no item " + value;
                    picker.SelectedIndex = index;
                    return null;
                }
                if (element is DatePicker datePicker)
                {
                    datePicker.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return null;
                }
                return "no picker " + name;
            }
            return Tap(page, rest);
        }

        string Tap(Page page, string target)
        {
            var split = target.Split(' ');
            if (split.Length == 2 && int.TryParse(split[1], out var row))
            {
                var list = Views(page).OfType<ListView>().FirstOrDefault(l => Named(page, l, split[0]));
                if (list != null)
                    return TapRow(list, row);
            }
            var views = Views(page).ToList();
            var button = views.OfType<Button>().FirstOrDefault(b => (b.Text ?? "").Trim() == target || Named(page, b, target) || (b is CircleButton c && c.Icon == target));
            if (button != null)
            {
                if (!button.IsEnabled)
                    return "button is disabled";
                ((IButtonController)button).SendClicked();
                return null;
            }
            var item = page.ToolbarItems.FirstOrDefault(t => t.Text == target);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return null;
            }
            var view = views.FirstOrDefault(v => v is Image i && i.Source is FileImageSource f && f.File == target)
                ?? views.FirstOrDefault(v => v is Label l && (l.Text ?? "").Trim() == target);
            if (view != null && Tapped(view))
                return null;
            return "nothing to tap: " + target;
        }

        // Taps the tappable view of a list row, or the row itself.
        static string TapRow(ListView list, int row)
        {
            var items = Items(list);
            if (row < 1 || row > items.Count)
                return "no row " + row;
            var cell = Cell(list, items[row - 1]);
            var tappable = cell is ViewCell viewCell ? Tree(viewCell.View).FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) : null;
            if (tappable != null)
                Tapped(tappable);
            else
                list.NotifyRowTapped(row - 1, cell);
            return null;
        }

        static bool Tapped(View view)
        {
            for (Element e = view; e is View v; e = e.Parent)
            {
                var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(v);
                    return true;
                }
            }
            return false;
        }

        static List<object> Items(ListView list)
        {
            return list.ItemsSource == null ? new List<object>() : list.ItemsSource.Cast<object>().ToList();
        }

        static Cell Cell(ListView list, object item)
        {
            var cell = (Cell)list.ItemTemplate.CreateContent();
            cell.Parent = list;
            cell.BindingContext = item;
            return cell;
        }

        // The views of a page, in order, without the rows of lists.
        static IEnumerable<View> Views(Page page)
        {
            return page is ContentPage content && content.Content != null ? Tree(content.Content) : Enumerable.Empty<View>();
        }

        static IEnumerable<View> Tree(View view)
        {
            yield return view;
            if (view is ListView)
                yield break;
            foreach (var child in ((IElementController)view).LogicalChildren.OfType<View>())
                foreach (var v in Tree(child))
                    yield return v;
        }

        static bool Visible(View view)
        {
            for (Element e = view; e is VisualElement v; e = e.Parent)
                if (!v.IsVisible)
                    return false;
            return true;
        }

        static bool Named(Page page, Element element, string name)
        {
            return ReferenceEquals(page.FindByName(name), element);
        }

        static string NameOf(Page page, Element element)
        {
            var scope = Xamarin.Forms.Internals.NameScope.GetNameScope(page);
            var names = scope?.GetType().GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(scope) as IDictionary<string, object>;
            return names?.FirstOrDefault(p => ReferenceEquals(p.Value, element)).Key;
        }

        /// <summary>
        /// The screen as text: title, visible labels, entries, buttons, bottom buttons, pickers,
        /// list rows, maps, toolbar items, then the alerts since the last screen and the
        /// notifications.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var page = Shown;
            foreach (var crash in TakeCrashes())
                text.AppendLine("crash: " + crash.GetType().Name + ": " + crash.Message);
            if (page == null)
                text.AppendLine("(no app on screen)");
            else
            {
                text.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
                var bottom = new List<string>();
                foreach (var view in Views(page).Where(Visible))
                {
                    var name = NameOf(page, view);
                    switch (view)
                    {
                        case Label label when !string.IsNullOrWhiteSpace(label.Text):
                            text.AppendLine("label: " + label.Text.Trim());
                            break;
                        case Entry entry:
                            var shown = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text;
                            text.AppendLine("entry " + name + " (" + entry.Placeholder + "): " + shown);
                            break;
                        case CircleButton circle:
                            bottom.Add(circle.Icon);
                            break;
                        case Button button:
                            text.AppendLine("button: " + (button.Text ?? "").Trim() + (button.IsEnabled ? "" : " (disabled)"));
                            break;
                        case Picker picker:
                            text.AppendLine("picker " + name + ": " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")") + " of [" + string.Join(", ", picker.Items) + "]");
                            break;
                        case DatePicker date:
                            text.AppendLine("datepicker " + name + ": " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                            break;
                        case Image image when image.Source is FileImageSource file && image.GestureRecognizers.Count > 0:
                            text.AppendLine("image: " + file.File);
                            break;
                        case ListView list:
                            text.AppendLine("list " + name + ":");
                            var items = Items(list);
                            for (int i = 0; i < items.Count; i++)
                                text.AppendLine("  " + (i + 1) + ". " + Row(Cell(list, items[i])));
                            break;
                        case Map map:
                            Map(map, text);
                            break;
                    }
                }
                if (bottom.Count > 0)
                    text.AppendLine("bottom: " + string.Join(" | ", bottom));
                foreach (var item in page.ToolbarItems)
                    text.AppendLine("toolbar: " + item.Text);
                foreach (var popup in Rg.Plugins.Popup.Services.PopupNavigation.PopupStack)
                    text.AppendLine("popup: " + popup.GetType().Name);
            }
            lock (Forms.Alerts)
            {
                foreach (var alert in Forms.Alerts)
                    text.AppendLine("alert: " + alert);
                Forms.Alerts.Clear();
            }
            lock (NotificationManager.Device.Shown)
                foreach (var n in NotificationManager.Device.Shown.Values)
                    text.AppendLine("notification: " + n.Title + ": " + n.Text);
            return text.ToString();
        }

        List<Exception> TakeCrashes()
        {
            lock (ui.Crashes)
            {
                var crashes = ui.Crashes.ToList();
                ui.Crashes.Clear();
                return crashes;
            }
        }

        static string Row(Cell cell)
        {
            if (!(cell is ViewCell viewCell))
                return cell.ToString();
            var parts = new List<string>();
            foreach (var view in Tree(viewCell.View))
            {
                if (view is Label label && !string.IsNullOrWhiteSpace(label.Text))
                    parts.Add(label.Text.Trim());
                else if (view is Image image && image.Source is FileImageSource file && !string.IsNullOrEmpty(file.File) && image.GestureRecognizers.Count > 0)
                    parts.Add("[" + file.File + "]");
                else if (view is Frame frame && frame.BackgroundColor != Color.Default)
                    parts.Add("[" + frame.BackgroundColor.ToHex() + "]");
            }
            return string.Join(" | ", parts);
        }

        static void Map(Map map, StringBuilder text)
        {
            var region = map.VisibleRegion;
            text.AppendLine("map: " + (region == null ? "no region" : "centred on " + region.Center) + (map.IsShowingUser && Plugin.Geolocator.CrossGeolocator.Current.Fix is var fix && fix != null
                ? ", you are at " + fix.Latitude.ToString(CultureInfo.InvariantCulture) + "," + fix.Longitude.ToString(CultureInfo.InvariantCulture) : ""));
            foreach (var pin in map.Pins)
                text.AppendLine("  pin: " + pin.Label + " @ " + pin.Position + " (" + (pin.Address ?? "").Trim() + ")");
            if (XfPlatform.GetRenderer(map)?.View is Android.Gms.Maps.MapView view)
                foreach (var line in view.Map.Polylines.Where(l => l.Points.Count > 0))
                    text.AppendLine("  route: " + string.Join(" -> ", line.Points.Select(p => p.Latitude.ToString(CultureInfo.InvariantCulture) + "," + p.Longitude.ToString(CultureInfo.InvariantCulture))));
        }

        public void Dispose()
        {
            ui?.Stop();
        }
    }
}
