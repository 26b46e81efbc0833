// Stand-in for the phone and its Forms platform, not a real device: platform services, Application.Properties
// kept in a file, alerts printed and answered with their accept button. Screen.cs shows the pages as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    public static class Host
    {
        /// <summary>Where alerts and screens are written; tests read what Screen.Command returns instead.</summary>
        public static TextWriter Out = Console.Out;

        internal static readonly StringBuilder Alerts = new StringBuilder();
        static string propertiesFile;
        static bool subscribed;

        /// <summary>Sets the platform up for the program and the tests alike; properties live in propertiesFile.</summary>
        public static void Init(string propertiesFile)
        {
            Host.propertiesFile = propertiesFile;
            Xamarin.Forms.Device.PlatformServices = new PlatformServices();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile());
            if (!subscribed)
            {
                subscribed = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, alert) =>
                {
                    string line = "ALERTE " + alert.Title + " : " + alert.Message;
                    Alerts.AppendLine(line);
                    Out.WriteLine(line);
                    // Every alert is answered at once, true when it has an accept button and false
                    // otherwise; on a device, the alert waits for the user's tap.
                    alert.SetResult(alert.Accept != null);
                });
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PropertiesFile : IDeserializer
        {
            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                var properties = new Dictionary<string, object>();
                if (File.Exists(propertiesFile))
                    foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(propertiesFile)))
                        properties[p.Key] = p.Value;
                return Task.FromResult<IDictionary<string, object>>(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                var text = new Dictionary<string, string>();
                foreach (var p in properties)
                    text[p.Key] = p.Value?.ToString();
                File.WriteAllText(propertiesFile, JsonSerializer.Serialize(text));
                return Task.CompletedTask;
            }
        }

        class Ticker : Xamarin.Forms.Internals.Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Xamarin.Forms.Device.Android;

            /// <summary>
            /// Runs the action at once on the calling thread, whereas Forms on Android posts it to
            /// the UI thread.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Xamarin.Forms.Internals.Ticker CreateTicker() => new Ticker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public Color GetNamedColor(string name) => Color.Default;
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() { }
            /// <summary>
            /// Throws in this stub, whereas Device.StartTimer keeps calling the callback while it
            /// returns true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        }
    }
}
