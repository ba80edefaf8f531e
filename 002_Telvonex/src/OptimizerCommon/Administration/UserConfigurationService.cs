/*
 * Decides whether the logged-on user is an administrator by reading the roles and their users from
 * the server's configuration API.
 */
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Login;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Reads the user's roles from the server's configuration.
    /// </summary>
    [Localizable(false)]
    internal class UserConfigurationService : IUserConfigurationService
    {
        private const string AdministratorsRole = "Administrators";

        private readonly ServerId serverId;

        public UserConfigurationService(ServerId serverId)
        {
            this.serverId = serverId;
        }

        public bool IsAdmin()
        {
            // The identity comes from the cached login settings for this server and is compared as
            // a string with each user's Identity property.
            var identity = LoginSettingsCache.GetLoginSettings(serverId).UserIdentity;
            var client = new ConfigApiClient { ServerAddress = serverId.ServerHostname };
            // A new client is made for each call and closed in finally, even when the query
            // throws.
            client.Initialize();
            try
            {
                // Finds the roles named Administrators, reads each one's UserFolder and stops at
                // the first user whose Identity matches. If no such role exists, the result is
                // false.
                return client.GetChildItems("/RoleFolder")
                    .Where(role => role.Properties.Any(p => p.Key == "Name" && p.Value == AdministratorsRole))
                    .SelectMany(role => client.GetChildItems(role.Path + "/UserFolder"))
                    .Any(user => user.Properties.Any(p => p.Key == "Identity" && p.Value == identity));
            }
            finally
            {
                client.Close();
            }
        }
    }
}
