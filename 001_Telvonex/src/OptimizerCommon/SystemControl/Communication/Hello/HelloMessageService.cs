/*
 * Builds hello request and response messages and parses their data back into HelloMessageData. The
 * data travels as a list of key/value pairs holding the module type as an int, the version as a
 * string and the status. Parsing walks that list by key, ignores keys it does not know, and leaves
 * defaults for keys that are missing. Only responses carry a status; requests send null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
    [Localizable(false)]
    internal class HelloMessageService : IHelloMessageService
    {
        public Message CreateRequest(ModuleType moduleType, Version moduleVersion)
        {
            // Requests and responses share one data layout and differ only in message id and
            // status.
            return new Message(OptimizerMessages.HelloRequest, CreateMessageData(moduleType, moduleVersion));
        }

        public Message CreateResponse(ModuleType moduleType, Version moduleVersion, string status)
        {
            return new Message(OptimizerMessages.HelloResponse, CreateMessageData(moduleType, moduleVersion, status));
        }

        public HelloMessageData ParseMessage(Message message)
        {
            return ParseMessageData(message.Data);
        }

        private object CreateMessageData(ModuleType moduleType, Version moduleVersion, string status = null)
        {
            // Keeps the payload to primitive values: an int for the type and a string for the
            // version. A null moduleVersion throws here.
            return new List<KeyValuePair<string, object>>
                       {
                           new KeyValuePair<string, object>("ModuleType", (int)moduleType),
                           new KeyValuePair<string, object>("ModuleVersion", moduleVersion.ToString()),
                           new KeyValuePair<string, object>("Status", status)
                       };
        }

        private HelloMessageData ParseMessageData(object data)
        {
            var list = data as List<KeyValuePair<string, object>>;

            // Null data or any other type throws. Data of the exact list type passes.
            if (!(data is List<KeyValuePair<string, object>>))
            {
                throw new Exception("Message data does not contain a property list");
            }

            // These defaults apply to missing keys: an Unknown type, a null version and a null
            // status.
            var moduleType = ModuleType.Unknown;
            Version moduleVersion = null;
            string status = null;

            foreach (var i in list)
            {
                switch (i.Key)
                {
                    case "ModuleType":
                        // Unboxes the int sent by CreateMessageData straight to the enum. A boxed
                        // value of another numeric type would throw InvalidCastException.
                        moduleType = (ModuleType)i.Value;
                        break;

                    case "ModuleVersion":
                        // A malformed or null version string leaves moduleVersion null and does
                        // not throw.
                        Version.TryParse((string)i.Value, out moduleVersion);
                        break;

                    case "Status":
                        status = (string)i.Value;
                        break;
                }

            }

            return new HelloMessageData(moduleType, moduleVersion, status);
        }
    }
}
