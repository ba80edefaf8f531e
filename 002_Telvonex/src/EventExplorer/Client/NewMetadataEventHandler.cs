/*
 * Signature for OnNewMetadata handlers, which receive the reader and one row's values.
 */
namespace Telvonex.EventExplorer.Client
{
    internal delegate void NewMetadataEventHandler(object sender, NewMetadataEventArgs e);
}
