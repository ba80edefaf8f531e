/*
 * Holds a service's id, server type and online flag; ToString shows the server type followed by
 * "(Online)" or "(Offline)".
 */
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.SystemControl
{
	[Localizable(false)]
	internal class Service
	{
		public Service(string id, string serverType, bool isOnline)
		{
			Id = id;
			ServerType = serverType;
			IsOnline = isOnline;
		}

		public string Id { get; }
		public string ServerType { get; }
		public bool IsOnline { get; }

		public override string ToString()
		{
			return ServerType + " (" + (IsOnline ? "Online" : "Offline") + ")";
		}
	}
}
