using System.Threading.Tasks;

namespace Telvonex.ApplicationTracking
{
    internal static class TaskTrackExtensions
    {
        /// <summary>
        /// Reports a fault of a task that is not awaited. Returns the continuation.
        /// </summary>
        public static Task Track(this Task task, ITracker tracker, string description)
        {
            return task.ContinueWith(t => tracker.TrackError(description == null ? "Task failed" : $"Task failed: {description}", t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
