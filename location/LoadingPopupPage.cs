using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace location
{
    /// <summary>
    /// Popup with a running activity indicator, shown while a page works.
    /// </summary>
    public class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            Content = new ActivityIndicator { IsRunning = true, Color = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        }
    }
}
