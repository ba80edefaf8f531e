/*
 * Pairs a source column definition with an ordered chain of transforms, and derives from that
 * chain the result column, key, properties, display label and table changes. Each transform
 * receives the definition projected by the transforms before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;

namespace Telvonex.EventExplorer.Dashboard.Data
{
    /// <summary>
    /// A <see cref="ColumnDefinition"/> that represent the originating column in a <see cref="TransformedDataTable"/>, as well as
    /// the list of transforms previously added.
    /// </summary>
    public class TransformedColumn
    {
        /// <summary>
        /// A null list becomes a single IdentityTransform, so the chain is never empty; more than
        /// one SummaryTransform throws.
        /// </summary>
        public TransformedColumn(ColumnDefinition columnDefinition, IList<ITransform> transforms = null)
        {
            if(transforms is not null)
            {
                int? summaryCount = transforms.OfType<SummaryTransform>()?.Count();
                if(summaryCount > 1)
                    throw new ArgumentException("Only one summary transform is allowed");
            }
            OriginalColumn = columnDefinition;
            Transforms = transforms ?? new List<ITransform> { new IdentityTransform() };
        }

        /// <summary>
        /// Extends a column from an earlier pass: its transforms run first, then these. The
        /// transforms argument must not be null.
        /// </summary>
        public TransformedColumn(TransformedColumn columnFromPreviousTransformPass, IList<ITransform> transforms) :
            this(columnFromPreviousTransformPass.OriginalColumn)
        {
            if(transforms.OfType<SummaryTransform>().Count() > 1)
                throw new ArgumentException("Only one summary transform is allowed");
            Transforms = columnFromPreviousTransformPass.Transforms.Concat(transforms).ToList();
        }

        public ColumnDefinition OriginalColumn { get; }

        /// <summary>
        /// Folds Project over the chain on every read, so Key and Properties redo the whole
        /// projection and can raise a transform's SchemaException.
        /// </summary>
        public ColumnDefinition ResultColumn => Transforms.Aggregate(OriginalColumn, (column, t) => t.Project(column));

        public string Key => ResultColumn.Key;

        public DataProperties Properties => ResultColumn.Properties;

        public IList<ITransform> Transforms { get; }

        public string DisplayName
        {
            get
            {
                // For the chain [A, B] the loop yields A's clause wrapped around B's. Only the
                // first character is then upper-cased, and the rest is lower-cased.
                var subject = OriginalColumn.Name;
                // Apply transforms in reverse to generate the function chain
                foreach(var f in Transforms.Reverse())
                    subject = f.GetOperationClause(subject);
                return subject.Length > 0 ? char.ToUpper(subject[0]).ToString() + subject.Substring(1).ToLower() : string.Empty; // capitalize first letter only
            }
        }

        public void ApplyTransforms(ref DataTable data)
        {
            // Apply transforms in sequence
            var input = OriginalColumn;
            foreach(var transform in Transforms)
            {
                // Data may be replaced by this call, as WindowTransform does.
                transform.Apply(ref data, input);
                input = transform.Project(input);
            }
        }
    }
}
