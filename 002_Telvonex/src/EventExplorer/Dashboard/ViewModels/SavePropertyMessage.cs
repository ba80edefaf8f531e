/*
 * Immutable message pairing a property name with its value; Value is typed as object, so any kind
 * of value can travel with the name.
 */
namespace Telvonex.EventExplorer.Dashboard.ViewModels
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
