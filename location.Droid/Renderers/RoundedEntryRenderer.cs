/*
 * Styles the Android control behind `bg_Entry` on its first attach. Both branches apply the
 * `bg_StyledEntry` drawable as the background. Password entries get masked input, and those with a
 * numeric keyboard get a signed numeric password input type. Other entries are allowed to span
 * several lines.
 */
using Android.Text.Method;
using Android.Text;
using location.Custom_render;
using location.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(bg_Entry), typeof(RoundedEntryRenderer))]
namespace location.Droid.Renderers
{
    public class RoundedEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // A non-null old element means this is a swap of elements rather than the first
            // attach, so the styling is not applied again.
            if (e.OldElement != null)
                return;
            if (e.NewElement.IsPassword)
            {
                Control.SetRawInputType(InputTypes.TextVariationPassword);
                Control.TransformationMethod = new PasswordTransformationMethod();

                //set input type
                if (e.NewElement.Keyboard == Keyboard.Numeric)
                {
                    // Replaces the raw input type set above, so numeric password fields accept
                    // signed digits and still mask them.
                    Control.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberVariationPassword | InputTypes.NumberFlagSigned);
                }

                var gradientBackground = Context.Resources.GetDrawable(Resource.Drawable.bg_StyledEntry);
                Control.SetBackgroundDrawable(gradientBackground);
            }
            else
            {
                // Turns off single-line mode, so text in non-password entries can wrap onto more
                // lines.
                Control.SetSingleLine(false);

                var gradientBackground = Context.Resources.GetDrawable(Resource.Drawable.bg_StyledEntry);
                Control.SetBackgroundDrawable(gradientBackground);
            }
        }
    }
}
