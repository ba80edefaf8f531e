/*
 * Serializable time range, either a kind description alone or an Absolute range with a stored
 * start and end.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    [DataContract]
    internal class TimeRangeDescription
    {
        [DataMember(Name = "KindDescription")]
        private TimeRangeKindDescription kindDescription;

        /// <summary>
        /// IsRequired = false lets payloads without these members deserialize, leaving them null;
        /// the kind-only constructor also leaves them null.
        /// </summary>
        [DataMember(Name = "AbsoluteFrom", IsRequired = false)]
        private DateTime? absoluteFrom;

        [DataMember(Name = "AbsoluteTo", IsRequired = false)]
        private DateTime? absoluteTo;

        public TimeRangeDescription(TimeRangeKindDescription kindDescription)
        {
            this.kindDescription = kindDescription;
        }

        /// <summary>
        /// Records a concrete TimeRange as the Absolute kind, with its From and To copied into the
        /// nullable fields.
        /// </summary>
        public TimeRangeDescription(TimeRange timeRange)
        {
            this.kindDescription = new TimeRangeKindDescription(TimeRangeKind.Absolute);
            this.absoluteFrom = timeRange.From;
            this.absoluteTo = timeRange.To;
        }

        public TimeRangeDescription()
        {
        }

        public TimeRangeKindDescription KindDescription => this.kindDescription;

        public DateTime? AbsoluteFrom => this.absoluteFrom;

        public DateTime? AbsoluteTo => this.absoluteTo;
    }
}
