// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Search.FilterConfigurations
{
    /// <summary>
    /// Says which edit control a filter wants, and how to set it up.
    /// </summary>
    public abstract class FilterConfigurationBase
    {
        public EditControlDisplayMode DisplayMode { get; set; }
    }

    public enum EditControlDisplayMode
    {
        Win7UI
    }

    /// <summary>
    /// A list to pick from: id and text of each entry.
    /// </summary>
    public class ListSelectionFilterConfiguration : FilterConfigurationBase
    {
        public IDictionary<Guid, string> Items { get; } = new Dictionary<Guid, string>();
    }

    public class RangeSliderFilterConfiguration : FilterConfigurationBase
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double StepSize { get; set; }
    }

    public class SliderFilterConfiguration : FilterConfigurationBase
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double StepSize { get; set; }
    }

    /// <summary>
    /// Regions drawn on the cameras' images.
    /// </summary>
    public class RegionSelectionFilterConfiguration : FilterConfigurationBase
    {
    }

    public class TextBoxFilterConfiguration : FilterConfigurationBase
    {
        public string Watermark { get; set; }
    }
}
