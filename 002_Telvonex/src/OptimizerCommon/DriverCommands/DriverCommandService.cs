using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Sends each request its senders raise to the camera on a worker thread, and hands the
    /// answers back to the senders one at a time.
    /// </summary>
    internal class DriverCommandService : IDriverCommandService
    {
        private readonly object handingBack = new object();

        private bool started;

        public void Start()
        {
            started = true;
        }

        public void AddSender(ISendDriverCommands sender)
        {
            sender.OnSendDriverCommand += (o, e) => Task.Run(() =>
            {
                var response = Send(e);
                lock (handingBack)
                {
                    sender.HandleResponse(response);
                }
            });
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
