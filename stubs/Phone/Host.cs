// The phone stand-in (stands in for the phone that hosts the app): the host's set-up. Forms without a platform,
// pt-BR, the club API address, the mail accounts' passwords (contas-email.json), trust in the stand-ins'
// certificate, a main-thread queue and waiting until settled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone;
public static partial class Host
{
    /// <summary>
    /// Hosts the app on the console without a device: Start sets the culture, platform services,
    /// mail passwords and trust in the stub certificate once. Launch, Stop and each command then
    /// run on the caller's thread with Main as context, and Settle pumps whatever was posted until
    /// idle. Appearing and Disappearing are sent by comparing the pages shown before and after, not
    /// as a device's renderers would send them.
    /// </summary>
    static readonly BlockingCollection<(SendOrPostCallback, object)> Queue = new();
    static readonly Main Context = new();
    static List<Page> _shown = new();
    static int _http, _pending, _main;
    static bool _started;
    /// <summary>Application.Properties file; the one certificate trusted beyond the system's; the app asked to quit.</summary>
    public static string StatePath, CertPath;
    public static bool Quitting;

    /// <summary>Sets the host up once; a later call only sets the API address, when given.</summary>
    public static void Start(string apiUrl = null)
    {
        lock (Queue)
        {
            if (!_started) Init();
            if (apiUrl != null || !_started) DorroLix.App.URLBaseGeral = (apiUrl ?? Environment.GetEnvironmentVariable("CLUB_API") ?? "http://127.0.0.1:5080/api/").TrimEnd('/') + "/";
            _started = true;
        }
    }

