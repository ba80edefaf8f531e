namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Raises requests for cameras and takes their answers.
    /// </summary>
    internal interface ISendDriverCommands
    {
        event SendCommandEventHandler OnSendDriverCommand;

        void HandleResponse(Response response);
    }
}
