/*
 * Carries the message for failures raised while fetching scenarios from a camera.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    [Serializable]
    internal class AoaApiException : Exception {
        public AoaApiException(string message) : base(message) {
        }
    }
}
