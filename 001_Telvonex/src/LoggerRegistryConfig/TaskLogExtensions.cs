using System.Threading.Tasks;

namespace Telvonex.LoggerRegistryConfig
{
    internal static class TaskLogExtensions
    {
        /// <summary>
        /// Logs the exception of a task that faults; a fire-and-forget task is otherwise unobserved.
        /// </summary>
        public static void LogError(this Task task, string message)
        {
            task.ContinueWith(t => Log.Error(message ?? "Task failed", t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
