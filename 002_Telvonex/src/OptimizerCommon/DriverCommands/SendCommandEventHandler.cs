/*
 * The delegate type of the event a sender raises to request a camera call.
 */
namespace Telvonex.OptimizerCommon.DriverCommands
{
    internal delegate void SendCommandEventHandler(object sender, SendCommandEventArgs e);
}
