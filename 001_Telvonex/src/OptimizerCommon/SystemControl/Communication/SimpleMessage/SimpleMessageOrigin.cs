/*
 * Integer codes marking whether a header came from a client or a server.
 */
namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    internal class SimpleMessageOrigin
    {
        public const int Client = 1;
        public const int Server = 2;
    }
}
