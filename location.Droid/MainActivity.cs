using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using location.Droid.interface_android;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;

namespace location.Droid
{
    [Activity(Label = "location", Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            global::Xamarin.FormsMaps.Init(this, bundle);
            FirebasePushNotificationManager.Initialize(this, new DefaultPushNotificationHandler(), false);
            LoadApplication(new App());
            StartService(new Intent(this, typeof(periodic_notify_user)));
        }
    }
}
