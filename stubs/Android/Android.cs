// Stand-in for the Android host (Mono.Android, support v4) and ZXing.Net.Mobile's scanner: only the members the app calls.
// What a person would see is printed; the camera sees a picture file, decoded by the real ZXing.Net.
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Webkit;
using ZXing;

namespace Android.Runtime
{
    public class ResourceDesignerAttribute(string fullName) : Attribute
    {
        public string FullName => fullName;
        public bool IsApplication { get; set; }
    }
}

namespace Android.Content
{
    public class Context
    {
        static readonly Dictionary<Type, Service> services = new();
        internal static readonly Queue<Action> Posted = new();
        // the app's Resource ids, found through its ResourceDesigner attribute, and its files
        internal static FieldInfo[] Ids(string kind) => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetCustomAttribute<Runtime.ResourceDesignerAttribute>() is { } d ? a.GetType(d.FullName + "+" + kind) : null).First(t => t != null).GetFields();
        internal static string Name(string kind, int id) => Ids(kind).First(f => (int)f.GetValue(null) == id).Name;
        internal static XElement Read(string path) => XElement.Load(Path.Combine(AppContext.BaseDirectory, path));
        public Resources Resources { get; } = new();
        public string PackageName => (string)Read("Properties/AndroidManifest.xml").Attribute("package");
        public string GetString(int resId) => Read("Resources/values/strings.xml").Elements().First(e => (string)e.Attribute("name") == Name("String", resId)).Value;
        public void StartActivity(Intent intent)
        {
            ((Activity)Activator.CreateInstance(intent.Type)).Start(intent);
            while (Posted.TryDequeue(out var action)) action();
        }
        public void StartService(Intent intent)
        {
            Console.WriteLine("service start: " + intent.Type.Name);
            if (!services.ContainsKey(intent.Type)) (services[intent.Type] = (Service)Activator.CreateInstance(intent.Type)).OnCreate();
        }
        public void StopService(Intent intent)
        {
            if (!services.Remove(intent.Type, out var service)) return;
            Console.WriteLine("service stop: " + intent.Type.Name);
            service.OnDestroy();
        }
    }

    public class Intent(Context packageContext, Type type)
    {
        readonly Dictionary<string, string> extras = new();
        public Type Type => type;
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.GetValueOrDefault(name);
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public int GetIdentifier(string name, string defType, string defPackage) =>
            (int?)Context.Ids(char.ToUpper(defType[0]) + defType[1..]).FirstOrDefault(f => f.Name == name)?.GetValue(null) ?? 0;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.OS
{
    public class Bundle { }
    public interface IBinder { }
}

namespace Android.App
{
    public class ActivityAttribute : Attribute { public string Label { get; set; } }
    public class ServiceAttribute : Attribute { }
    public class Application : Context { public static Context Context { get; } = new Application(); }

    public abstract class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public abstract IBinder OnBind(Intent intent);
    }

    public class Activity : Context
    {
        public static readonly List<Activity> Stack = new(); // the activities open now, the top last
        readonly Dictionary<int, View> views = new();
        bool finished;
        public Intent Intent { get; private set; }
        public Application Application => (Application)Application.Context;
        public ScreenOrientation RequestedOrientation { get; set; }
        internal void Start(Intent intent)
        {
            Intent = intent;
            Stack.Add(this);
            Console.WriteLine("start: " + GetType().Name);
            OnCreate(null);
            OnResume();
        }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public void RunOnUiThread(Action action) => action();
        public void Finish()
        {
            if (finished) return;
            finished = true;
            OnPause();
            OnDestroy();
            Stack.Remove(this);
            Console.WriteLine("finish: " + GetType().Name);
        }
        // a view for each element with an id, of the element's widget class or else a plain View
        public void SetContentView(int layoutResID)
        {
            foreach (var element in Read($"Resources/layout/{Name("Layout", layoutResID)}.axml").DescendantsAndSelf())
                if (element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android")) is { } id)
                    views[Resources.GetIdentifier(id.Value[5..], "id", null)] = (View)Activator.CreateInstance(Type.GetType("Android.Widget." + element.Name) ?? Type.GetType("Android.Webkit." + element.Name) ?? typeof(View), this);
        }
        public T FindViewById<T>(int id) where T : View => views.GetValueOrDefault(id) as T;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Info(string tag, string msg) => Console.WriteLine($"I/{tag}: {msg}");
    }
}

namespace Android.Views
{
    public class View(Context context)
    {
        public event EventHandler Click;
        public void Tap() => Click?.Invoke(this, EventArgs.Empty);
    }
}

namespace Android.Widget
{
    public class Button(Context context) : View(context) { }
    public class ImageView(Context context) : View(context) { }
    public class TextView(Context context) : View(context) { public string Text { get; set; } }
    public enum ToastLength { Short, Long }

    public class Toast(string text)
    {
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public void Show() => Console.WriteLine("toast: " + text);
    }
}

namespace Android.Webkit
{
    public interface IValueCallback { }
    public class WebViewClient { public virtual void OnPageFinished(WebView view, string url) { } }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public void SetSupportZoom(bool support) { }
    }

    public class WebView(Context context) : View(context)
    {
        WebViewClient client = new();
        public WebSettings Settings { get; } = new();
        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { }
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Console.WriteLine("js: " + script);
        public void LoadUrl(string url)
        {
            Console.WriteLine("load: " + url);
            Context.Posted.Enqueue(() => // once the caller has run, as on a device
            {
                if (url.StartsWith("file:///android_asset/") && !File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", url[22..])))
                    Console.WriteLine("error: page not found: " + url);
                client.OnPageFinished(this, url);
            });
        }
    }
}

namespace Android.Support.V4.App
{
    public class Fragment { }
    public class FragmentActivity : Activity { public FragmentManager SupportFragmentManager { get; } = new(); }
    public class FragmentManager { public FragmentTransaction BeginTransaction() => new(); }

    public class FragmentTransaction
    {
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => this;
        public int Commit() => 0;
    }
}

namespace Java.Lang
{
    public class Object { }
}

namespace ZXing.Mobile
{
    public class CameraResolution { public int Width { get; set; } public int Height { get; set; } }
    public class MobileBarcodeScanner { public static void Initialize(Application app) { } }

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
        public Func<List<CameraResolution>, CameraResolution> CameraResolutionSelector { get; set; }
    }

    public class ZXingScannerFragment : Android.Support.V4.App.Fragment
    {
        public static string Picture; // what the camera sees: a binary PGM file; null: the person cancels
        public void StartScanning(Action<Result> scanResultHandler, MobileBarcodeScanningOptions options)
        {
            if (Picture == null) { scanResultHandler(null); return; }
            var data = File.ReadAllBytes(Picture);
            var header = System.Text.Encoding.ASCII.GetString(data, 0, 20).Split(); // P5 WIDTH HEIGHT 255
            int width = int.Parse(header[1]), height = int.Parse(header[2]);
            options.CameraResolutionSelector([new CameraResolution { Width = width, Height = height }]);
            var reader = new BarcodeReaderGeneric { Options = { PossibleFormats = options.PossibleFormats } };
            scanResultHandler(reader.Decode(new RGBLuminanceSource(data[^(width * height)..], width, height, RGBLuminanceSource.BitmapFormat.Gray8)));
        }
        public void StopScanning() { }
    }
}
