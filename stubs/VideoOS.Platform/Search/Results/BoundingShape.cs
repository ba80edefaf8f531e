// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Windows.Media;

namespace VideoOS.Platform.Search.Results
{
    /// <summary>
    /// A shape drawn over a result's image, in fractions of the image size.
    /// </summary>
    public abstract class BoundingShape
    {
        // The colours are kept as objects, so that the shape loads where WPF does not run (Mono):
        // only reading or writing a colour needs System.Windows.Media.
        private object lineColor;
        private object fillColor;

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public Color LineColor { get => (Color)(lineColor ?? default(Color)); set => lineColor = value; }

        public Color FillColor { get => (Color)(fillColor ?? default(Color)); set => fillColor = value; }
    }

    public class RectangleBoundingShape : BoundingShape
    {
    }

    public class EllipseBoundingShape : BoundingShape
    {
    }

    /// <summary>
    /// One line of a result's details.
    /// </summary>
    public class ResultProperty
    {
        public ResultProperty(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; }

        public string Value { get; }
    }
}
