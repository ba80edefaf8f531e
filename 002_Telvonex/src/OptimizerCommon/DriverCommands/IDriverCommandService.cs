/*
 * Starts the service and registers the senders whose requests it sends.
 */
namespace Telvonex.OptimizerCommon.DriverCommands
{
    internal interface IDriverCommandService
    {
        void Start();

        void AddSender(ISendDriverCommands sender);
    }
}
