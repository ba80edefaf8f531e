/*
 * Declares how plug-in code reports exceptions, errors and named events, each event able to carry
 * string properties and numeric metrics, and how it times an operation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Usage and error tracking of the plug-ins. Tracking is recorded locally only.
    /// </summary>
    internal interface ITracker
    {
        bool ThrowOnError { get; set; }

        void SetProperty(string key, string value);

        void TrackException(Exception ex, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);

        void TrackError(string message, Exception ex = null, string details = null);

        void TrackEvent(string name, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);

        void TrackEvent(string name, string key, string value);

        void TrackEvent(string name, string key, double value);

        /// <summary>
        /// Returns a running stopwatch that the caller later passes to StopMeasureOperation; the
        /// pair brackets one timed operation.
        /// </summary>
        Stopwatch StartMeasureOperation(string name);

        void StopMeasureOperation(Stopwatch operation);
    }
}
