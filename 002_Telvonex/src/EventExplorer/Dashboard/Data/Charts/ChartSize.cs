/*
 * A value type that describes a chart tile size as a kind, a localized name, a width and a height.
 * All holds the fixed catalogue that Chart searches by kind, and only the private constructor sets
 * the properties.
 */
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal struct ChartSize
    {
        private ChartSize(ChartSizeKind kind, string name, int width, int height)
        {
            this.Kind = kind;
            this.Width = width;
            this.Height = height;
            this.Name = name;
        }

        /// <summary>
        ///   Undefined size kind, used as default to trigger exceptions when there's a size explicitly required.
        /// </summary>
        public static ChartSize Undefined => new ChartSize(ChartSizeKind.Undefined, string.Empty, 0, 0);

        /// <summary>
        /// Each read builds a new list, so callers cannot change the catalogue. The sizes run from
        /// NoSize at 0 by 0, through S 1 by 1, M 2 by 2 and Square 3 by 3, to L 4 by 3 and Wide 4
        /// by 2. Undefined has no entry.
        /// </summary>
        public static IList<ChartSize> All => new List<ChartSize>()
                                              {
                                                  new ChartSize(ChartSizeKind.NoSize, string.Empty, 0, 0),
                                                  new ChartSize(ChartSizeKind.S, Properties.Resources.TileSizeS, 1, 1),
                                                  new ChartSize(ChartSizeKind.M, Properties.Resources.TileSizeM, 2, 2),
                                                  new ChartSize(ChartSizeKind.Square, Properties.Resources.TileSizeLSq, 3, 3),
                                                  new ChartSize(ChartSizeKind.L, Properties.Resources.TileSizeL, 4, 3),
                                                  new ChartSize(ChartSizeKind.Wide, Properties.Resources.TileSizeW, 4, 2),
                                              };

        public ChartSizeKind Kind { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public string Name { get; private set; }
    }
}
