/*
 * Parses one XML metadata packet into a MetadataContent and raises typed events for simple events,
 * frame objects and object trees. Notification messages and VideoAnalytics blocks are always
 * counted, but each kind is deserialized only when its event has subscribers, so with no handlers
 * Parse just counts. Frame and object tree handling sits under the OnVideoFrameObject check, so
 * frames with objects and object trees are counted only when that event is subscribed. Malformed
 * XML is reported through ErrorCount and LastError rather than thrown.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    internal class MetadataParser
    {

        /// <summary>
        /// Built once per parser and reused for each packet, since constructing an XmlSerializer on
        /// every call would repeat its type mapping work.
        /// </summary>
        private readonly XmlSerializer frameSerializer = new XmlSerializer(typeof(Frame));
        private readonly XmlSerializer objectTreeSerializer = new XmlSerializer(typeof(ObjectTree));
        private readonly XmlSerializer simpleEventSerializer = new XmlSerializer(typeof(SimpleEvent));

        [Localizable(false)]
        public MetadataContent Parse(string metadata, DateTime vmsUtcTime, Item device, object cookie)
        {
            MetadataContent metadataContent = new MetadataContent();

            try
            {
                XNamespace wsn = "http://docs.oasis-open.org/wsn/b-2";
                XNamespace tt = "http://www.onvif.org/ver10/schema";

                // Throws XmlException on malformed input, which the catch below turns into an
                // error count instead of a failure.
                var xml = XElement.Load(new StringReader(metadata));

                var events = from el in xml.Descendants(wsn + "NotificationMessage") select el;

                if (events.Count() > 0)
                {
                    // Every NotificationMessage is counted, even when no handler is attached or it
                    // has no Message.
                    metadataContent.EventCount += events.Count();

                    if (OnSimpleEvent != null)
                    {
                        foreach (var ev in events)
                        {
                            var topic = ev.Descendants(wsn + "Topic").FirstOrDefault()?.Value;
                            var message = ev.Descendants(tt + "Message").FirstOrDefault();
                            if (message != null)
                            {
                                // The Message element is handed to the serializer as its root; a
                                // missing Topic becomes an empty string, and each event gets the
                                // packet's VMS time.
                                var simpleEvent = (SimpleEvent)simpleEventSerializer.Deserialize(message.CreateReader());
                                simpleEvent.Topic = topic ?? string.Empty;
                                simpleEvent.VmsUtcTime = vmsUtcTime;
                                OnSimpleEvent(this, new SimpleEventDataEventArgs(simpleEvent, device, cookie));
                            }
                        }
                    }

                }

                // Parse VideoAnalytics data
                var analyticsElements = from el in xml.Descendants(tt + "VideoAnalytics") select el;

                if (analyticsElements.Count() > 0)
                {
                    metadataContent.AnalyticsCount += analyticsElements.Count();

                    if (OnVideoFrameObject != null)
                    {
                        foreach (var analyticsElement in analyticsElements)
                        {
                            // Only the first Frame of each VideoAnalytics block is read.
                            XElement frame = analyticsElement.Descendants(tt + "Frame").FirstOrDefault();
                            if (frame != null)
                            {
                                // Count frames with object data as interesting
                                if (frame.Descendants(tt + "Object").Any())
                                {
                                    metadataContent.AnalyticsFrameCount++;
                                }

                                // Handle object frame data
                                Frame deserializedFrame = (Frame)frameSerializer.Deserialize(frame.CreateReader());
                                // Each object is raised separately with the frame's Source name,
                                // after GetFrameObjects stamps it with frame-level times and
                                // transformation.
                                foreach (var frameObject in GetFrameObjects(deserializedFrame, vmsUtcTime))
                                {
                                    OnVideoFrameObject(this, new VideoFrameObjectEventArgs(frameObject, device, deserializedFrame.Source, cookie));
                                }

                                // Handle object tree
                                if (OnVideoObjectTree != null)
                                {
                                    // Only the first object tree of the frame is counted and
                                    // raised.
                                    ObjectTree objectTree = deserializedFrame.ObjectTreeList.FirstOrDefault();
                                    if (objectTree != null)
                                    {
                                        metadataContent.AnalyticsObjectTreeCount++;
                                        OnVideoObjectTree(this, new VideoObjectTreeEventArgs(objectTree, device, deserializedFrame.Source, cookie));
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception xe) when (xe is XmlException || xe is InvalidOperationException)
            {
                // (probably due to failed (or aborted) parsing of badly formed xml)
                metadataContent.ErrorCount++;
                // Keeps at most 100 characters of the packet: a 250-character packet shows its
                // first 100 followed by "...", and a shorter one appears whole, still followed by
                // "...".
                var reportedMetadata = metadata.Substring(0, Math.Min(100, metadata.Length));
                metadataContent.LastError = xe.Message + " (data: \"" + reportedMetadata + "...\")";
            }

            // Counts reached before a caught failure remain in the result, and a handler throwing
            // XmlException or InvalidOperationException is also counted as a parse error.
            return metadataContent;
        }

        /// <summary>
        /// Copies the frame's UtcTime and Transformation plus the VMS timestamp onto each
        /// deserialized object, changing them in place, and returns them as a list.
        /// </summary>
        private IEnumerable<FrameObject> GetFrameObjects(Frame frame, DateTime vmsTimestamp)
        {
            var convertedObjectList = new List<FrameObject>();
            foreach (var frameObject in frame.ObjectList)
            {
                frameObject.VmsUtcTime = vmsTimestamp;
                frameObject.DeviceUtcTime = frame.UtcTime;
                frameObject.Transformation = frame.Transformation;
                convertedObjectList.Add(frameObject);
            }
            return convertedObjectList;
        }

        /// <summary>
        /// Handlers run synchronously inside Parse, in document order, on the caller's thread.
        /// </summary>
        public event EventHandler<SimpleEventDataEventArgs> OnSimpleEvent;

        public event EventHandler<VideoFrameObjectEventArgs> OnVideoFrameObject;

        public event EventHandler<VideoObjectTreeEventArgs> OnVideoObjectTree;

    }
}
