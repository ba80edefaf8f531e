using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.MipSdk
{
    /// <summary>
    /// A site the user is logged on to, and where its configuration is reached.
    /// </summary>
    public class SiteData
    {
        public SiteData(ServerId siteId, string loginHost, int loginPort)
        {
            SiteId = siteId;
            LoginHost = loginHost;
            LoginPort = loginPort;
        }

        public ServerId SiteId { get; }

        public string LoginHost { get; }

        public int LoginPort { get; }
    }
}
