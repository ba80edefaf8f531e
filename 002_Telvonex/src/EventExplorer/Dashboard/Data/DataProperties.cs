using System;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Data
{
	/// <summary>
	/// Additional metadata about the ubderlying data in a column.  This can be used
	/// to discover, if known, how data in the underlying store is stored (i.e, millisecond
	/// timestamps OLE datestamp, string, etcetera.) as well as which kinds of ranges it
	/// is capable of representing (i.e. if positive, categorical range etcetera.)
	/// </summary>
	[System.ComponentModel.Localizable(false)]
	public class DataProperties
	{
		/// <summary>
		/// Create a new data properties instance
		/// </summary>
		/// <param name="scaleType">Underlying scale type</param>
		/// <param name="isPositive">Does the scale go negative?</param>
		/// <param name="hasTrueZero">Is a label for zero possible, or does the scale begin at some positive value?</param>
		/// <param name="isBinned">Is the scale finite with buckets or pseudo-infinite with gradient data?</param>
		/// <param name="isPeriodic">Is this scale a circular axis? (i.e, positional angle data) </param>
		/// <param name="isPrimaryKey">In some databases, is this scale a primary key?</param>
		/// <param name="requiresTemporalSorting">If TRUE, it is expected that the data source provides a temporal timestamp in a column of type System.DateTime</param>
		/// <param name="isState">Used to differentiate Stats (no temporal column) from State (with temporal columns)</param>
		private DataProperties(
			ScaleType scaleType = ScaleType.None,
			bool isPositive = false,
			bool hasTrueZero = false,
			bool isBinned = false,
			bool isPeriodic = false,
			bool isPrimaryKey = false,
			bool requiresTemporalSorting = false,
			bool isState = false)
		{
			ScaleType = scaleType;
			IsPositive = isPositive;
			HasTrueZero = hasTrueZero;
			IsBinned = isBinned;
			IsPeriodic = isPeriodic;
			IsPrimaryKey = isPrimaryKey;
			RequiresTemporalSorting = requiresTemporalSorting;
			IsState = isState;
		}


		/// <summary>
		/// Returns a default instance of data-properties.  You probably wanted to use
		/// <see cref="DataProperties.FromType"/> in actual code.
		/// </summary>
		public static DataProperties Default => new DataProperties();


		/// <summary>
		/// Does this scale have numeric spacing.  For instance, if digital numerals are at
		/// some precision, subtracting and arithmetic are part of the range.
		/// </summary>
		public bool IsNumeric => ScaleType == ScaleType.Numeric;


		/// <summary>
		/// Does this scale mark native temporal units?  For instance if binned temporal data
		/// is use.
		/// </summary>
		public bool IsTemporal => ScaleType == ScaleType.Temporal;


		/// <summary>
		/// Does this scale describe finite category classifications, like dog-breeds or supported
		/// languages?
		/// </summary>
		public bool IsCategorical => ScaleType == ScaleType.Categorical;


		/// <summary>
		/// Is there a native definition of the scale that starts at zero?
		/// For instance, an empolyee personal identification number would have HasTrueZero be FALSE.
		/// </summary>
		public bool HasTrueZero { get; }


		/// <summary>
		/// Is this data grouped in preset bins?
		/// </summary>
		public bool IsBinned { get; }


		/// <summary>
		/// Is this scale periodic? For instance, positional angle data.
		/// </summary>
		public bool IsPeriodic { get; }


		/// <summary>
		/// Does this scale only include exclusively positive values?
		/// </summary>
		public bool IsPositive { get; }
		
		
		/// <summary>
		/// Technical feasibility adapter - a database constraint to differentiate entities.
		/// </summary>
		public bool IsPrimaryKey { get; }


		/// <summary>
		/// If TRUE, the chart transformation pipeline must sort data by timestamp before
		/// applying transforms, and the timestamp column must be a System.DateTime column.
		/// </summary>
		public bool RequiresTemporalSorting { get; }


		/// <summary>
		/// Used to differentiate Stats (no temporal column) from State (with temporal columns).
		/// State values are carried over when gaps in time series are filled.
		/// </summary>
		public bool IsState { get; }


		/// <summary>
		/// The kind of scale of the underlying data.
		/// </summary>
		private ScaleType ScaleType { get; }


		/// <summary>
		/// Returns a DataProperties object with a scale type derived from the given type,
		/// to be changed by the With() method.
		/// </summary>
		/// <param name="type">Incoming scale-type class, .NET framework or C# type.</param>
		/// <returns>A best-guess property onto the scale type.</returns>
		public static DataProperties FromType(Type type)
		{
			ScaleType typedScale;

			// Only double, int and long count as numeric. Other numeric types such as float or
			// decimal fall through to None.
			if (type == typeof(double) ||
			    type == typeof(int) ||
			    type == typeof(long))
			{
				typedScale = ScaleType.Numeric;
			}
			else if (type == typeof(DateTime))
			{
				typedScale = ScaleType.Temporal;
			}
			else if (type == typeof(string) ||
			         typeof(DataSources.IDataSource).IsAssignableFrom(type))
			{
				// Strings and data sources are treated as categories.
				// 
				typedScale = ScaleType.Categorical;
			}
			else
			{
				typedScale = ScaleType.None;
			}

			// Only the scale type is derived here. Every flag starts false and is set through
			// With.
			return new DataProperties(typedScale);
		}


		/// <summary>
		/// Returns a copy with the given values changed, which allows constructs such as:
		/// 
		/// return DataProperties.FromType(type)
		///     .With(isPeriodic: true);
		/// </summary>
		public DataProperties With(
			ScaleType? scaleType = null,
			bool? isPositive = null,
			bool? hasTrueZero = null,
			bool? isBinned = null,
			bool? isPeriodic = null,
			bool? isPrimaryKey = null,
			bool? requiresSortedData = null,
			bool? isState = null)
		{
			// A null argument keeps the current value. A value cannot be cleared back to its
			// default, only set to true or false.
			return new DataProperties(
				scaleType: scaleType ?? ScaleType,
				isPositive: isPositive ?? IsPositive,
				hasTrueZero: hasTrueZero ?? HasTrueZero,
				isBinned: isBinned ?? IsBinned,
				isPeriodic: isPeriodic ?? IsPeriodic,
				isPrimaryKey: isPrimaryKey ?? IsPrimaryKey,
				requiresTemporalSorting: requiresSortedData ?? RequiresTemporalSorting,
				isState: isState ?? IsState);
		}


		/// <summary>
		/// For error logging, lists the public instance properties and their values.
		/// </summary>
		/// <returns>A debug representation of the scaling properties.</returns>
		public override string ToString()
		{
			// Reads public properties through reflection, so the private ScaleType does not
			// appear. Its derived IsNumeric, IsTemporal and IsCategorical flags do.
			var properties = GetType().GetProperties()
				.Where(p => p.GetMethod != null)                   // getter visible?
				.Where(p => !p.GetMethod.IsStatic)                 // NOT static
				.Where(p => p.GetIndexParameters().Length == 0)    // NOT indexed
				.Select(p => p.Name + "=" + p.GetValue(this, null)?.ToString());

			return "DataProperties { " +
			       string.Join(", ", properties) + " }";
		}
	}
}
