/*
 * Describes one machine for display: its name, the IP list it was given, and three thread-safe
 * string-keyed collections of modules, sessions and services that other code fills. ToString
 * renders all of it as an indented multi-line text block, with each entry formatted by its own
 * ToString.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Net;
using System.Text;

namespace Telvonex.OptimizerCommon.SystemControl
{
	[Localizable(false)]
	internal class Machine
	{
		public ConcurrentDictionary<string, Module> ModuleList { get; } = new ConcurrentDictionary<string, Module>();

		public ConcurrentDictionary<string, Session> SessionList { get; } = new ConcurrentDictionary<string, Session>();

		public ConcurrentDictionary<string, Service> ServiceList { get; } = new ConcurrentDictionary<string, Service>();

		/// <summary>
		/// The IP list is stored by reference, so later changes to the caller's list show up in
		/// IpAddresses.
		/// </summary>
		public Machine(string name, System.Collections.Generic.List<IPAddress> ipAddressList)
		{
			Name = name;
			IpAddresses = ipAddressList;
		}

		public string Name { get; }
		public System.Collections.Generic.List<IPAddress> IpAddresses { get; }

		/// <summary>
		/// Prints a header line, then one tab-indented section per collection, listing entries in
		/// the dictionaries' enumeration order.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Machine: " + Name);

			sb.AppendLine("\tModules:");
			foreach (Module module in ModuleList.Values)
			{
				sb.AppendLine($"\t\t{module}");
			}

			sb.AppendLine("\tSessions:");
			foreach (Session session in SessionList.Values)
			{
				sb.AppendLine($"\t\t{session}");
			}

			sb.AppendLine("\tServices:");
			foreach (var service in ServiceList.Values)
			{
				sb.AppendLine($"\t\t{service}");
			}

			return sb.ToString();
		}
	}
}
