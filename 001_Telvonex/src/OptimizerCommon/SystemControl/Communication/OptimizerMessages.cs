/*
 * Holds the message ids that Communicator filters on and SystemManager sends and compares. Both
 * sides must use identical strings, because matching is exact.
 */
namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    [System.ComponentModel.Localizable(false)]
    static class OptimizerMessages
    {
        public static readonly string HelloRequest = "Optimizer.Hello.v1";
        public static readonly string HelloResponse = "Optimizer.HelloResponse.v1";

        public static readonly string DewarpLiveStarted = "TelvonexOptimizer.Dewarp.LiveStarted";
        public static readonly string VideoObjectQuery = "Optimizer.VideoObjectQuery.v1";
        public static readonly string SelectDashboardCameraView = "Optimizer.SelectDashboardCameraView.v1";
    }
}