    static void Init()
    {
        var br = CultureInfo.GetCultureInfo("pt-BR");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = br;
        _main = Environment.CurrentManagedThreadId;
        var s = new Services();
        Device.PlatformServices = s;
        Device.Info = s;
        Device.SetIdiom(TargetIdiom.Phone);
        Device.SetFlags(Array.Empty<string>());
        DependencyService.RegisterSingleton<ISystemResourcesProvider>(s);
        DependencyService.RegisterSingleton<IDeserializer>(s);
        StatePath = Environment.GetEnvironmentVariable("PHONE_STATE") ?? Path.Combine(AppContext.BaseDirectory, "phone-properties.json");
        foreach (var (conta, senha) in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "contas-email.json"))))
            DorroLix.App.SenhasEmail[conta] = senha;
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); CertPath == null && d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "stubs"))) CertPath = Path.Combine(d.FullName, "stubs", "ClubServer", "stub-cert.cer");
        ServicePointManager.ServerCertificateValidationCallback = (_, cert, _, errors) => errors == System.Net.Security.SslPolicyErrors.None
            || cert != null && File.Exists(CertPath) && File.ReadAllBytes(CertPath).AsSpan().SequenceEqual(cert.GetRawCertData());
        DiagnosticListener.AllListeners.Subscribe(new Obs<DiagnosticListener>(l =>
        {
            if (l.Name == "HttpHandlerDiagnosticListener")
                l.Subscribe(new Obs<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key.EndsWith("Out.Start")) Interlocked.Increment(ref _http);
                    else if (e.Key.EndsWith("Out.Stop")) Interlocked.Decrement(ref _http);
                }), (n, _, _) => n.StartsWith("System.Net.Http.HttpRequestOut"));
        }));
    }

    /// <summary>Starts the app as the phone does (new App(), OnStart) and returns its first screen.</summary>
    public static string Launch()
    {
        Start();
        OnMain(() => { new DorroLix.App(); Application.Current.SendStart(); });
        Settle();
        return Render();
    }

    /// <summary>Puts the app to sleep (it saves its properties).</summary>
    public static void Stop()
    {
        if (Application.Current == null) return;
        OnMain(Application.Current.SendSleep);
        Settle();
    }

    /// <summary>Runs on the main thread (the caller's, with the phone's queue); an error is printed.</summary>
    static void OnMain(Action a)
    {
        var old = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(Context);
        _main = Environment.CurrentManagedThreadId;
        try { a(); }
        catch (Exception e) { Error(e); }
        finally { SynchronizationContext.SetSynchronizationContext(old); }
    }

    static void Error(Exception e)
    {
        while (e is TargetInvocationException or AggregateException or TypeInitializationException && e.InnerException != null) e = e.InnerException;
        Console.WriteLine($"erro: {e.GetType().Name}: {e.Message}");
    }

    /// <summary>Pumps the queue until it has been empty for 200 ms with no HTTP request nor async void under way
    /// (15 s at most), sending Appearing/Disappearing as pages come and go.</summary>
    public static void Settle()
    {
        Start();
        OnMain(() =>
        {
            var all = Stopwatch.StartNew();
            var idle = Stopwatch.StartNew();
            while (all.ElapsedMilliseconds < 15000)
                if (Queue.TryTake(out var w, 10))
                {
                    try { w.Item1(w.Item2); } catch (Exception e) { Error(e); }
                    idle.Restart();
                }
                else if (_http > 0 || _pending > 0) idle.Restart();
                else if (idle.ElapsedMilliseconds >= 200)
                {
                    if (!Appear()) break;
                    idle.Restart();
                }
        });
    }

    /// <summary>The pages on screen: top modal (or MainPage), its flyout, detail and current pages.</summary>
    static void Shown(Page p, List<Page> l)
    {
        if (p == null) return;
        l.Add(p);
        if (p is FlyoutPage f) { Shown(f.Flyout, l); Shown(f.Detail, l); }
        else if (p is NavigationPage n) Shown(n.CurrentPage, l);
    }

    static Page Root => Application.Current?.MainPage is Page m ? m.Navigation.ModalStack.LastOrDefault() ?? m : null;

    static bool Appear()
    {
        var now = new List<Page>();
        Shown(Root, now);
        var gone = _shown.Except(now).ToList();
        var come = now.Except(_shown).ToList();
        _shown = now;
        gone.ForEach(p => p.SendDisappearing());
        come.ForEach(p => p.SendAppearing());
        return gone.Count + come.Count > 0;
    }

    sealed class Main : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Queue.Add((d, state));
        public override void OperationStarted() => Interlocked.Increment(ref _pending);
        public override void OperationCompleted() => Interlocked.Decrement(ref _pending);
        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class Obs<T>(Action<T> next) : IObserver<T>
    {
        public void OnNext(T value) => next(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    sealed class Tick : Ticker
    {
        Timer _t;
        /// <summary>
        /// Frames are posted to the queue every 16 ms instead of coming from the device, so
        /// animations move only while Settle pumps.
        /// </summary>
        protected override void EnableTimer() => _t = new Timer(_ => Context.Post(_ => SendSignals(16), null), null, 16, 16);
        protected override void DisableTimer() => _t?.Dispose();
    }

    /// <summary>The platform: services, screen, system resources, Application.Properties, file store (in temp).</summary>
    sealed class Services : DeviceInfo, IPlatformServices, ISystemResourcesProvider, IDeserializer, IIsolatedStorageFile
    {
        /// <summary>
        /// A fixed 360 by 640 screen at scale 3, rather than one measured from a device.
        /// </summary>
        public override Size PixelScreenSize => new(1080, 1920);
        public override Size ScaledScreenSize => new(360, 640);
        public override double ScalingFactor => 3;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _main;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Context.Post(_ => action(), null);
        public Ticker CreateTicker() => new Tick();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Every named font size is 14 here, where Xamarin's platforms give each NamedSize its own
        /// value.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type type, bool old) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken ct) => await new System.Net.Http.HttpClient().GetStreamAsync(uri, ct);
        public IIsolatedStorageFile GetUserStoreForApplication() => this;
        static string P(string p) => Path.Combine(Path.GetTempPath(), "phone-store", p);
        static Task<T> R<T>(T v) => Task.FromResult(v);
        public Task CreateDirectoryAsync(string p) => R(Directory.CreateDirectory(P(p)));
        public Task<bool> GetDirectoryExistsAsync(string p) => R(Directory.Exists(P(p)));
        public Task<bool> GetFileExistsAsync(string p) => R(File.Exists(P(p)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string p) => R<DateTimeOffset>(File.GetLastWriteTimeUtc(P(p)));
        public Task<Stream> OpenFileAsync(string p, FileMode m, FileAccess a) => R<Stream>(File.Open(P(p), m, a));
        public Task<Stream> OpenFileAsync(string p, FileMode m, FileAccess a, FileShare s) => R<Stream>(File.Open(P(p), m, a, s));
        /// <summary>
        /// Prints the address instead of opening it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("abrir: " + uri);
        /// <summary>
        /// Only raises Quitting; nothing closes until Program's loop sees it.
        /// </summary>
        public void QuitApplication() => Quitting = true;
        /// <summary>
        /// An empty SizeRequest: no native view measures anything.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double width, double height) => new();
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer t = null;
            // The callback waits in the queue like any post, so it runs only while Settle pumps.
            t = new Timer(_ => Context.Post(_ => { if (callback()) t.Change(interval, Timeout.InfiniteTimeSpan); else t.Dispose(); }, null));
            t.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var d = new Dictionary<string, object>();
            if (File.Exists(StatePath))
                foreach (var (k, v) in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(StatePath)))
                    try { d[k] = Convert.ChangeType(v[1], Type.GetType(v[0]), Inv); } catch (Exception) { }
            return Task.FromResult<IDictionary<string, object>>(d);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(StatePath, JsonSerializer.Serialize(properties.Where(p => p.Value is IConvertible)
                .ToDictionary(p => p.Key, p => new[] { p.Value.GetType().FullName, Convert.ToString(p.Value, Inv) })));
            return Task.CompletedTask;
        }
    }
}
