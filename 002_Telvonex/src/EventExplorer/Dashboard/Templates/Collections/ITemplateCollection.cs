using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    /// <summary>
    /// Stores a number of chart templates in different ways, e.g. manually through source code or by utilizing file
    /// storage.
    /// </summary>
    internal interface ITemplateCollection
    {
        /// <summary>
        /// Retrieve all existing templates.
        /// </summary>
        /// <returns>A list of templates.</returns>
        IList<ChartTemplate> GetTemplates();
    }
}
