/*
 * Event-argument types report a finished operation (with an optional exception), a data error
 * message, or whether new data is live, while TimeInfo pairs a collection of UTC time ranges with
 * a flag saying whether they reach the present.
 */
using System;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard
{
	internal class CompleteEventArgs : EventArgs
	{
		public CompleteEventArgs(Exception exception = null)
		{
			Exception = exception;
		}

		public Exception Exception { get; }
		/// <summary>
		/// A completion with no exception counts as success.
		/// </summary>
		public bool IsError => Exception != null;
	}

	internal class DataErrorEventArgs : EventArgs
	{
		public DataErrorEventArgs(string error)
		{
			Error = error;
		}

		public string Error { get; }
	}

	internal class NewDataEventArgs : EventArgs
	{
		public NewDataEventArgs(bool isLive)
		{
			IsLive = isLive;
		}

		public bool IsLive { get; }
	}

	internal class TimeInfo
	{
		public TimeInfo(TimeRangeCollection timeRanges, bool includesNow)
		{
			// The UTC check is skipped for an empty collection, which lets Empty be built; any
			// non-empty, non-UTC collection throws.
			if (!timeRanges.IsEmpty && timeRanges.Kind != DateTimeKind.Utc)
				throw new ArgumentException("Times must be of UTC kind");

			TimeRanges = timeRanges;
			IncludesNow = includesNow;
		}

		public static TimeInfo Empty => new TimeInfo(new TimeRangeCollection(), false);
		public TimeRangeCollection TimeRanges { get; }
		public bool IncludesNow { get; }
	}
}
