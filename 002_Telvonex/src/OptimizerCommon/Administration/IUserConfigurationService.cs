namespace Telvonex.OptimizerCommon.Administration
{
    internal interface IUserConfigurationService
    {
        /// <summary>
        /// Whether the logged-on user is in the server's administrators role.
        /// </summary>
        bool IsAdmin();
    }
}
