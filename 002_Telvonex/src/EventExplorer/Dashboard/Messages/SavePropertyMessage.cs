/*
 * Immutable message naming a property and the value to save for it; CameraSelectionViewModel sends
 * one for CameraView.
 */
namespace Telvonex.EventExplorer.Dashboard.Messages
{
    internal class SavePropertyMessage
    {
        public SavePropertyMessage(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; }
        public object Value { get; }
    }
}
