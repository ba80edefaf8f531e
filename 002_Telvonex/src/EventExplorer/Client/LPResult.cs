/*
 * One license-plate search hit bound to a results grid. The id, metadata item and device name are
 * fixed at construction, while the plate, selection, time, direction and list memberships can
 * change and raise PropertyChanged. Lists, Owners and Comments are derived from ListInfo on each
 * read, so the ListInfo setter raises change events under those three names.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client
{
    internal class LPResult : INotifyPropertyChanged
    {        
        private string licensePlate;
        private bool selected;
        private System.DateTime timestampUtc;
        private Direction direction;
        private List<LpListInfo> listInfo;

        /// <summary>
        /// direction defaults to Unknown, which DirectionString shows as an empty string.
        /// </summary>
        public LPResult(long id, Item metadataItem, string deviceName, string licensePlate, System.DateTime timestampUtc, List<LpListInfo> listInfo, Direction direction = Direction.Unknown)
        {
            Id = id;
            MetadataItem = metadataItem;
            DeviceName = deviceName;
            LicensePlate = licensePlate;
            TimestampUtc = timestampUtc;
            ListInfo = listInfo;
            Direction = direction;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public long Id { get; }

        public Item MetadataItem { get; }

        public string DeviceName { get; }

        public string LicensePlate
        {
            get
            {
                return licensePlate;
            }

            set
            {
                licensePlate = value;
                NotifyPropertyChanged("LicensePlate");
            }
        }

        public bool Selected
        {
            get
            {
                return selected;
            }

            set
            {
                selected = value;
                NotifyPropertyChanged("Selected");
            }
        }

        public System.DateTime TimestampUtc
        {
            get
            {
                return timestampUtc;
            }

            set
            {
                timestampUtc = value;
                NotifyPropertyChanged("TimestampUtc");
            }
        }

        /// <summary>
        /// Hidden from property browsing, so bound grids show DirectionString and the derived list
        /// columns instead of the raw values.
        /// </summary>
        [Browsable(false)]
        public Direction Direction
        {
            get => direction;

            set
            {
                direction = value;
                NotifyPropertyChanged("Direction");
            }
        }

        [Browsable(false)]
        public List<LpListInfo> ListInfo
        {
            get
            {
                return listInfo;
            }

            set
            {
                listInfo = value;
                // No event carries the name "ListInfo" itself. Bindings on the three derived
                // strings refresh instead.
                NotifyPropertyChanged("Lists");
                NotifyPropertyChanged("Owners");
                NotifyPropertyChanged("Comments");
            }
        }

        public string DirectionString
        {
            get
            {
                switch (Direction)
                {
                    case Direction.In:
                        return Properties.Resources.LpDirectionIn;

                    case Direction.Out:
                        return Properties.Resources.LpDirectionOut;

                    // Unknown and any other value map to an empty string.
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// "-" appears when ListInfo is empty or every entry is Unspecified. Otherwise every entry
        /// is listed, Unspecified ones included: entries A and B become "A (typeA) | B (typeB)",
        /// each type in its display form.
        /// </summary>
        public string Lists =>
            ListInfo.Any(l => l.ListType != LicensePlateListType.Unspecified) ?
                string.Join(" | ", ListInfo.Select(l => l.ListName + " (" + LicensePlateListTypeDescription.AsDisplayString(l.ListType) + ")")) : "-";

        /// <summary>
        /// Empty owners are skipped and duplicates collapse in first-seen order: owners "x", "",
        /// "x", "y" give "x | y". With no owners the result is an empty string, not "-".
        /// </summary>
        public string Owners =>
            string.Join(" | ", ListInfo
                .Where(v => !string.IsNullOrEmpty(v.Owner))
                .Select(v => v.Owner)
                .Distinct());

        public string Comments =>
            string.Join(" | ", ListInfo
                .Where(v => !string.IsNullOrEmpty(v.Comment))
                .Select(v => v.Comment)
                .Distinct());

        /// <summary>
        /// The constructor's assignments also go through the setters, but no handler can be
        /// attached yet, so those events reach nobody.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
