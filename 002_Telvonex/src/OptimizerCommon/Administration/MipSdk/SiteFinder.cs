using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.MipSdk
{
    /// <summary>
    /// The sites the user is logged on to; here the master site, whose configuration API answers
    /// on its management server's host.
    /// </summary>
    internal class SiteFinder
    {
        private const int ConfigurationPort = 80;

        public IEnumerable<SiteData> FindAll()
        {
            var siteId = EnvironmentManager.Instance.MasterSite.ServerId;
            yield return new SiteData(siteId, siteId.ServerHostname, ConfigurationPort);
        }
    }
}
