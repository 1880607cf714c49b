// Stand-in for the App Center SDK, which NuGet here does not serve: it keeps the SDK's state and
// writes each log on standard output in place of sending it. Only the members the engine calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static volatile bool _enabled;
        static string _userId;
        static Type[] _services = new Type[0];

        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            if (Configured || string.IsNullOrEmpty(appSecret))
                return;
            _services = services;
            _enabled = true;
            Configured = true;
        }

        /// <summary>
        /// The task here is already complete; the SDK's task completes only once the change has
        /// been applied.
        /// </summary>
        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        public static void SetUserId(string userId)
        {
            _userId = userId;
        }

        internal static void Send(Type service, string kind, string name, IDictionary<string, string> properties)
        {
            if (Configured && _enabled && _services.Contains(service))
                Console.WriteLine($"[AppCenter] {kind} {name} | user: {_userId} | properties: "
                    + string.Join("; ", properties.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Properties pass unchecked here, whereas App Center keeps at most 20 properties and
        /// truncates keys and values beyond 125 characters.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties)
        {
            AppCenter.Send(typeof(Analytics), "event", name, properties);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties)
        {
            AppCenter.Send(typeof(Crashes), "handledError", exception.GetType().Name + ": " + exception.Message, properties);
        }
    }
}
