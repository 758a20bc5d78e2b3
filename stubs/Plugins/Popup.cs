// Stand-in for Rg.Plugins.Popup: a popup stack above the current page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static List<PopupPage> PopupStack { get; } = new List<PopupPage>();
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            lock (PopupNavigation.PopupStack) PopupNavigation.PopupStack.Add(page);
            return Task.CompletedTask;
        }

        // Removing a popup that is not shown does nothing.
        public static Task RemovePopupPageAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            lock (PopupNavigation.PopupStack) PopupNavigation.PopupStack.Remove(page);
            return Task.CompletedTask;
        }

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            lock (PopupNavigation.PopupStack) PopupNavigation.PopupStack.Clear();
            return Task.CompletedTask;
        }
    }
}
