/*
 * Turns the alarm lines delivered by the VmsAlarmClientDataProvider base into dashboard rows that
 * hold the alarm's modified time, name, assignee, category, priority, state and location. Only the
 * alarm overload of AddNewRow produces rows; the event overload is empty, so event lines add
 * nothing here. Each row is placed at the alarm's Timestamp, while Modified is kept as a separate
 * DateTime cell, so the two times can differ.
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
	internal class VmsAlarmDataProvider : VmsAlarmClientDataProvider
	{
		#region "AlarmLine" constants

		/// <summary>
		/// Keys are fixed identifiers kept out of localization, while column headers come from
		/// resources.
		/// </summary>
		[Localizable(false)]
		private const string ModifiedKey = "modified";

		[Localizable(false)]
		private const string NameKey = "alarm-name";

		[Localizable(false)]
		private const string AssignedToKey = "assigned-to";

		[Localizable(false)]
		private const string CategoryKey = "category";

		[Localizable(false)]
		private const string PriorityKey = "priority";

		[Localizable(false)]
		private const string StateKey = "state";

		[Localizable(false)]
		private const string LocationKey = "location";

		#endregion "AlarmLine" constants

		/// <summary>
		/// This provider runs in alarm mode, unlike the events provider.
		/// </summary>
		public VmsAlarmDataProvider()
			: base(new Guid("E8ED8BF1-A2A3-4698-8824-A182CAD22434"),
				   Resources.DataProviderVmsAlarmName,
				   new List<ColumnDefinition> { ModifiedTimeColumn, AlarmNameColumn, AssignedToColumn, CategoryColumn, PriorityColumn, StateColumn, LocationColumn },
				   isEventMode: false)
		{
		}

		#region "State" values

		/// <summary>
		/// These state texts are plain English strings, not resources, and are public so other code
		/// can compare alarm states against the same values the state column lists as known.
		/// </summary>
		[Localizable(false)]
		public static string StateValueNew => "New";

		[Localizable(false)]
		public static string StateValueInProgress => "In progress";

		[Localizable(false)]
		public static string StateValueOnHold => "On hold";

		[Localizable(false)]
		public static string StateValueClosed => "Closed";

		#endregion "State" values

		#region "AlarmLine" columns

		/// <summary>
		/// This is the only column typed DateTime; all others hold strings.
		/// </summary>
		public static ColumnDefinition ModifiedTimeColumn => new ColumnDefinition(ModifiedKey, typeof(DateTime), Resources.DataProviderVmsAlarmColumnModified);

		public static ColumnDefinition AlarmNameColumn => new ColumnDefinition(NameKey, typeof(string), Resources.DataProviderVmsAlarmColumnName);

		public static ColumnDefinition AssignedToColumn => new ColumnDefinition(AssignedToKey, typeof(string), Resources.DataProviderVmsAlarmColumnAssignedTo);

		public static ColumnDefinition CategoryColumn => new ColumnDefinition(CategoryKey, typeof(string), Resources.DataProviderVmsAlarmColumnCategory);

		public static ColumnDefinition PriorityColumn => new ColumnDefinition(PriorityKey, typeof(string), Resources.DataProviderVmsAlarmColumnPriority);

		/// <summary>
		/// Every access builds a new definition with its own known-value list, pairing new with
		/// red, in progress with orange, on hold with blue and closed with green.
		/// </summary>
		public static ColumnDefinition StateColumn =>
			new ColumnDefinition(StateKey, typeof(string), Resources.DataProviderVmsAlarmColumnState,
				knownValues: new List<KnownValueInfo>
				{
					new KnownValueInfo(StateValueNew, ColorHint.Red),
					new KnownValueInfo(StateValueInProgress, ColorHint.Orange),
					new KnownValueInfo(StateValueOnHold, ColorHint.Blue),
					new KnownValueInfo(StateValueClosed, ColorHint.Green)
				});

		public static ColumnDefinition LocationColumn => new ColumnDefinition(LocationKey, typeof(string), Resources.DataProviderVmsAlarmColumnLocation);

		#endregion "AlarmLine" columns

		#region VmsAlarmClientDataProvider implementation

		/// <summary>
		/// The cells follow the same column order as the constructor's list, and the row is stamped
		/// with Timestamp rather than Modified.
		/// </summary>
		protected override void AddNewRow(AlarmLine alarmLine, IDataSource source) {
			AddNewRow(alarmLine.Timestamp, source,
					  new List<RowCellValue> {
						  new RowCellValue(ModifiedTimeColumn, alarmLine.Modified),
						  new RowCellValue(AlarmNameColumn, alarmLine.Name),
						  new RowCellValue(AssignedToColumn, alarmLine.AssignedTo),
						  new RowCellValue(CategoryColumn, alarmLine.CategoryName),
						  new RowCellValue(PriorityColumn, alarmLine.PriorityName),
						  new RowCellValue(StateColumn, alarmLine.StateName),
						  new RowCellValue(LocationColumn, alarmLine.Location)
					  });
		}

		/// <summary>
		/// Left empty so event lines produce no rows in this provider.
		/// </summary>
		protected override void AddNewRow(EventLine eventLine, IDataSource source) {
		}

		#endregion VmsAlarmClientDataProvider implementation
	}
}
