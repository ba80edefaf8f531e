/*
 * Wraps a shared usage tracker from TrackerFactory and configures it from registry settings. Init
 * picks a tracking id by domain and passes the collection switch, installation id, executing
 * assembly and system proxy to the factory. It then refreshes Instance and attaches the release
 * type and version properties. The TrackTaskResult overloads report a finished task's fault, or a
 * failing follow-up action, to that tracker. FindModel extracts a model token from a camera name.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Tracking
{
    [Localizable(false)]
    internal class Tracker
    {
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        public static void Init(string prefix, bool throwOnError = true)
        {
            // The domain name picks between two tracking ids: names starting with "TELVONEX" or
            // equal to "EXAMPLEDOMAIN" get the internal one.
            var trackingId = (Environment.UserDomainName.StartsWith("TELVONEX")
                || Environment.UserDomainName == "EXAMPLEDOMAIN")
                ? "<INTERNAL_TRACKING_ID>" : "<TRACKING_ID>";

            TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;
            TrackerFactory.Init(trackingId, prefix, Settings.InstallationId, System.Reflection.Assembly.GetExecutingAssembly(), System.Net.WebRequest.GetSystemWebProxy());

            // Re-read after TrackerFactory.Init so that Instance refers to what the factory holds
            // once initialised, not the value captured at type load.
            Instance = TrackerFactory.Instance;
            Instance.SetProperty("ReleaseType", Settings.ReleaseType);
            // When no CurrentVersion is stored, this sets the property to null.
            Instance.SetProperty("OptimizerVersion", Settings.CurrentVersion?.ToString());
        }

        public static void TrackTaskResult(Task task, string description = null, Action postAction = null)
        {
            // For the description "sync", messages read "Task failed: sync"; with no description
            // they end at "Task failed".
            description = description != null ? $": {description}" : string.Empty;

            // A cancelled task is not faulted, so postAction still runs for it.
            if (task.IsFaulted)
            {
                // Only the first inner exception of the task's AggregateException is reported.
                Instance.TrackError($"Task failed{description}", task.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    postAction();
                }
                catch (Exception exc)
                {
                    Instance.TrackError($"Task post action failed{description}", exc);
                }
            }
        }

        public static void TrackTaskResult<T>(Task<T> task, string description = null, Action<T> postAction = null)
        {
            description = description != null ? $": {description}" : string.Empty;

            if (task.IsFaulted)
            {
                Instance.TrackError($"Task failed{description}", task.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    // Reading Result blocks if the task has not finished. On a cancelled task it
                    // throws, and the catch below reports that as a post action failure.
                    postAction(task.Result);
                }
                catch (Exception exc)
                {
                    Instance.TrackError($"Task post action failed{description}", exc);
                }
            }
        }

        /// <summary>
        /// Captures the first non-whitespace run after "TELVONEX ", e.g. "TELVONEX Q1 Lobby" gives
        /// "Q1".
        /// </summary>
        private static System.Text.RegularExpressions.Regex modelRegex = new System.Text.RegularExpressions.Regex("TELVONEX ([^\\s]+)", System.Text.RegularExpressions.RegexOptions.Compiled);

        public static string FindModel(string cameraName)
        {
            // Regex.Match throws on a null camera name. A name with no "TELVONEX " followed by a
            // non-space character gives an empty string.
            var m = modelRegex.Match(cameraName);
            if (m.Success)
            {
                return m.Groups[1].Value;
            }

            return string.Empty;
        }

        private static void EnableThrowOnError()
        {
            Instance.ThrowOnError = true;
        }

    }
}
