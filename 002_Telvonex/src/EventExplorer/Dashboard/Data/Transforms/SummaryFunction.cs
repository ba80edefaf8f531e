/*
 * Supplies the summary functions a SummaryTransform can apply to a group of cell values. Each
 * bundles a localized name, the aggregate over the values, a check that the input column's
 * properties suit it, and a rewrite of those properties for the output. Each also carries two
 * flags: whether the result is one of the inputs (selector) and whether it is extensive. Each
 * static property builds a new instance on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    [System.ComponentModel.Localizable(false)]
    public class SummaryFunction : WindowFunction
    {
        private SummaryFunction(string name, Func<IEnumerable<object>, object> aggregate, Func<DataProperties, bool> validateProperties,
            Func<DataProperties, DataProperties> modifyDataProperties, bool isSelector, string displayName = null, bool isExtensive = false)
            : base(name, displayName, aggregate, validateProperties, modifyDataProperties, isExtensive)
        {
            IsSelector = isSelector;
        }

        /// <summary>
        /// True for Min, Max and LastValue, whose result is one of the input values.
        /// SummaryTransform then picks the row holding that value as the group's summary row.
        /// </summary>
        public bool IsSelector { get; }

        /// <summary>
        /// The numeric functions cast every value to double, so each cell must be a boxed double.
        /// Average, Min, Max and LastValue throw on an empty group, while Sum gives 0.
        /// </summary>
        public static SummaryFunction Average => new SummaryFunction(
            Resources.DashboardSummaryFunctionAverage, //name
            (values) => values.Cast<double>().Average(), //aggregate
            (props) => props.IsNumeric, //validateProperties
            (props) => props, //modifyDataProperties
            false); //isSelector

         public static SummaryFunction Sum => new SummaryFunction(
            Resources.DashboardSummaryFunctionSum, //name
            (values) => values.Cast<double>().Sum(), //aggregate
            (props) => props.IsNumeric, //validateProperties
            (props) => props, //modifyDataProperties
            false, //isSelector
            null,
            true); //extensive

        public static SummaryFunction Min => new SummaryFunction(
            Resources.DashboardSummaryFunctionMin, //name
            (values) => values.Cast<double>().Min(), //aggregate
            (props) => props.IsNumeric, //validateProperties
            (props) => props, //modifyDataProperties
            true); //isSelector

        public static SummaryFunction Max => new SummaryFunction(
            Resources.DashboardSummaryFunctionMax, //name
            (values) => values.Cast<double>().Max(), //aggregate
            (props) => props.IsNumeric, //validateProperties
            (props) => props, //modifyDataProperties
            true); //isSelector

        /// <summary>
        /// Counts every value, DBNull included, and accepts any column; the output properties are
        /// rewritten to a numeric scale.
        /// </summary>
        public static SummaryFunction Count => new SummaryFunction(
            Resources.DashboardSummaryFunctionCount, //name
            (values) => values.Count(), //aggregate
            (props) => true, //validateProperties
            (props) => props.With(ScaleType.Numeric, true, true, null, null, null, null, false), //modifyDataProperties
            false,  //isSelector
            null,
            true); //extensive

        /// <summary>
        /// Distinct uses each value's default equality, so boxed int 1 and double 1.0 count as two.
        /// Unlike Count, it is not marked extensive and has its own display name.
        /// </summary>
        public static SummaryFunction DistinctCount => new SummaryFunction(
            Resources.DashboardSummaryFunctionDistinctCount, //name
            (values) => values.Distinct().Count(), //aggregate
            (props) => true, //validateProperties
            (props) => props.With(ScaleType.Numeric, true, true, null, null, null, null, false), //modifyDataProperties
            false, //isSelector
            Resources.DashboardOperationDistinctCount, //displayName
            false); //extensive


        /// <summary>
        /// Takes the last value in group order, so the result depends on how the rows of the group
        /// are ordered.
        /// </summary>
        public static SummaryFunction LastValue => new SummaryFunction(
            Resources.DashboardSummaryFunctionLastValue, //name
            (values) => values.Cast<double>().Last(), //aggregate
            (props) => props.IsNumeric, //validateProperties
            (props) => props.With(null, null, null, null, null, null, true, null), //modifyDataProperties
            true);//isSelector
    }
}
