/*
 * Parses one metadata XML document at a time, counts the event notifications and video analytics
 * blocks it contains, and raises events for their contents. Events are raised synchronously during
 * Parse, so subscribers run before Parse returns its MetadataContent. Counting happens whether or
 * not anyone subscribes, but each kind is deserialized only when it has a handler. XML and
 * deserialization failures are caught and recorded in the result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    public class VideoFrameObjectEventArgs : EventArgs
    {
        public VideoFrameObjectEventArgs(FrameObject frameObject, Item device, string source, object cookie)
        {
            FrameObject = frameObject;
            Device = device;
            Source = source;
            Cookie = cookie;
        }

        public FrameObject FrameObject { get; }
        public Item Device { get; }
        public string Source { get; set; }
        public object Cookie { get; }
    }

    public class VideoObjectTreeEventArgs : EventArgs
    {
        public VideoObjectTreeEventArgs(ObjectTree objectTree, Item device, string source, object cookie)
        {
            ObjectTree = objectTree;
            Device = device;
            Source = source;
            Cookie = cookie;
        }

        public ObjectTree ObjectTree { get; }
        public Item Device { get; }
        public string Source { get; set; }
        public object Cookie { get; }
    }

    public class SimpleEventDataEventArgs : EventArgs
    {
        public SimpleEventDataEventArgs(SimpleEvent simpleEvent, Item device, object cookie)
        {
            SimpleEvent = simpleEvent;
            Device = device;
            Cookie = cookie;
        }

        public SimpleEvent SimpleEvent { get; }
        public Item Device { get; }
        public object Cookie { get; }
    }

    internal class MetadataParser
    {
        /// <summary>
        /// The serializers are created once per parser instance and reused across all Parse calls.
        /// </summary>
        private readonly XmlSerializer frameSerializer = new XmlSerializer(typeof(Frame));
        private readonly XmlSerializer objectTreeSerializer = new XmlSerializer(typeof(ObjectTree));
        private readonly XmlSerializer simpleEventSerializer = new XmlSerializer(typeof(SimpleEvent));

        public event EventHandler<SimpleEventDataEventArgs> OnSimpleEvent;
        public event EventHandler<VideoFrameObjectEventArgs> OnVideoFrameObject;
        public event EventHandler<VideoObjectTreeEventArgs> OnVideoObjectTree;

        [System.ComponentModel.Localizable(false)]
        public MetadataContent Parse(string metadata, DateTime vmsUtcTime, Item device, object cookie)
        {
            var result = new MetadataContent();
#pragma warning disable CA1031 // Do not catch general exception types
            try
#pragma warning restore CA1031 // Do not catch general exception types
            {
                // Notifications sit in the WS-Notification namespace, while message, analytics,
                // frame and object elements sit in the ONVIF schema namespace. Each lookup must
                // pair the element name with the right namespace or it finds nothing.
                XNamespace ns = "http://docs.oasis-open.org/wsn/b-2";
                XNamespace ns2 = "http://www.onvif.org/ver10/schema";
                var root = XElement.Load(new StringReader(metadata));

                var notificationMessages = root.Descendants(ns + "NotificationMessage").Select(el =>
                {
                    return el; }).ToList();

                if (notificationMessages.Count() > 0)
                {
                    // The count is added before any notification is deserialized, so a failure
                    // partway through still leaves every notification in the document counted.
                    result.EventCount += notificationMessages.Count();
                    if (OnSimpleEvent != null)
                    {
                        foreach (var notifMessage in notificationMessages)
                        {
                            // First() throws if a notification lacks a Topic or Message; that
                            // exception is counted as an error below.
                            var topic = notifMessage.Descendants(ns + "Topic").First().Value;
                            var message = notifMessage.Descendants(ns2 + "Message").First();
                            // Topic and VMS time are set from the wrapper element and the caller
                            // after deserializing. EventRule matching later compares against this
                            // Topic.
                            var simpleEvent = (SimpleEvent)simpleEventSerializer.Deserialize(message.CreateReader());
                            simpleEvent.Topic = topic;
                            simpleEvent.VmsUtcTime = vmsUtcTime;
                            OnSimpleEvent(this, new SimpleEventDataEventArgs(simpleEvent, device, cookie));
                        }
                    }
                }

                var analytics = root.Descendants(ns2 + "VideoAnalytics").Select(el =>
                {
                    return el; }).ToList();
                if (analytics.Count() > 0)
                {
                    result.AnalyticsCount += analytics.Count();
                    // AnalyticsFrameCount and object-tree handling both sit inside this check, so
                    // they happen only when OnVideoFrameObject has a handler. A handler on
                    // OnVideoObjectTree alone receives no calls.
                    if (OnVideoFrameObject != null)
                    {
                        foreach (var analytic in analytics)
                        {
                            var frame = analytic.Descendants(ns2 + "Frame").First();
                            // A frame counts toward AnalyticsFrameCount only if it contains at
                            // least one Object element.
                            if (frame.Descendants(ns2 + "Object").Any())
                            {
                                result.AnalyticsFrameCount++;
                            }
                            var videoFrame = (Frame) frameSerializer.Deserialize(frame.CreateReader());
                            foreach (var frameObject in GetFrameObjects(videoFrame, vmsUtcTime))
                            {
                                var videoFrameObjectEventArgs = new VideoFrameObjectEventArgs(frameObject, device, videoFrame.Source, cookie);
                                OnVideoFrameObject(this, videoFrameObjectEventArgs);
                            }

                            if (OnVideoObjectTree != null)
                            {
                                // Only the first object tree of each frame is passed on. Frames
                                // without an object tree are skipped and not counted.
                                var objectTree = videoFrame.ObjectTreeList.FirstOrDefault();
                                if (objectTree != null)
                                {
                                    result.AnalyticsObjectTreeCount++;

                                    OnVideoObjectTree(this, new VideoObjectTreeEventArgs(objectTree, device, videoFrame.Source, cookie));
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e) when (e is XmlException || e is InvalidOperationException)
            {
                // XmlSerializer reports bad content as an InvalidOperationException, so
                // deserialization failures land here alongside malformed XML. Events raised before
                // the failure stay raised, and the rest of the document is skipped. Any other
                // exception type, including one thrown by a handler, propagates to the caller.
                result.ErrorCount++;
                // Keeps at most the first 100 characters for the message: a 250-character document
                // contributes 100 characters, and a 40-character one contributes all 40.
                var metadataStartText = metadata.Substring(0, Math.Min(100, metadata.Length));
                result.LastError = e.Message + $" (data: \"{metadataStartText}...\")";
            }

            return result;
        }

        private IEnumerable<FrameObject> GetFrameObjects(Frame frame, DateTime vmsTimestamp)
        {
            var frameObjectList = new List<FrameObject>();
            // Stamps each object with the caller's VMS time and the frame's own device time and
            // transformation. The deserialized objects are changed in place and returned in frame
            // order.
            foreach (var frameObject in frame.ObjectList)
            {
                frameObject.VmsUtcTime = vmsTimestamp;
                frameObject.DeviceUtcTime = frame.UtcTime;
                frameObject.Transformation = frame.Transformation;
                frameObjectList.Add(frameObject);
            }

            return frameObjectList;
        }
    }
}
