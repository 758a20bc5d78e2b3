/*
 * Gives the Android control behind `custom_picker` a plain `GradientDrawable` background with
 * square corners, which replaces the platform's default background, and sets its text size to 16.
 */
using Android.Graphics.Drawables;
using location.Custom_render;
using location.Droid.Renderers;
using Xamarin.Forms.Platform.Android;


[assembly: Xamarin.Forms.ExportRenderer(typeof(custom_picker), typeof(custom_picker_android))]
namespace location.Droid.Renderers
{
    public class custom_picker_android : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);
            // Control can be null when no native view exists, so the styling is applied only once
            // the view is there.
            if (this.Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetCornerRadius(0);
                Control.SetBackground(gd);
                this.Control.TextSize = 16;
            }
        }
    }
}
