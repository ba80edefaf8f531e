/*
 * Carries the values of one result row, as an object array, from MetaDataReader to OnNewMetadata
 * subscribers.
 */
using System;

namespace Telvonex.EventExplorer.Client
{
    internal class NewMetadataEventArgs : EventArgs
    {
        public NewMetadataEventArgs(object[] objectList)
        {
            this.ObjectList = objectList;
        }

        public object[] ObjectList { get; private set; }
    }
}
