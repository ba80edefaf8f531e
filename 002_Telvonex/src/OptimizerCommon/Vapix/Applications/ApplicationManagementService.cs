using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    /// <summary>
    /// The camera's application list, read from its list API (an XML reply of application
    /// elements).
    /// </summary>
    [Localizable(false)]
    internal class ApplicationManagementService : IApplicationManagementService
    {
        private const string ListPath = "/telvonex-cgi/applications/list.cgi";

        private readonly IDeviceDriver driver;

        public ApplicationManagementService(IDeviceDriver driver)
        {
            this.driver = driver;
        }

        public async Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default(CancellationToken))
        {
            var reply = await driver.SendGetCommandAsync(ListPath, string.Empty, ct);
            using (var reader = new StringReader(reply))
            {
                // A reply that does not deserialize as ApplicationListResponse makes Deserialize
                // throw InvalidOperationException. Nothing is caught here, so the caller gets that
                // exception.
                return ((ApplicationListResponse)new XmlSerializer(typeof(ApplicationListResponse)).Deserialize(reader)).ApplicationsList;
            }
        }
    }
}
