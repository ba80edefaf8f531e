/*
 * Presents one tracked video object as a search result. The constructor fixes the title and the
 * begin, trigger and end times from the object. GetPropertiesAsync turns classification, color,
 * travel distance and metadata source into display properties. Both bounding shape overrides
 * delegate to one private builder that draws track points outside the object's highlighted box,
 * the box itself, and, where color is available, enlarged green and red markers for the first and
 * last such point. Exceptions in these paths go through HandleException, whose static flag reports
 * only the first one across all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;
using Point = Telvonex.OptimizerCommon.Metadata.VideoObjectSearch.Point;

namespace Telvonex.SearchAgents.ForensicSearch
{
	class ForensicSearchResultData : SearchResultData
	{
		/// <summary>
		/// Placeholder shown when a value is missing, such as an unknown classification or a NaN
		/// distance.
		/// </summary>
		[Localizable(false)]
		private const string NoValueText = "-";

		/// <summary>
		/// Checked once via reflection when the type initializes. Every color assignment below is
		/// skipped when this is false.
		/// </summary>
		[Localizable(false)]
		private static bool supportsShapeColor = typeof(BoundingShape).GetProperty("LineColor") != null;

		private VideoObject videoObject;
		/// <summary>
		/// Static, so it is shared by all result instances. After the first exception is reported,
		/// later ones from any result go unreported.
		/// </summary>
		private static bool hasTrackedException = false;
		
		/// <summary>
		/// The camera becomes the result's Item, and the object's own times drive the result's time
		/// span.
		/// </summary>
		internal ForensicSearchResultData(
			Guid id,
			VideoObject videoObject,
			Item camera) : base(id)
		{
			this.videoObject = videoObject;

		    // Known classes use their display string as the title; Unknown falls back to a generic
		    // localized title.
		    if (videoObject.ObjectClassType != ObjectClassType.Unknown)
			{
                Title = ObjectClassTypeDescription.AsDisplayString(videoObject.ObjectClassType);
			}
		    else
		    {
		        Title = Resources.FsSearchResultTitleDefault;
		    }



            // Appends the object id, so a title "T" for object 42 reads "T (#42)".
            Title += $" (#{videoObject.Id.ObjectId})";
            Item = camera;
			RelatedItems = null;
			BeginTime = videoObject.StartTimeUtc;
            TriggerTime = videoObject.HighlightTimeUtc;  
			// Extends the end by two seconds past the object's last time, for example 10:00:05
			// becomes 10:00:07. The trigger time stays at the highlight time.
			EndTime = videoObject.EndTimeUtc + TimeSpan.FromSeconds(2);
		}


		/// <summary>
		/// Runs synchronously and returns a completed task. The token is not consulted. If anything
		/// throws, the exception is tracked and the properties added so far are still returned.
		/// </summary>
		protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
		{
			List<ResultProperty> properties = new List<ResultProperty>();
			try
			{
				string objectType = videoObject.ObjectClassType != ObjectClassType.Unknown
					? ObjectClassTypeDescription.AsDisplayString(videoObject.ObjectClassType) : NoValueText;
				properties.Add(new ResultProperty(Resources.FsResultPropClassification, objectType));

                // Only the first color descriptor is shown. An empty descriptor list makes First
                // throw, and the catch below then leaves out the distance and producer entries.
                if (FeatureFlags.VehicleColor && videoObject.ColorDescriptors != null)
                {
                    properties.Add(new ResultProperty(Resources.FsResultPropColor,
                        KnownColorDescription.AsDisplayString(videoObject.ColorDescriptors.First().KnownColor)));
                }

                if (videoObject.ObjectTrackingInfo != null)
				{
					var objectTrackingInfo = videoObject.ObjectTrackingInfo;
					// Travel distance is shown as a percentage with one decimal, so 0.123 becomes
					// "12.3".
					properties.Add(new ResultProperty(Resources.FsResultPropDistance,
						ToPercent(objectTrackingInfo.TravelDistance, 1)));
				}
				// The source string is mapped to a display name only when present. An empty or
				// null source adds no property.
				if (!string.IsNullOrEmpty(videoObject.Id.Source))
				{
					properties.Add(new ResultProperty(Resources.MetadataProducerLabel, GetMetadataProducerFriendlyName(videoObject.Id.Source)));
				}
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}

			return Task.FromResult<ICollection<ResultProperty>>(properties);
		}

        /// <summary>
        /// Uses the highlight time as the moment to draw. The exception is tracked and then
        /// rethrown, so the caller still sees the failure.
        /// </summary>
        [Obsolete]
        protected override Task<ICollection<BoundingShape>> GetBoundingShapesAsync(CancellationToken ct)
		{
			try
			{
				return GetBoundingShapesAsync(videoObject.HighlightTimeUtc);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
		}

        /// <summary>
        /// Draws for the requested time. The token is passed in but not used.
        /// </summary>
        protected override Task<ICollection<BoundingShape>> GetBoundingShapesAsync(DateTime time, CancellationToken ct)
		{
			try
			{
				return GetBoundingShapesAsync(time);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
		}

		/// <summary>
		/// The highlighted box is looked up first because it serves as both the drawn rectangle and
		/// the exclusion zone for track points. Without tracking info or a matching box, an empty
		/// list is returned.
		/// </summary>
		private Task<ICollection<BoundingShape>> GetBoundingShapesAsync(DateTime time)
		{
			var boundingShapes = new List<BoundingShape>();

			if (videoObject.ObjectTrackingInfo == null)
			{
				return Task.FromResult<ICollection<BoundingShape>>(boundingShapes);
			}

			var objectTrackingInfo = videoObject.ObjectTrackingInfo;
			EllipseBoundingShape firstPosition = null;
			EllipseBoundingShape lastPosition = null;

			// The one-second span is handed to the lookup along with the requested time. A null
			// result means no box was found for that time, and nothing is drawn.
			var inflatedHighlightRectangle = objectTrackingInfo.BoundingBoxSequence.GetFirstOrDefaultFromTime(time, TimeSpan.FromMilliseconds(1000));
			
			if (inflatedHighlightRectangle == null)
			{
				return Task.FromResult<ICollection<BoundingShape>>(boundingShapes);
			}

			// The enlarged rectangle is the one drawn and the one used to hide track points that
			// fall under it.
			inflatedHighlightRectangle = inflatedHighlightRectangle.Inflate(0.02);

            //Draw all track points outside the highlighted rectangle
			foreach (var point in objectTrackingInfo.BoundingBoxSequence.GetEnumerable().Select(b => b.CenterOfGravity)
				.Where(p => !inflatedHighlightRectangle.IsPointInside(p)))
			{
				boundingShapes.Add(CreatePoint(point));
			}

			// Start and end markers need two distinct points. With fewer than two, no markers are
			// made.
			if (boundingShapes.Count >= 2)
			{
				firstPosition = (EllipseBoundingShape) boundingShapes[0];
				lastPosition = (EllipseBoundingShape) boundingShapes[boundingShapes.Count - 1];
			}
	
			boundingShapes.Add(CreateBoundingBoxShape(inflatedHighlightRectangle));

			// Markers are only emphasized when the object moved more than 0.06 in travel distance
			// and colors can be set.
			if (objectTrackingInfo.TravelDistance > 0.06 && firstPosition != null && lastPosition != null && supportsShapeColor)
			{
				firstPosition.Width = firstPosition.Height = 0.025; // To simulate an arrow
				firstPosition = (EllipseBoundingShape) SetBoundingShapeColor(firstPosition, Colors.DarkGreen, Colors.LightGreen);
				// Remove and Add move the same instance to the end of the list, after the
				// rectangle. The last position is moved after it in the same way.
				boundingShapes.Remove(firstPosition);
				boundingShapes.Add(firstPosition);

				lastPosition.Width = lastPosition.Height = 0.025; // To simulate an arrow
				lastPosition = (EllipseBoundingShape) SetBoundingShapeColor(lastPosition, Colors.DarkRed, Colors.Red);
				boundingShapes.Remove(lastPosition);
				boundingShapes.Add(lastPosition);
			}

			return Task.FromResult<ICollection<BoundingShape>>(boundingShapes);
		}

		/// <summary>
		/// Plain track dots are 0.003 wide in the same relative units as the boxes. Color is
		/// applied only when one is given and supported.
		/// </summary>
		private BoundingShape CreatePoint(Point point, double size = 0.003, Color? color = null)
		{
			BoundingShape boundingShape = new EllipseBoundingShape
			{
				X = point.X,
				Y = point.Y,
				Width = size,
				Height = size,
			};

			if (color.HasValue && supportsShapeColor)
			{
				boundingShape = SetBoundingShapeColor(boundingShape, color.Value, color.Value);
			}

			return boundingShape;
		}

		/// <summary>
		/// Copies the rectangle's left, top, width and height unchanged into the shape.
		/// </summary>
		private BoundingShape CreateBoundingBoxShape(Rectangle rectangle)
		{
			// All sizes are relative to the image size
			return new RectangleBoundingShape
			{
				X = rectangle.Left,
				Y = rectangle.Top,
				Width = rectangle.Width,
				Height = rectangle.Height,
			};
		}

        /// <summary>
        /// Mutates the given shape and returns that same instance, so callers may ignore the return
        /// value.
        /// </summary>
        private BoundingShape SetBoundingShapeColor(BoundingShape boundingShape, Color lineColor, Color fillColor)
        {
            boundingShape.LineColor = lineColor;
            boundingShape.FillColor = fillColor;

            return boundingShape;
        }

        /// <summary>
        /// Reports only the first exception seen by any instance; later ones are swallowed here,
        /// although callers may still rethrow.
        /// </summary>
        private void HandleException(Exception ex)
		{
			if (!hasTrackedException)
			{
				hasTrackedException = true;
				Tracker.Instance.TrackException(ex);
			}
		}

		/// <summary>
		/// NaN maps to the placeholder. Otherwise the value is scaled by 100 and formatted with the
		/// current culture, so 0.0456 with one decimal gives "4.6".
		/// </summary>
		private string ToPercent(double value, int numDecimals)
		{
			if (double.IsNaN(value))
			{
				return NoValueText;
			}

			return (100d*value).ToString($"F{numDecimals}");
		}

		/// <summary>
		/// Known producer ids map to readable names. Any other source is wrapped in angle brackets,
		/// so "abc" becomes "&lt;abc&gt;".
		/// </summary>
		[Localizable(false)]
		private string GetMetadataProducerFriendlyName(string source)
		{
			switch (source)
			{
				case "AnalyticsSceneDescription":
					return "Analytics scene description";
				case "objectanalytics":
					return "Telvonex object analytics";
				case "VideoMotionTracker":
					return "Telvonex video motion tracker";
				default:
					return $"<{source}>";
			}
		}
	}
}
