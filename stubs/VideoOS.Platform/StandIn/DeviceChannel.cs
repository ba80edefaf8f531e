// Stand-in for the video management host's client SDK: stand-in only, the host's driver-command
// channel, through which a plug-in sends an HTTP request to a camera's own API.
using System.IO;

namespace VideoOS.Platform.StandIn
{
    /// <summary>
    /// Answers a device request from the site folder: the camera with id C answers a request for
    /// path P with the file devices/C/P (P relative, '/' separated), whatever the verb, query and
    /// body; a request with a query is answered from devices/C/P/Q (Q the query as sent) where
    /// that file exists. A missing file is the device's 404: StatusCode 404 and an empty Body.
    /// </summary>
    public static class DeviceChannel
    {
        public static DeviceResponse Send(FQID camera, string verb, string path, string query, string body)
        {
            var file = Path.Combine(SiteFolder.Path, "devices", camera.ObjectId.ToString(), path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
            if (!string.IsNullOrEmpty(query) && File.Exists(Path.Combine(file, query)))
            {
                file = Path.Combine(file, query);
            }
            return File.Exists(file)
                ? new DeviceResponse(200, File.ReadAllText(file))
                : new DeviceResponse(404, string.Empty);
        }
    }

    public class DeviceResponse
    {
        public DeviceResponse(int statusCode, string body)
        {
            StatusCode = statusCode;
            Body = body;
        }

        public int StatusCode { get; }

        public string Body { get; }
    }
}
