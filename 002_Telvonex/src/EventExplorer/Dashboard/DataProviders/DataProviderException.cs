/*
 * An exception for data provider failures that can carry a DataProviderError value and keep it
 * through binary serialization. BaseDataProviderControl only logs this type, without sending it to
 * the tracker.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    [Serializable]
    [Localizable(false)]
    internal class DataProviderException : Exception
    {
        public DataProviderException(DataProviderError errorType)
        {
            ErrorType = errorType;
        }

        /// <summary>
        /// The message constructors leave ErrorType at its default value.
        /// </summary>
        public DataProviderException(string message) : base(message) { }
        public DataProviderException(string message, Exception inner) : base(message, inner)
        {

        }
        protected DataProviderException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Reads the value stored under the same key that GetObjectData writes.
            ErrorType = (DataProviderError)info.GetValue("ErrorType", typeof(DataProviderError));
        }

        public DataProviderError ErrorType { get; }

        public override string Message
        {
            get
            {
                // Every ErrorType value falls to default, so the message passed to the constructor
                // is returned.
                switch (ErrorType)
                {
                    default:
                        return base.Message;
                }
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");

            info.AddValue("ErrorType", ErrorType);
            base.GetObjectData(info, context);
        }
    }
}
