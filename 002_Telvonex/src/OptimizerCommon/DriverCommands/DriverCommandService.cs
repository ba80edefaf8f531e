using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Sends each request its senders raise to the camera, and hands the answer back to the
    /// sender on a worker thread.
    /// </summary>
    internal class DriverCommandService : IDriverCommandService
    {
        private bool started;

        public void Start()
        {
            started = true;
        }

        public void AddSender(ISendDriverCommands sender)
        {
            sender.OnSendDriverCommand += (o, e) => Task.Run(() => sender.HandleResponse(Send(e)));
        }

        private Response Send(SendCommandEventArgs e)
        {
            if (!started)
            {
                return new Response(e.Device, true, "The driver command service is not started.");
            }

            try
            {
                return new Response(e.Device, false, new DriverCommandSender(e.Device).SendGetCommandAsync(e.Path, e.Query).GetAwaiter().GetResult());
            }
            catch (DeviceDriverException ex)
            {
                return new Response(e.Device, true, ex.Message);
            }
        }
    }
}
