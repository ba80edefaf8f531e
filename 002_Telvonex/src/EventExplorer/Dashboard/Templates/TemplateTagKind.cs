namespace Telvonex.EventExplorer.Dashboard.Templates
{
    /// <summary>
    /// Indicates what kind of template is represented. If a template represents a Data visualization, we have small set
    /// of data fields that may be search over. If the template represents a Visual visualization, we need to limit the
    /// search by ignoring the all the fields. 
    /// </summary>
    public enum TemplateTagKind
    {
        /// <summary>
        /// This is only used indicate that something is wrong.
        /// </summary>
        None,
        
        /// <summary>
        /// <para>
        /// If a template represents a Visual visualization, we may exclude it when searching for visualizations from the
        /// data provider selelected.
        /// For example, a categorical chart may be a data summary of a box whisker plot.
        /// </para>
        /// <para>
        /// This should be flagged onto a chart template recognized as a representing a visual data summary.
        /// </para>
        /// </summary>
        Visual,

        /// <summary>
        /// <para>
        /// Recognized as a Data visualization, since you can build it dynamically from a smaller set of
        /// sub-transformations.
        /// This does not mean that it is the best choice for how something should be visualized, but in fact just means
        /// that is a fallback, e.g. an event number chart naturally lead into a categorical time series, but let's say
        /// we join a dataset to our search result which enables us to build a box whisker plot over the numeric data.
        /// </para>
        /// <para>
        /// This should be flagged onto a chart template recognized as a representing a pure visualization of data.
        /// </para>
        /// </summary>
        Data
    }
}
