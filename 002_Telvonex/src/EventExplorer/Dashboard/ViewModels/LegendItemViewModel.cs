/*
 * Immutable legend entry holding a display name and the fill and stroke brushes given at
 * construction.
 */
using System.Windows.Media;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class LegendItemViewModel
    {
        public LegendItemViewModel(string name, Brush fill, Brush stroke)
        {
            Name = name;
            Fill = fill;
            Stroke = stroke;
        }

        public string Name { get; }

        public Brush Fill { get; }

        public Brush Stroke { get; }
    }
}
