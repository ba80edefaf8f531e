using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    /// <summary>
    /// Layout description class which is needed to initilize charts layout.
    /// According to the layout type it contains specific information to load layout correctly.
    /// </summary>
    [DataContract]
    internal class LayoutDescription
    {
        /// <summary>
        /// Takes the given layout model as is; a null argument is stored without a check and later
        /// returned as null from SimpleLayout.
        /// </summary>
        public LayoutDescription(SimpleLayoutModel simpleLayout)
        {
            this.simpleLayout = simpleLayout;
        }

        public SimpleLayoutModel SimpleLayout
        {
            get { return simpleLayout; }
        }

        /// <summary>
        /// The explicit member name fixes the serialized key, so renaming the field does not change
        /// stored data.
        /// </summary>
        [DataMember(Name = "SimpleLayout")]
        SimpleLayoutModel simpleLayout;
    }

    [DataContract]
    internal class SimpleLayoutModel
    {
        /// <summary>
        /// The caller's list is wrapped, not copied, so later changes to that list still show
        /// through ChartIdList; a null list throws here.
        /// </summary>
        public SimpleLayoutModel(List<System.Guid> chartIdList)
        {
            // protect against mutating oustide objects
            this.chartIdList = chartIdList.AsReadOnly();
        }

        public ReadOnlyCollection<System.Guid> ChartIdList
        {
            get { return chartIdList; }
        }

        /// <summary>
        /// The initializer gives an empty list to instances built through this constructor's field
        /// defaults; data contract deserialization skips field initializers, so a missing member
        /// leaves it null.
        /// </summary>
        [DataMember(Name = "ChartIdList")]
        ReadOnlyCollection<System.Guid> chartIdList = new List<System.Guid>().AsReadOnly();
    }
}
