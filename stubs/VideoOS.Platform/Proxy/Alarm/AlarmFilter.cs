// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Proxy.Alarm
{
    public class AlarmFilter
    {
        public Condition[] Conditions { get; set; }

        public OrderBy[] Orders { get; set; }
    }

    public class EventFilter
    {
        public Condition[] Conditions { get; set; }

        public OrderBy[] Orders { get; set; }
    }

    /// <summary>
    /// Keeps the lines whose Target compares to Value (a DateTime) as Operator says.
    /// </summary>
    public class Condition
    {
        public Target Target { get; set; }

        public Operator Operator { get; set; }

        public object Value { get; set; }
    }

    public class OrderBy
    {
        public Target Target { get; set; }

        public Order Order { get; set; }
    }

    public enum Target
    {
        Timestamp
    }

    public enum Operator
    {
        GreaterThanOrEqual,
        LessThanOrEqual
    }

    public enum Order
    {
        Ascending
    }
}
