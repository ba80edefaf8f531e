/*
 * Holds a session's id, user and type; ToString shows the user followed by the type in
 * parentheses.
 */
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.SystemControl
{
	[Localizable(false)]
	internal class Session
	{
		public Session(string id, string user, string type)
		{
			Id = id;
			User = user;
			Type = type;
		}

		public string Id { get; }
		public string User { get; }
		public string Type { get; }

		public override string ToString()
		{
			return User + " (" + Type + ")";
		}
	}
}
