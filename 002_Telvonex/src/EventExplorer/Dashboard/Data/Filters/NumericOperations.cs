/*
 * Defines named comparisons of two doubles, each pairing a display symbol with a delegate.
 * NumericFilter calls Compare with the row value first and the threshold second.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    [System.ComponentModel.Localizable(false)]
    public class NumericOperations
    {
        public NumericOperations(string name, Func<double, double, bool> operation)
        {
            Name = name;
            Compare = operation;
        }

        /// <summary>
        /// Each static property builds a new instance on every read.
        /// </summary>
        public static NumericOperations Equal => new NumericOperations("=",
            (double x, double y) => x == y);

        public static NumericOperations NotEqual => new NumericOperations("!=",
           (double x, double y) => x != y);

        public static NumericOperations GreaterThan => new NumericOperations(">",
           (double x, double y) => x > y);

        public static NumericOperations GreaterThanOrEqual => new NumericOperations(">=",
           (double x, double y) => x >= y);


        public static NumericOperations LessThan => new NumericOperations("<",
           (double x, double y) => x < y);

        public static NumericOperations LessThanOrEqual => new NumericOperations("<=",
           (double x, double y) => x <= y);

        public string Name { get; }

        /// <summary>
        /// Under IEEE comparison, a NaN operand makes every operation false except NotEqual, which
        /// gives true.
        /// </summary>
        public Func<double, double, bool> Compare { get; private set; }
    }
}
