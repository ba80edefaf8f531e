/*
 * Integer codes for what a header carries: payload data, a cancellation or error text.
 */
namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    internal class SimpleMessageSignal
    {
        public const int Data = 1;
        public const int Cancel = 2;
        public const int Error = 3;
    }
}
