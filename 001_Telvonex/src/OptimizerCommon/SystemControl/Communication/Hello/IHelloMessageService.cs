/*
 * Builds hello request and response messages from a module type and version, with the response
 * adding a status, and parses a message into HelloMessageData.
 */
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
	internal interface IHelloMessageService
	{
		Message CreateRequest(ModuleType moduleType, System.Version moduleVersion);
		Message CreateResponse(ModuleType moduleType, System.Version moduleVersion, string status);
		HelloMessageData ParseMessage(Message message);
	}
}
