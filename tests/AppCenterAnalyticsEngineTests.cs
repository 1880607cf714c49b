/*
 * Checks what the engine logs and what the App Center stub prints by redirecting standard output
 * into a buffer. xUnit builds a new instance per test, so each starts the engine afresh and waits
 * for its enabling line; Output drains the buffer until a marker appears or five seconds pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Loader;
using System.Threading;
using IXRIRIX.Common.Analytics;
using Xunit;

namespace IXRIRIX.Analytics.AppCenter.Tests
{
    // One class: its tests share standard output one at a time.
    public class AppCenterAnalyticsEngineTests
    {
        readonly StringWriter _output = new StringWriter();
        readonly IAnalyticsEngine _engine = new AppCenterAnalyticsEngine("secret");

        public AppCenterAnalyticsEngineTests()
        {
            Console.SetOut(_output);
            // The dictionary is static and keeps values from earlier tests.
            Analyst.DefaultProps.Clear();
            _engine.Start();
            Output("Enabling AppCenter... Done");
        }

        /// <summary>
        /// Drained text accumulates across polls, so a marker split between two drains is still
        /// found; the empty default matches on the first poll.
        /// </summary>
        string Output(string waitFor = "")
        {
            var text = "";
            SpinWait.SpinUntil(() =>
            {
                lock (Console.Out)
                {
                    text += _output.ToString();
                    _output.GetStringBuilder().Clear();
                }
                return text.Contains(waitFor);
            }, 5000);
            return text;
        }

        [Fact]
        public void StopTurnsSendingOffAndStartTurnsItBackOn()
        {
            _engine.Stop();
            // Waits for the completion line before tracking, since disabling may still be under
            // way after Stop returns.
            Output("Disabling AppCenter... Done");
            _engine.TrackEvent("WhileStopped");
            Assert.DoesNotContain("[AppCenter]", Output());

            _engine.Start();
            Output("Enabling AppCenter... Done");
            _engine.TrackEvent("Restarted");
            Assert.Contains("[AppCenter] event Restarted", Output());
        }

        [Fact]
        public void TrackEventSendsAndLogsPropsMergedOverDefaults()
        {
            Analyst.DefaultProps["app"] = "tests";
            Analyst.DefaultProps["screen"] = "default";
            _engine.TrackEvent("Opened", new Dictionary<string, string> { ["screen"] = "home" });
            var output = Output();
            // Defaults app=tests and screen=default, merged with screen=home, give app=tests;
            // screen=home.
            Assert.Contains("[ANALYTICS] Opened , Payload: [app=tests; screen=home]", output);
            Assert.Contains("properties: app=tests; screen=home", output);
        }

        [Fact]
        public void TrackCrashSendsTheErrorWithTheUserSet()
        {
            _engine.SetUser("ann");
            _engine.TrackCrash(new InvalidOperationException("boom"), new Dictionary<string, string> { ["step"] = "save" });
            var output = Output();
            // The engine's line carries only the message; the stub's adds the type name and the
            // user set above.
            Assert.Contains("[ANALYTICS] boom , Payload: [step=save]", output);
            Assert.Contains("[AppCenter] handledError InvalidOperationException: boom | user: ann |", output);
        }

        [Fact]
        public void EventsAreDroppedSilentlyUntilAppCenterIsConfigured()
        {
            // A fresh load of the library and stand-in: App Center is unconfigured whatever ran before.
            var context = new AssemblyLoadContext(null);
            // Loaded first so the engine copy's reference to the stub binds to this fresh copy.
            context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "AppCenter.dll"));
            var type = context.LoadFromAssemblyPath(typeof(AppCenterAnalyticsEngine).Assembly.Location)
                .GetType(typeof(AppCenterAnalyticsEngine).FullName);
            // The stub's Start returns early on an empty secret and leaves Configured false.
            dynamic engine = Activator.CreateInstance(type, "");
            engine.TrackEvent("BeforeStart", null);
            engine.Start();
            engine.TrackEvent("AfterStart", null);
            var output = Output();
            Assert.DoesNotContain("[ANALYTICS]", output);
            Assert.DoesNotContain("[AppCenter]", output);
        }
    }
}
