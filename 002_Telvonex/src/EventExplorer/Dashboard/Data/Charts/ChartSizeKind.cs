using System;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    /// Available sizes to place charts within a dashboard.
    /// </summary>
    [Flags]
    internal enum ChartSizeKind
    {
        /// <summary>
        /// This should never occur and indicates that something is wrong.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// This is used to indicate that this chart kind does not or should not appear on a dashboard. This includes
        /// pseudo-charts used for exports or tooltips.
        /// </summary>
        NoSize = 1 << 0,

        /// <summary>
        /// Rectangle 300 x 300
        /// </summary>
        S = 1 << 1,

        /// <summary>
        /// Rectangle 600 x 300
        /// </summary>
        M = 1 << 2,

        /// <summary>
        /// Rectangle 600 x 600
        /// </summary>
        Square = 1 << 3,

        /// <summary>
        /// Rectangle 1200 x 600
        /// </summary>
        L = 1 << 4,

        /// <summary>
        /// Rectangle 2400 x 600
        /// </summary>
        Wide = 1 << 5,

        /// <summary>
        /// A combination of all possible sizes.
        /// </summary>
        AllSizes = S | M | Square | L | Wide,

        /// <summary>
        /// A combination of all possible sizes except S. This is useful if you want to exclude a certain size.
        /// </summary>
        NotSmall = M | Square | L | Wide,
    }
}
