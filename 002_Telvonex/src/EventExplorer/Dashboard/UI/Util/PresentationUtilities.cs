/*
 * WPF helpers for dashboard XAML: two one-way value converters and two markup extensions.
 * ReadableNumberConverter shortens a double into text with a k or M suffix. FlipGeometryConverter
 * turns a geometry into a ScaleTransform that mirrors it about the center of its bounds. Each
 * markup extension returns a Binding that walks up the visual tree to the nearest TileView and
 * reads a value from its DataContext, either the maximized flag or the tile size kind. Both
 * converters throw from ConvertBack.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
    [System.ComponentModel.Localizable(false)]
    class ReadableNumberConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The format is picked by magnitude, and input that is not a double gives an empty string.
        /// Negative numbers fall into the first branch and are printed unformatted.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double amount)
            {
                if (amount < 1)
                    return amount.ToString(culture);

                // Values from 1 to below 1000 keep at most one decimal, so 12.34 shows as 12.3 and
                // 12.0 shows as 12.
                if (amount < 1000)
                    return amount.ToString("0.#", culture);

                // Example: 1234 becomes 1.234 after dividing, which the format turns into 1.2k.
                if (amount < 10000)
                    return (amount / 1000).ToString("0.0k", culture);

                // From 10000 up the thousands are whole numbers, so 56789 gives 57k, and 999999
                // gives 1000k rather than moving to M.
                if (amount < 1000000)
                    return (amount / 1000).ToString("0k", culture);
                else
                    return (amount / 1000000).ToString("0M", culture);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class FlipGeometryConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Gets a value indicating whether to flip the geometry vertically.
        /// </summary>
        public bool FlipVertically { get; set; }

        /// <summary>
        /// Gets a value indicating whether to flip the geometry horizontally.
        /// </summary>
        public bool FlipHorizontally { get; set; }

        /// <summary>
        /// A scale factor of -1 mirrors along an axis, and centering the transform on the midpoint
        /// of the bounds keeps the flipped shape in place. For bounds from x=0 to x=10, a
        /// horizontal flip happens about x=5. Input that is not a Geometry returns
        /// Binding.DoNothing, which leaves the target unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Geometry geometry)
            {
                var bounds = geometry.Bounds;
                var centerY = (bounds.Bottom + bounds.Top) / 2;
                var centerX = (bounds.Left + bounds.Right) / 2;

                var scaleY = this.FlipVertically ? -1 : 1;
                var scaleX = this.FlipHorizontally ? -1 : 1;

                return new ScaleTransform(scaleX, scaleY, centerX, centerY);
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => throw new NotImplementedException();
    }

    class IsMaximizedExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // FallbackValue false is used when there is no TileView ancestor or when the path
            // cannot be resolved.
            return new Binding
            {
                Path = new PropertyPath("DataContext.IsMaximized"),
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TileView) },
                FallbackValue = false,
            };
        }
    }

    class TileSizeExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // No FallbackValue is set here, so if the binding fails the target keeps its
            // property's default value.
            return new Binding
            {
                Path = new PropertyPath("DataContext.Size.Kind"),
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TileView) },
            };
        }
    }

}
