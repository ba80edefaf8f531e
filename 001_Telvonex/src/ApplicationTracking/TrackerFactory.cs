/*
 * Holds the process-wide tracker that callers reach through Instance. Until Init runs, Instance is
 * a disabled LocalTracker without a prefix. Init replaces it with one that reads Enabled once, so
 * Enabled has to be set before Init, and a later change does not affect the current instance.
 * LocalTracker sends exceptions and errors to Log.Error whatever its flag; Record, which every
 * Track method goes through, writes an Info line only when enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Builds the tracker. Whether or not usage data collection is enabled, nothing leaves the
    /// machine: enabled tracking writes its records to the local log, disabled tracking drops them.
    /// </summary>
    internal static class TrackerFactory
    {
        public static bool Enabled { get; set; }

        public static ITracker Instance { get; private set; } = new LocalTracker(false, null);

        public static void Init(string trackingId, string prefix, string installationId, Assembly assembly, IWebProxy proxy)
        {
            Instance = new LocalTracker(Enabled, prefix);
        }

        private class LocalTracker : ITracker
        {
            private readonly bool enabled;
            private readonly string prefix;

            public LocalTracker(bool enabled, string prefix)
            {
                this.enabled = enabled;
                this.prefix = prefix;
            }

            public bool ThrowOnError { get; set; }

            public void SetProperty(string key, string value)
            {
                // The local log records each event's own properties only.
            }

            public void TrackException(Exception ex, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
            {
                Log.Error(message ?? ex?.Message, ex);
                // The record name falls back to the exception's type name when no message is
                // given.
                Record("Exception", message ?? ex?.GetType().Name, properties, metrics);
            }

            public void TrackError(string message, Exception ex = null, string details = null)
            {
                // Details are appended after one space; the Record entry keeps the message alone.
                Log.Error(details == null ? message : message + " " + details, ex);
                Record("Error", message, null, null);
            }

            public void TrackEvent(string name, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) => Record("Event", name, properties, metrics);

            public void TrackEvent(string name, string key, string value) => TrackEvent(name, new Dictionary<string, string> { { key, value } });

            public void TrackEvent(string name, string key, double value) => TrackEvent(name, null, new Dictionary<string, double> { { key, value } });

            public Stopwatch StartMeasureOperation(string name) => Stopwatch.StartNew();

            /// <summary>
            /// Only stops the watch; a null watch is ignored and the elapsed time is left for the
            /// caller to read.
            /// </summary>
            public void StopMeasureOperation(Stopwatch operation) => operation?.Stop();

            private void Record(string kind, string name, IDictionary<string, string> properties, IDictionary<string, double> metrics)
            {
                if (!enabled)
                {
                    return;
                }

                // Properties come before metrics, each as key=value, with metrics in the current
                // culture's number format. Example: prefix "Opt.", name "Export", {Camera=3} and
                // {Ms=12.5} give "Tracking Event Opt.Export Camera=3, Ms=12.5".
                var values = (properties ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}")
                    .Concat((metrics ?? new Dictionary<string, double>()).Select(m => $"{m.Key}={m.Value}"));
                Log.Info($"Tracking {kind} {prefix}{name} {string.Join(", ", values)}");
            }
        }
    }
}
