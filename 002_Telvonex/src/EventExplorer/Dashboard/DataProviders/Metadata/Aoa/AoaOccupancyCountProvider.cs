/*
 * Turns each matched occupancy-counter event into table rows, one row per object class whose count
 * property is present and parses as an integer. The base class finds and dispatches the events,
 * and this class supplies the key-to-class map, the provider id, the display name and the two
 * columns.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa
{
    internal class AoaOccupancyCountProvider : AoaScenarioBaseDataProvider
    {
        // The metadataPropertyMap maps AOA event keys to object classes.
        // In the event topics of the AOA occupancy counter
        // (i.e. EventTopic "tnsaxis:CameraApplicationPlatform/ObjectAnalytics/*/OccupancyCounter*/ Count")
        // the counts for object classes are encoded as properties with keys shown below.
        [Localizable(false)]
        private readonly List<(string PropKey, ObjectClassType ObjectClass)> metadataPropertyMap =
            new List<(string, ObjectClassType)>()
            {
                ("human", ObjectClassType.Human),
                ("vehicle", ObjectClassType.Vehicle),
                ("otherVehicle", ObjectClassType.Vehicle),
                ("car", ObjectClassType.Car),
                ("truck", ObjectClassType.Truck),
                ("bus", ObjectClassType.Bus),
                ("bike", ObjectClassType.Bike),
            };

        /// <summary>
        /// The Guid is this provider's fixed id. The columns come from base static properties that
        /// build a new instance on every access.
        /// </summary>
        public AoaOccupancyCountProvider() : base(
            new Guid("41F46787-4502-4722-BA03-1FEA05B0ACF9"),
            Resources.DataProviderAoaOccupancyCountersName,
            new List<ColumnDefinition>()
            {
                ObjectCountColumn,
                ObjectTypeColumn
            })
        {
        }

        protected override void AddRowsFromEvent(IDataSource dataSource, AoaScenarioDescription description,
            MatchEventArgs e, bool isLive)
        {
            // Rows are added in map order. An event with human=3 and car=1 yields a Human row with
            // 3 and then a Car row with 1. Both "vehicle" and "otherVehicle" map to Vehicle, so an
            // event carrying both keys gives two Vehicle rows with the same timestamp.
            foreach (var map in metadataPropertyMap)
            {
                // An absent or non-integer property skips that class; no zero row is written for
                // it.
                if (!TryGetObjectCountFromEvent(e, map.PropKey, out int count))
                {
                    continue;
                }

                string objectName = ObjectClassTypeDescription.AsDisplayString(map.ObjectClass);

                // The count is cast to double because the count column is declared as
                // typeof(double).
                AddNewRow(e.Timestamp, dataSource, new List<RowCellValue>()
                {
                    new RowCellValue(ObjectTypeColumn, objectName),
                    new RowCellValue(ObjectCountColumn, (double)count),
                });
            }
        }
    }
}
