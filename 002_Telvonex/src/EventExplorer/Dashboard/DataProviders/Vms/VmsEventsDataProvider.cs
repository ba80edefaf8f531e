/*
 * Turns the event lines delivered by the VmsAlarmClientDataProvider base into dashboard rows
 * holding the event's type, name and message, each stamped with the event's Timestamp. Alarm lines
 * are ignored because that overload of AddNewRow is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Proxy.Alarm;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Vms
{
	internal class VmsEventsDataProvider : VmsAlarmClientDataProvider
	{
		#region "EventLine" constants

		/// <summary>
		/// These keys differ from the alarm provider's, for example event-name against alarm-name,
		/// so the two providers never share a column key.
		/// </summary>
		[Localizable(false)]
		private const string TypeKey = "event-type";

		[Localizable(false)]
		private const string NameKey = "event-name";

		[Localizable(false)]
		private const string MessageKey = "event-message";

		#endregion "EventLine" constants

		/// <summary>
		/// Runs in event mode, so the event lines of every source are listed.
		/// </summary>
		public VmsEventsDataProvider()
			: base(new Guid("A3525509-427C-4D53-8471-724367327F2A"),
				   Resources.DataProviderVmsEventsName,
				   new List<ColumnDefinition> { EventTypeColumn, EventNameColumn, EventMessageColumn },
				   isEventMode: true)
		{
		}

		#region "EventLine" columns

		/// <summary>
		/// Each access builds a fresh definition from the fixed key and a localized header.
		/// </summary>
		public static ColumnDefinition EventTypeColumn => new ColumnDefinition(TypeKey, typeof(string), Resources.DataProviderVmsEventsColumnType);

		public static ColumnDefinition EventNameColumn => new ColumnDefinition(NameKey, typeof(string), Resources.DataProviderVmsEventsColumnName);

		public static ColumnDefinition EventMessageColumn => new ColumnDefinition(MessageKey, typeof(string), Resources.DataProviderVmsEventsColumnMessage);

		#endregion "EventLine" columns

		#region VmsAlarmClientDataProvider implementation

		/// <summary>
		/// Left empty so alarm lines add no rows here.
		/// </summary>
		protected override void AddNewRow(AlarmLine alarmLine, IDataSource source) {
		}

		/// <summary>
		/// All three cells are strings copied from the event line as they are.
		/// </summary>
		protected override void AddNewRow(EventLine eventLine, IDataSource source) {
			AddNewRow(eventLine.Timestamp, source, new List<RowCellValue> {
				new RowCellValue(EventTypeColumn, eventLine.Type),
				new RowCellValue(EventNameColumn, eventLine.Name),
				new RowCellValue(EventMessageColumn, eventLine.Message)
			});
		}

		#endregion VmsAlarmClientDataProvider implementation
	}
}
