namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// The HTTP method of a driver command.
    /// </summary>
    internal enum Verb
    {
        GET
    }
}
