/*
 * Wraps the App Center SDK behind the analytics engine interface and logs each step. Start
 * launches the SDK once per instance with the Analytics and Crashes services. Start and Stop queue
 * enable and disable calls onto one shared task chain, so those calls run in the order they were
 * made. Event and crash tracking send only while the SDK reports itself configured, merge the
 * caller's properties with Analyst defaults, and log a summary line built by FormatForLogs.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Logging;
using _Analytics = Microsoft.AppCenter.Analytics.Analytics;


namespace IXRIRIX.Analytics.AppCenter
{
    public class AppCenterAnalyticsEngine : IAnalyticsEngine
    {
        /// <summary>
        /// Guards the SDK start, so a repeated Start only queues another enable.
        /// </summary>
        bool _isStarted = false;
        readonly string _appSecret;
        /// <summary>
        /// Tail of the enable/disable chain; it starts completed, so the first queued step runs at
        /// once.
        /// </summary>
        Task _enabling = Task.CompletedTask;

        public AppCenterAnalyticsEngine(
            string appSecret)
        {
            _appSecret = appSecret;
        }

        public void Start()
        {
            Logger.Trace();
            if (!_isStarted)
            {
                Logger.Debug("Starting AppCenter...");
                Microsoft.AppCenter.AppCenter.Start(_appSecret, new Type[] { typeof(_Analytics), typeof(Crashes) });
                _isStarted = true;
                Logger.Debug("Starting AppCenter... Done");
            }
            // ContinueWith without options also runs after a faulted step, so a failed enable does
            // not block a later disable. Unwrap makes the chain wait for SetEnabledAsync to finish
            // rather than for the lambda to reach its first await. The rethrow faults only this
            // link.
            _enabling = _enabling.ContinueWith(async _ =>
            {
                Logger.Debug("Enabling AppCenter...");
                try
                {
                    await Microsoft.AppCenter.AppCenter.SetEnabledAsync(true);
                    Logger.Debug("Enabling AppCenter... Done");
                }
                catch (Exception e)
                {
                    Logger.Warning($"Enabling AppCenter... Failed ({e.Message})");
                    throw;
                }
            }).Unwrap();
        }

        public void Stop()
        {
            Logger.Trace();
            // Queued behind any pending enable, so Start followed by Stop ends disabled.
            _enabling = _enabling.ContinueWith(async _ =>
            {
                Logger.Debug("Disabling AppCenter...");
                try
                {
                    await Microsoft.AppCenter.AppCenter.SetEnabledAsync(false);
                    Logger.Debug("Disabling AppCenter... Done");
                }
                catch (Exception e)
                {
                    Logger.Warning($"Disabling AppCenter... Failed ({e.Message})");
                    throw;
                }
            }).Unwrap();
        }

        public void SetUser(string user)
        {
            Logger.Trace();
            Microsoft.AppCenter.AppCenter.SetUserId(user);
        }

        public void TrackEvent(string category, IDictionary<string, string> props = null)
        {
            // When the SDK is not configured, for example before Start, the event is dropped
            // without merging or logging.
            if (Microsoft.AppCenter.AppCenter.Configured)
            {
                var mrgProps = Analyst.MergedWithDefaultProps(props);
                _Analytics.TrackEvent(category, mrgProps);
                Logger.Trace(FormatForLogs(category: category, props: mrgProps));
            }
        }

        public void TrackCrash(Exception e, IDictionary<string, string> props = null)
        {
            if (Microsoft.AppCenter.AppCenter.Configured)
            {
                var mrgProps = Analyst.MergedWithDefaultProps(props);
                Crashes.TrackError(e, mrgProps);
                Logger.Trace(FormatForLogs(ex: e, props: mrgProps));
            }
        }

        /// <summary>
        /// Category wins over the exception message. Example: category "Login" with props a=1, b=2
        /// gives "[ANALYTICS] Login , Payload: [a=1; b=2]".
        /// </summary>
        static string FormatForLogs(
            string category = null,
            Exception ex = null,
            IDictionary<string, string> props = null)
        {
            var sb = new StringBuilder("[ANALYTICS] ");

            if (category != null)
                sb.Append(category);
            else if (ex != null)
                sb.Append(ex.Message);

            if (props != null)
            {
                // Empty before the first pair and "; " afterwards, so separators fall only between
                // pairs.
                var preStr = "";
                sb.Append(" , Payload: [");
                foreach (var p in props)
                {
                    sb.Append(preStr);
                    sb.Append(p.Key + "=" + p.Value);
                    preStr = "; ";
                }
                sb.Append("]");
            }
            return sb.ToString();
        }

    }
}
