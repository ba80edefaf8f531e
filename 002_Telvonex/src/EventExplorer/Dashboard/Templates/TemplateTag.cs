/*
 * Defines the fixed set of tags used to label chart templates. Each tag is a Visual kind for the
 * chart's form, a Data kind for what the chart shows, or None. Each static property builds a new
 * instance from a resource string, and All gathers them by reflection and sorts them. Equality is
 * by value on name and kind, so tags from separate reads or from All can be compared and used as
 * dictionary keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    internal class TemplateTag
    {
        /// <summary>
        /// The private constructor keeps the set of tags closed to the static properties below.
        /// </summary>
        private TemplateTag(string name, TemplateTagKind kind)
        {
            this.Name = name;
            this.Kind = kind;
        }

        /// <summary>
        /// Visual kind tags, for the form a chart takes.
        /// </summary>
        public static TemplateTag BarChart => new TemplateTag(Properties.Resources.TemplateTagBarChart, TemplateTagKind.Visual);

        public static TemplateTag Histogram => new TemplateTag(Properties.Resources.TemplateTagHistogram, TemplateTagKind.Visual);

        public static TemplateTag PieChart => new TemplateTag(Properties.Resources.TemplateTagPie, TemplateTagKind.Visual);

        public static TemplateTag LineChart => new TemplateTag(Properties.Resources.TemplateTagLine, TemplateTagKind.Visual);

        public static TemplateTag AreaChart => new TemplateTag(Properties.Resources.TemplateTagArea, TemplateTagKind.Visual);

        public static TemplateTag BigNumberChart => new TemplateTag(Properties.Resources.TemplateTagBigNumber, TemplateTagKind.Visual);

        public static TemplateTag TableChart => new TemplateTag(Properties.Resources.TemplateTagTable, TemplateTagKind.Visual);

        public static TemplateTag ListChart => new TemplateTag(Properties.Resources.TemplateTagList, TemplateTagKind.Visual);

        /// <summary>
        /// Data kind tags, for the kind of data a chart shows.
        /// </summary>
        public static TemplateTag TelvonexSceneMetadata => new TemplateTag(Properties.Resources.TemplateTagSceneMetadata, TemplateTagKind.Data);

        public static TemplateTag Vehicles => new TemplateTag(Properties.Resources.TemplateTagVehicles, TemplateTagKind.Data);

        public static TemplateTag Speed => new TemplateTag(Properties.Resources.TemplateTagSpeed, TemplateTagKind.Data);

        public static TemplateTag Aoa => new TemplateTag(Properties.Resources.TemplateTagAoa, TemplateTagKind.Data);

        public static TemplateTag CrosslineCounting => new TemplateTag(Properties.Resources.TemplateTagCrossline, TemplateTagKind.Data);

        public static TemplateTag Occupancy => new TemplateTag(Properties.Resources.TemplateTagOccupancy, TemplateTagKind.Data);

        public static TemplateTag RadarFusion => new TemplateTag(Properties.Resources.TemplateTagRadar, TemplateTagKind.Data);

        public static TemplateTag Vms => new TemplateTag(Properties.Resources.TemplateTagVms, TemplateTagKind.Data);

        public static TemplateTag DeviceInfo => new TemplateTag(Properties.Resources.TemplateTagDeviceInfo, TemplateTagKind.Data);

        public static TemplateTag AirQuality => new TemplateTag(Properties.Resources.TemplateTagAirQ, TemplateTagKind.Data);

        public static TemplateTag ImageHealth => new TemplateTag(Properties.Resources.TemplateTagImageHealth, TemplateTagKind.Data);

        public static TemplateTag UserSpecific => new TemplateTag(Properties.Resources.TemplateTagUser, TemplateTagKind.None);

        /// <summary>
        /// Picks every public static property typed TemplateTag, so All itself is left out and a
        /// newly added tag property joins the list without further changes. The list is sorted by
        /// Kind descending, then by the resource names, so the order within a kind follows the
        /// names in the current language. Each call builds a new list of new instances.
        /// </summary>
        public static IList<TemplateTag> All => typeof(TemplateTag).GetProperties(BindingFlags.Public | BindingFlags.Static)
                   .Where(f => f.PropertyType == typeof(TemplateTag))
                   .Select(f => (TemplateTag)f.GetValue(null))
                   .OrderByDescending(t => t.Kind).ThenBy(t => t.Name)
                   .ToList();

        public string Name { get; }

        public TemplateTagKind Kind { get; }

        /// <summary>
        /// Value equality on Name and Kind, so two tags whose resource strings match and whose kind
        /// is the same count as the same tag.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TemplateTag t &&
                   this.Name == t.Name &&
                   this.Kind == t.Kind;
        }

        public override int GetHashCode()
        {
            // Built only from Name and Kind, the same members Equals compares, so equal tags
            // always hash alike.
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(this.Name) + (13 * this.Kind.GetHashCode());
        }
    }
}
