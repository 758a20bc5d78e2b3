// Stand-in for Xamarin.Forms.Platform.Android and Xamarin.Forms.Maps.Android: Forms.Init runs
// Xamarin.Forms headless on one UI thread. Shown pages are platform-enabled and get
// Appearing/Disappearing when the shown page changes, alerts are answered with their first
// button, animations end at once, and the renderer exported for an element on screen is
// created and run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidStandIn
{
    /// <summary>
    /// The device's UI thread: one thread that runs what is posted to it, in order. Idle when
    /// nothing is queued, no async void handler is unfinished and no service still runs.
    /// </summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int queued;
        int outstanding;

        public UiThread()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public Thread Thread { get; }

        // Run after each item, while the thread is still busy with it.
        public event Action AfterEach;

        // What was thrown out of the app's code, as Android would report a crash.
        public List<Exception> Crashes { get; } = new List<Exception>();

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception e)
                {
                    lock (Crashes) Crashes.Add(e);
                }
                finally
                {
                    Interlocked.Decrement(ref queued);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref queued);
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override void OperationStarted() { Interlocked.Increment(ref outstanding); }
        public override void OperationCompleted() { Interlocked.Decrement(ref outstanding); }
        public override SynchronizationContext CreateCopy() { return this; }

        public bool IsIdle
        {
            get { return Volatile.Read(ref queued) == 0 && Volatile.Read(ref outstanding) == 0 && ActivityManager.RunningServices == 0; }
        }

        // Waits until the app is idle; false if it is still busy after the timeout.
        public bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            int quiet = 0;
            while (DateTime.UtcNow < end)
            {
                quiet = IsIdle ? quiet + 1 : 0;
                if (quiet >= 3)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public void Stop()
        {
            queue.CompleteAdding();
        }
    }

    sealed class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled { get { return false; } }

        protected override void EnableTimer()
        {
            Device.BeginInvokeOnMainThread(() => SendSignals(long.MaxValue));
        }

        protected override void DisableTimer()
        {
        }
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        readonly UiThread ui;

        public HeadlessPlatformServices(UiThread ui) { this.ui = ui; }

        public bool IsInvokeRequired { get { return Thread.CurrentThread != ui.Thread; } }
        public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }
        public string RuntimePlatform { get { return Device.Android; } }

        public void BeginInvokeOnMainThread(Action action) { ui.Post(_ => action(), null); }
        public Ticker CreateTicker() { return new HeadlessTicker(); }
        public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
        public string GetHash(string input) { return GetMD5Hash(input); }

        public string GetMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) { return Color.Default; }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() { throw new NotSupportedException("No isolated storage on the stand-in device"); }
        public void OpenUriAction(Uri uri) { }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) { return new SizeRequest(new Size(100, 40)); }
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        // Alerts as the device showed them, each answered with its first button.
        public static List<string> Alerts { get; } = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            var ui = (AndroidStandIn.UiThread)System.Threading.SynchronizationContext.Current;
            Device.PlatformServices = new AndroidStandIn.HeadlessPlatformServices(ui);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidStandIn.SystemResourcesProvider>();
            if (!IsInitialized)
                MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, "Xamarin.SendAlert", (page, args) =>
                {
                    lock (Alerts) Alerts.Add(args.Title + ": " + args.Message + " [" + string.Join("|", new[] { args.Accept, args.Cancel }.Where(b => b != null)) + "]");
                    args.SetResult(args.Accept != null);
                });
            ui.AfterEach -= Xamarin.Forms.Platform.Android.Platform.Refresh;
            ui.AfterEach += Xamarin.Forms.Platform.Android.Platform.Refresh;
            IsInitialized = true;
        }
    }

}

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using global::Android.Views;

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        View View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : Xamarin.Forms.View where TNativeView : View
    {
        protected ViewRenderer(Context context) { Context = context; }
        protected ViewRenderer() : this(global::Android.App.Application.Context) { }

        protected Context Context { get; }
        public TNativeView Control { get; private set; }
        public TView Element { get; private set; }
        VisualElement IVisualElementRenderer.Element { get { return Element; } }
        View IVisualElementRenderer.View { get { return Control; } }

        protected void SetNativeControl(TNativeView control) { Control = control; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer() { }
        public EntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer() { }
        public PickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static Dictionary<Type, Type> exported;

        public static Page ShownPage { get; private set; }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        // The pages the app holds: the main page, its navigation and modal stacks, the popups.
        public static IEnumerable<Page> Pages()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                yield break;
            yield return main;
            foreach (var page in main.Navigation.NavigationStack.Concat(main.Navigation.ModalStack))
                yield return page;
            foreach (var popup in Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.ToList())
                yield return popup;
        }

        static Page Leaf(Page page)
        {
            var modal = page.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
                return Leaf(modal);
            return page is NavigationPage nav && nav.CurrentPage != null ? Leaf(nav.CurrentPage) : page;
        }

        internal static void Refresh()
        {
            for (int round = 0; round < 10; round++)
            {
                foreach (var page in Pages())
                    if (!page.IsPlatformEnabled)
                        page.IsPlatformEnabled = true;
                var main = Application.Current?.MainPage;
                var leaf = main == null ? null : Leaf(main);
                if (leaf == ShownPage)
                {
                    if (leaf != null)
                        Render(leaf);
                    return;
                }
                var old = ShownPage;
                ShownPage = leaf;
                old?.SendDisappearing();
                leaf?.SendAppearing();
            }
        }

        public static void Reset()
        {
            ShownPage = null;
        }

        static void Render(Element element)
        {
            if (element is VisualElement visual && !renderers.TryGetValue(visual, out _) && Exported().TryGetValue(element.GetType(), out var handler))
            {
                var withContext = handler.GetConstructor(new[] { typeof(Context) });
                var renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { global::Android.App.Application.Context }) : Activator.CreateInstance(handler));
                renderers.Add(visual, renderer);
                renderer.SetElement(visual);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Render(child);
        }

        // Renderers registered with ExportRenderer, by the element type they render.
        static Dictionary<Type, Type> Exported()
        {
            if (exported != null)
                return exported;
            exported = new Dictionary<Type, Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var attribute in assembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(Xamarin.Forms.ExportRendererAttribute)))
                    exported[(Type)attribute.ConstructorArguments[0].Value] = (Type)attribute.ConstructorArguments[1].Value;
            return exported;
        }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    using global::Android.Gms.Maps;
    using Xamarin.Forms.Platform.Android;

    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        public MapRenderer(Context context) : base(context) { }

        protected GoogleMap NativeMap { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            if (Control == null)
                SetNativeControl(new MapView(Context));
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            NativeMap = map;
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
        {
            OnMapReady(googleMap);
        }
    }
}
