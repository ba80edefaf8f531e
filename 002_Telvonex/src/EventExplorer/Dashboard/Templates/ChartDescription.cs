using System;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    [DataContract]
    internal class ChartDescription
    {
        public ChartDescription()
        {
            // Every instance starts with a fresh id, so a default-constructed description is never
            // Guid.Empty.
            id = Guid.NewGuid(); // default value
        }

        /// <summary>
        /// Copies every field except the id; the time range and data source objects are shared with
        /// the source, not duplicated.
        /// </summary>
        public ChartDescription(ChartDescription chartDescriptionToClone) // chart description clone with a new id
            : this(Guid.NewGuid(), chartDescriptionToClone.TemplateId, chartDescriptionToClone.FilterTemplateId, chartDescriptionToClone.Title,
                  chartDescriptionToClone.Subtitle, chartDescriptionToClone.InfoText, chartDescriptionToClone.Size, chartDescriptionToClone.TimeRanges,
                  chartDescriptionToClone.DataSourceCollection)
        {
        }

        public ChartDescription(Guid id = default(Guid), Guid templateId = default(Guid), Guid filterId = default(Guid),
            string customTitle = null, string subtitle = null, string customInfTip = null, ChartSizeDescription size = default(ChartSizeDescription),
            TimeRangeDescriptionCollection timeRanges = null, DataSourceCollection dataSourceCollection = null)
            : this()
        {
            // Guid.Empty means no id was given, so the fresh id from this() is kept instead.
            if (id != Guid.Empty)
            {
                this.id = id;
            }

            this.templateId = templateId;
            this.filterTemplateId = filterId;

            this.title = customTitle;
            this.subtitle = subtitle;
            this.infoText = customInfTip;

            this.size = size;

            this.timeRanges = timeRanges;

            this.dataSourceCollection = dataSourceCollection;
        }

        /// <summary>
        /// The unique Id of the chart.
        /// </summary>
        public Guid Id
        {
            get { return id; }
        }

        /// <summary>
        /// Id of the chart template the instance is based on.
        /// </summary>
        public Guid TemplateId
        {
            get { return templateId; }
        }

        /// <summary>
        /// Id of the filterOptions the chart instance is based on.
        /// </summary>
        public Guid FilterTemplateId
        {
            get { return filterTemplateId; }
        }

        /// <summary>
        /// The title of the chart.
        /// </summary>
        public string Title
        {
            get { return title; }
        }

        /// <summary>
        /// The subtitle of the chart.
        /// </summary>
        public string Subtitle
        {
            get { return subtitle; }
        }

        /// <summary>
        /// The info text of the chart.
        /// </summary>
        public string InfoText
        {
            get { return infoText; }
        }

        /// <summary>
        /// The size of the chart.
        /// </summary>
        public ChartSizeDescription Size
        {
            get { return size; }
        }

        /// <summary>
        /// The time ranges applied to impacted charts.
        /// </summary>
        public TimeRangeDescriptionCollection TimeRanges
        {
            get { return timeRanges; }
        }

        public DataSourceCollection DataSourceCollection
        {
            get { return dataSourceCollection; }
        }

        [DataMember(Name = "Id")]
        private Guid id;
        [DataMember(Name = "TemplateId")]
        private Guid templateId;
        [DataMember(Name = "FilterTemplateId")]
        private Guid filterTemplateId;

        [DataMember(Name = "Title")]
        private string title;
        /// <summary>
        /// The subtitle is stored under the key "Description"; changing this name would stop
        /// existing saved subtitles from loading.
        /// </summary>
        [DataMember(Name = "Description")]
        private string subtitle;
        [DataMember(Name = "InfoText")]
        private string infoText;
        [DataMember(Name = "Size")]
        private ChartSizeDescription size;
        [DataMember(Name = "TimeRanges")]
        private TimeRangeDescriptionCollection timeRanges;

        [DataMember(Name = "DataSourceCollection")]
        private DataSourceCollection dataSourceCollection;
    }
}
