// Stand-in for the Mono.Android API (and the support library) that the Android head calls:
// activities and services start as Android starts them, notifications are kept by the
// device's NotificationManager, and the GPS provider's state is the device's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.Runtime
{
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        public Uri(string text) { Text = text; }
        public string Text { get; }
        public override string ToString() { return Text; }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes { JellyBean = 16, Lollipop = 21, M = 23, N = 24, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.P; } }
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get { return new Java.IO.File(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sdcard")); }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content.Res
{
    public class Resources
    {
        // The ids of the app's Resource class (Resources/Resource.designer.cs) by kind and name,
        // read once.
        static readonly Lazy<Dictionary<(string, string), int>> ids = new Lazy<Dictionary<(string, string), int>>(Read);

        static Dictionary<(string, string), int> Read()
        {
            var found = new Dictionary<(string, string), int>();
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                         .Where(t => t.DeclaringType != null && t.DeclaringType.Name == "Resource"))
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    found[(type.Name.ToLowerInvariant(), field.Name)] = (int)field.GetValue(null);
            return found;
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return ids.Value.TryGetValue((defType, name), out var id) ? id : 0;
        }

        // No job reads string values; the stand-in keeps only the ids.
        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            throw new NotSupportedException("String resources are not loaded on the stand-in device");
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            var name = ids.Value.FirstOrDefault(p => p.Key.Item1 == "drawable" && p.Value == id).Key.Item2;
            if (name == null)
                throw new ArgumentException("No drawable resource " + id);
            return new Android.Graphics.Drawables.Drawable { Name = name };
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public string PackageName { get { return "location.Droid"; } }

        public object GetSystemService(string name)
        {
            if (name == NotificationService)
                return Android.App.NotificationManager.Device;
            if (name == LocationService)
                return Android.Locations.LocationManager.Device;
            return null;
        }

        public void StartActivity(Intent intent)
        {
            AndroidStandIn.ActivityManager.StartActivity(intent);
        }

        public void StartService(Intent intent)
        {
            AndroidStandIn.ActivityManager.StartService(intent);
        }
    }

    public class ContextWrapper : Context
    {
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public static LocationManager Device { get; } = new LocationManager();

        // Whether the device's GPS is switched on.
        public bool GpsEnabled { get; set; } = true;

        public bool IsProviderEnabled(string provider)
        {
            return provider == GpsProvider && GpsEnabled;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; set; }
    }

    public class Activity : ContextWrapper
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnDestroy() { }

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            OnDestroy();
        }

        internal void Launch()
        {
            OnCreate(null);
            if (!IsFinishing)
                OnStart();
        }
    }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : ContextWrapper
    {
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) { return StartCommandResult.NotSticky; }

        public void StopSelf()
        {
            AndroidStandIn.ActivityManager.StopService(this);
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x8000000 }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string ChannelId { get; internal set; }
        public Style NotificationStyle { get; internal set; }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }
            public BigTextStyle BigText(string text) { Text = text; return this; }
        }

        public class BigPictureStyle : Style
        {
            public Android.Graphics.Bitmap Picture { get; private set; }
            public string SummaryText { get; private set; }
            public BigPictureStyle BigPicture(Android.Graphics.Bitmap picture) { Picture = picture; return this; }
            public BigPictureStyle SetSummaryText(string text) { SummaryText = text; return this; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { return this; }
            public Builder SetDefaults(NotificationDefaults defaults) { return this; }
            public Builder SetContentIntent(PendingIntent intent) { return this; }
            public Builder SetSound(Android.Net.Uri sound) { return this; }
            public Builder SetStyle(Style style) { notification.NotificationStyle = style; return this; }
            public Builder SetChannelId(string channelId) { notification.ChannelId = channelId; return this; }
            public Notification Build() { return notification; }
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager Device { get; } = new NotificationManager();

        // The notifications shown on the device, by id.
        public SortedDictionary<int, Notification> Shown { get; } = new SortedDictionary<int, Notification>();

        public void Notify(int id, Notification notification)
        {
            lock (Shown) Shown[id] = notification;
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return new Android.Net.Uri("content://settings/system/" + type.ToString().ToLowerInvariant());
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public byte[] Bytes { get; set; }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public int InSampleSize { get; set; }
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            return new Bitmap { Bytes = System.IO.File.ReadAllBytes(pathName) };
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public string Name { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public float CornerRadius { get; private set; }
        public void SetCornerRadius(float radius) { CornerRadius = radius; }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagSigned = 0x1000, TextVariationPassword = 0x80, NumberVariationPassword = 0x10 }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context) { }

        public Android.Text.InputTypes InputType { get; private set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public bool SingleLine { get; private set; } = true;
        public Android.Graphics.Drawables.Drawable Background { get; private set; }
        public float TextSize { get; set; }

        public void SetRawInputType(Android.Text.InputTypes type) { InputType = type; }
        public void SetSingleLine(bool singleLine) { SingleLine = singleLine; }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { Background = d; }
        public void SetBackground(Android.Graphics.Drawables.Drawable d) { Background = d; }
    }
}

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { MContext = context; }
            public Context MContext;
            public string Title { get; private set; }
            public string Text { get; private set; }
            public Builder SetContentTitle(string title) { Title = title; return this; }
            public Builder SetContentText(string text) { Text = text; return this; }
        }
    }
}

namespace AndroidStandIn
{
    using Android.App;

    /// <summary>
    /// Starts activities and services as Android does, and keeps the services that run.
    /// </summary>
    public static class ActivityManager
    {
        static readonly List<Service> running = new List<Service>();
        static int startId;

        public static int RunningServices { get { lock (running) return running.Count; } }

        public static void Launch(Type activityType)
        {
            StartActivity(new Intent(null, activityType));
        }

        public static void StartActivity(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            if (Application.Context == null)
                Application.Context = activity;
            activity.Launch();
        }

        public static void StartService(Intent intent)
        {
            Service service;
            lock (running)
            {
                service = running.FirstOrDefault(s => s.GetType() == intent.Component);
                if (service == null)
                {
                    service = (Service)Activator.CreateInstance(intent.Component);
                    running.Add(service);
                    service.OnCreate();
                }
            }
            service.OnStartCommand(intent, 0, Interlocked.Increment(ref startId));
        }

        public static void StopService(Service service)
        {
            lock (running)
            {
                if (!running.Remove(service))
                    return;
            }
            service.OnDestroy();
        }

        public static void Reset()
        {
            lock (running) running.Clear();
            Application.Context = null;
        }
    }
}
