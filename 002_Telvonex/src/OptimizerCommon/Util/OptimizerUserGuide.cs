using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Addresses of the online user guide.
    /// </summary>
    [Localizable(false)]
    internal static class OptimizerUserGuide
    {
        private const string OnlineGuideUrl = "https://docs.telvonex.example/user-guide/";

        /// <summary>
        /// The topic is escaped as one segment, so "a b" becomes "a%20b". A null topic gives the
        /// bare base address.
        /// </summary>
        public static string GetOnlineGuideUrl(string topic) => OnlineGuideUrl + Uri.EscapeDataString(topic ?? string.Empty);
    }
}
