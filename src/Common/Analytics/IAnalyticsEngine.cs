/*
 * Declares an analytics backend's contract: start, stop, set the user, and track events or
 * exceptions with optional string properties.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Analytics
{
    public interface IAnalyticsEngine
    {
        void Start();

        void Stop();

        void SetUser(string user);

        void TrackEvent(string category, IDictionary<string, string> props = null);

        void TrackCrash(Exception e, IDictionary<string, string> props = null);
    }
}
