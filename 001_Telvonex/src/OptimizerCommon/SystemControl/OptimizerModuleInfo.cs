/*
 * Callback delegate that takes no arguments and returns a Module.
 */
namespace Telvonex.OptimizerCommon.SystemControl
{
	internal delegate Module ModuleInfoCallback();
}
