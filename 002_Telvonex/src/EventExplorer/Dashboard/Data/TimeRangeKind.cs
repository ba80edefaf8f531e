namespace Telvonex.EventExplorer.Dashboard.Data
{
    /// <summary>
    /// Defines the possible time range options to choose from.
    /// </summary>
    internal enum TimeRangeKind
    {
        /// <summary>
        /// Values are not in time order; new members were added at the end.
        /// </summary>
        None,
        Hours2,
        Hours6,
        Hours12,
        Hours24,
        Today,
        Yesterday,
        Week,
        Month,
        Absolute,
        Hours1,
        ThisWeek,
        LastWeek
    }
}
