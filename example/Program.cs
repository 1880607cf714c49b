/*
 * Runs the engine through its life once: a default property, start, a user, one event and one
 * caught exception reported as a crash, then stop, and one event tracked after stopping.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIX.Analytics.AppCenter;
using IXRIRIX.Common.Analytics;

Analyst.DefaultProps["app"] = "example";
IAnalyticsEngine engine = new AppCenterAnalyticsEngine("example-app-secret");
engine.Start();
engine.SetUser("user-1");
engine.TrackEvent("Opened", new Dictionary<string, string> { ["screen"] = "home" });
try
{
    throw new InvalidOperationException("Saving failed");
}
catch (Exception e)
{
    engine.TrackCrash(e, new Dictionary<string, string> { ["screen"] = "editor" });
}
engine.Stop();
// Stop returns before disabling is done.
Thread.Sleep(500);
engine.TrackEvent("Closed");
