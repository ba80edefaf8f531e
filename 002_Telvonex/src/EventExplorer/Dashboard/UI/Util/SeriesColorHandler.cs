using Telvonex.EventExplorer.Dashboard.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
    /// <summary>
    /// A class relating a given chart series, for a given column, relative to the values, that color.
    /// </summary>
    internal class SeriesColorHandler
    {
        /// <summary>
        /// There is one palette per provider and column pair, created the first time that pair is
        /// asked for, and it is never cleared.
        /// </summary>
        private IList<ColumnPalette> columnPalettes = new List<ColumnPalette>();

        private static SeriesColorHandler instance;

        public static SeriesColorHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SeriesColorHandler();
                }

                return instance;
            }
        }

        public ThemedColor GetFirstColor()
        {
            return Enumerable.First(ThemedColorPalette.Colors, c => c.UseInPalette);
        }

        public ThemedColor GetColor(Guid providerId, ColumnDefinition columnDefinition, object value)
        {
            ThemedColor result;
            lock (columnPalettes)
            {
                var columnPalette = columnPalettes.FirstOrDefault(sc => sc.ProviderId.Equals(providerId) && sc.ColumnKey.Equals(columnDefinition.Key));
                if (columnPalette == null)
                {
                    columnPalette = new ColumnPalette(providerId, columnDefinition.Key);
                    columnPalettes.Add(columnPalette);
                }

                // The order is: keep a colour already given to this value, then the hinted colour
                // of a known value, then the first palette colour neither reserved nor used, then
                // the least used colour. The least used step is reached only when every free
                // palette colour is taken; with no colour used yet it gives the first palette colour.
                result = GetUsedColor(columnPalette, value) ?? GetHintedColor(columnDefinition, value) ?? GetFirstAvailableColor(columnDefinition, columnPalette) ?? GetLeastUsedColor(columnPalette);
                // Storing the result keeps the same value on the same colour on every later call.
                columnPalette.UsedColors[value] = result;
            }

            return result;
        }

        private ThemedColor GetUsedColor(ColumnPalette columnPalette, object value) => columnPalette.UsedColors.FirstOrDefault(uc => uc.Key.Equals(value)).Value;
        private ThemedColor GetHintedColor(ColumnDefinition columnDefinition, object value)
        {
            var knownValueInfo = columnDefinition.KnownValues.FirstOrDefault(kv => kv.Value.Equals(value));
            if (knownValueInfo != null)
            {
                // A known value whose hint matches no palette entry falls through to the next
                // rule.
                return ThemedColorPalette.Colors.FirstOrDefault(tc => tc.ColorHint == knownValueInfo.ColorHint);
            }
            return null;
        }
        private ThemedColor GetFirstAvailableColor(ColumnDefinition columnDefinition, ColumnPalette columnPalette)
        {
            // Colours hinted by any known value of the column are kept back for those values, even
            // when they have not appeared.
            var reservedColorHints = columnDefinition.KnownValues.Select(kv => kv.ColorHint);
            return ThemedColorPalette.Colors.FirstOrDefault(c => c.UseInPalette && reservedColorHints.All(ch => ch != c.ColorHint) && columnPalette.UsedColors.All(uc => !uc.Value.Equals(c)));
        }
        private ThemedColor GetLeastUsedColor(ColumnPalette columnPalette)
        {
            var colorGroups = columnPalette.UsedColors.GroupBy(uc => uc.Value);
            if (!colorGroups.Any())
            {
                return GetFirstColor();
            }
            int minUsed = colorGroups.Min(g => g.Count());
            // On a tie in use count, the colour that appears first in the grouping wins.
            return colorGroups.FirstOrDefault(g => g.Count() == minUsed).Key;
        }
    }
}
