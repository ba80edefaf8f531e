// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.Login
{
    /// <summary>
    /// One login per server of the site, all for the site's first user.
    /// </summary>
    public static class LoginSettingsCache
    {
        public static List<LoginSettings> LoginSettings => new List<LoginSettings>(SiteFolder.Site.LoginSettings);

        /// <summary>
        /// The server's login; for a server not in the site, the first one.
        /// </summary>
        public static LoginSettings GetLoginSettings(ServerId serverId)
        {
            var logins = SiteFolder.Site.LoginSettings;
            return logins.FirstOrDefault(l => l.ServerId.Equals(serverId)) ?? logins[0];
        }
    }
}
