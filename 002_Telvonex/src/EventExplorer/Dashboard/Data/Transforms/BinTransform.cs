using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
	/// <summary>
	/// Functional class for turning raw values into "bins", i.e. a distribution of values.
	/// For example, turn a timestamp into a Day-of-Week value [ 0 - 6 ], will create an implicit grouping of data as well.
	/// </summary>
	[Localizable(false)]
	public abstract class BinTransform : BaseTransform
    {
		public BinTransform()
		{
			// Because the input values are binned, several input rows will map to the same output value,
			// therefore the results must be subsequently grouped.
			CreateGroups = true;
		}

		public override string KeySuffix => "_bin";

		/// <summary>
		/// Does what base class does, but instantiates a new class type, so we can properly mark it as a 'binned' type.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public override ColumnDefinition Project(ColumnDefinition input)
		{
			// A new definition is built so the result is marked binned. Key and name come
			// from the base projection, with the "_bin" suffix added.
			var baseProjection = base.Project(input);
			return new ColumnDefinition(
				baseProjection.Key,
				baseProjection.Type,
				baseProjection.Name,
				baseProjection.KnownValues.ToList(),
				baseProjection.Properties.With(isBinned: true));
		}

        public override string GetOperationClause(string subject) => subject;

        protected override void ApplyInternal(ref DataTable data, ColumnDefinition columnIn)
        {
            var columnOut = Project(columnIn);
            // If the output column already exists, it is left untouched, so applying the same bin
            // twice is a no-op.
            if(data.Columns.Contains(columnOut.Key))
                return;
            var newColumn = new DataColumn(columnOut.Key, columnOut.Type);
            // DateTime output is stored as UTC, matching the window transforms.
            if(newColumn.DataType == typeof(DateTime))
                newColumn.DateTimeMode = DataSetDateTime.Utc;
            data.Columns.Add(newColumn);
            foreach(DataRow r in data.AsEnumerable())
                r[columnOut.Key] = GetTransformedValue(r[columnIn.Key]);
        }

		protected abstract object GetTransformedValue(object value);
	}

	/// <summary>
	/// Use when input is a string to provide mapping for that string into a string
	/// </summary>
	[Localizable(false)]
	public class StringBinTransform : BinTransform
	{
		private readonly Dictionary<string, string> valueTransformMap;
		private readonly string otherBinName;

		/// <summary>
		/// Use the IGrouping collection (Linq GroupBy() creates these), otherwise need to supply a static mapping dictionary
		/// </summary>
		/// <param name="bins"></param>
		public StringBinTransform(IEnumerable<IGrouping<string, string>> bins) =>
			valueTransformMap = CreateInverseMapFromGroups(bins);

		/// <summary>
		/// Maps each member value to the value of its group key. A value that appears in two groups
		/// makes ToDictionary throw.
		/// </summary>
		public StringBinTransform(IEnumerable<IGrouping<KnownValueInfo, KnownValueInfo>> bins) =>
			valueTransformMap = CreateInverseMapFromGroups(bins).ToDictionary(kvp => kvp.Key.Value, kvp => kvp.Value.Value);

		public StringBinTransform(IEnumerable<KnownValueInfo> bins, KnownValueInfo otherBin = null)
		{
			// Each known value maps to itself. Any other value falls into otherBin, or the
			// localized "other" bin name when no otherBin is given.
			valueTransformMap = bins.ToDictionary(b => b.Value, b => b.Value);
			otherBinName = otherBin?.Value;
		}

		public override ColumnDefinition Project(ColumnDefinition input)
		{
			if(!input.Properties.IsCategorical)
				throw new SchemaException($"{nameof(StringBinTransform)} requires a categorical input column");
			return base.Project(input);
		}

		/// <summary>
		/// The value is compared through ToString, so a null cell throws here.
		/// </summary>
		protected override object GetTransformedValue(object value) =>
            valueTransformMap.TryGetValue(value.ToString(), out var transformed) ? transformed
			: otherBinName ?? Properties.Resources.OtherBinName;

		/// <summary>
		/// Inverts groups into value→group-key pairs. For example, group "A" with members {"x","y"}
		/// gives x→A and y→A.
		/// </summary>
		private Dictionary<TValue, TBin> CreateInverseMapFromGroups<TBin, TValue>(IEnumerable<IGrouping<TBin, TValue>> bins) =>
			bins.SelectMany(group => group, (group, value) => new { Key = value, Value = group.Key }).ToDictionary(keyValuePair => keyValuePair.Key, kvp => kvp.Value);
	}

	/// <summary>
	/// Use when input is a numeric value to turn that into a category based on a fixed bin size
	/// </summary>
	[Localizable(false)]
	public class NumericBinTransform : BinTransform
    {
		private readonly double binSize;

		/// <summary>
		/// binSize is not checked. Zero gives non-finite results.
		/// </summary>
		public NumericBinTransform(double binSize) => this.binSize = binSize;

		public double BinSize => binSize;

		public override ColumnDefinition Project(ColumnDefinition input)
		{
			if(!input.Properties.IsNumeric)
				throw new SchemaException($"{nameof(NumericBinTransform)} requires a numeric input column");
			// Bin centres such as 2.5 need a double column, also for an integer input column.
			var projection = base.Project(input);
			return new ColumnDefinition(projection.Key, typeof(double), projection.Name, projection.KnownValues.ToList(), projection.Properties);
		}

		// Ties into ColumnDefinition with fixed bin sizes, but could allow for more sophisticated binning
		protected override object GetTransformedValue(object value)
		{
			// Boxed numeric values are accepted; empty cells stay empty. Other types throw.
			if(value is DBNull)
				return DBNull.Value;
			if(value is not (double or float or decimal or long or int or short or byte or sbyte or ulong or uint or ushort))
				throw new ArgumentException($"Value must be of a numeric type: {value}");
			var number = Convert.ToDouble(value);
			// Returns the centre of the bin. With binSize 10, the value 23 gives (2 + 0.5) × 10 =
			// 25, and -3 gives -5.
			return (Math.Floor(number / binSize) + 0.5) * binSize;
		}
	}
}
