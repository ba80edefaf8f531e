/*
 * Names a value transform by id and display name; TransformValue applies the function, or returns
 * the value unchanged when none was given.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal class MetricPresentationTransform
    {
        private readonly Func<double, double> transform;

        public MetricPresentationTransform(Guid id, string displayName, Func<double, double> transform = null)
        {
            Id = id;
            DisplayName = displayName;
            this.transform = transform;
        }

        public Guid Id { get; }
        public string DisplayName { get; }

        public double TransformValue(double value)
        {
            if (transform == null) return value;

            return transform(value);
        }
    }
}
