/*
 * Acts as the app's launcher entry, handing off straight to MainActivity and closing itself.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace location.Droid
{
    /// <summary>
    /// Listing Orientation and ScreenSize keeps rotation from recreating this activity and
    /// rerunning OnCreate.
    /// </summary>
    [Activity(Label = "Bluefield Labs", Icon = "@drawable/icon1", Theme = "@style/Theme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Intent startActivity = new Intent(this, typeof(MainActivity));
            this.StartActivity(startActivity);
            // Finishing drops the splash from the back stack, so Back from MainActivity doesn't
            // return here.
            this.Finish();
        }
    }
}
