using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Telvonex.OptimizerCommon.SystemControl
{
	/// <summary>
	/// Provides functionality for working with dns names.
	/// </summary>
	internal static class DnsNameHelper
	{
		/// <summary>
		/// Tries to get list of IP addresses from current DNS name.
		/// </summary>
		/// <param name="hostname">Input hostname to convert into IP list.</param>
		/// <param name="ipList">Output list of IP addresses</param>
		/// <returns>Returns true if hostname successfully converted.</returns>
		public static bool TryGetIpAddressesFromDnsName(string hostname, out List<IPAddress> ipList)
		{
			try
			{
				// A resolution failure is reported by returning false with an empty list. Only the
				// caught exception decides the outcome.
				ipList = new List<IPAddress>(Dns.GetHostAddresses(hostname));
				return true;
			}

			catch (Exception e)
			{
				// SocketException is treated as an ordinary lookup failure and is not tracked.
				if (!(e is SocketException))
					Tracker.Instance.TrackError("Get IP List Error", e, $"Hostname: {hostname}");
			}

			ipList = new List<IPAddress>();
			return false;
		}

		/// <summary>
		/// Checks whether the specified DNS name matches the current machine by resolving <paramref name="hostname"/>
		/// to a list of IP addresses, and then compares it to the supplied <paramref name="ipList"/>.
		/// </summary>
		/// <param name="hostname">DNS name to check.</param>
		/// <param name="ipList">IP addresses used as reference.</param>
		public static bool IsSameMachine(string hostname, List<IPAddress> ipList)
		{
			// Returns true when any resolved address equals any address in ipList. A failed lookup
			// or an empty list gives false.
			bool status = false;
			//Resolve the hostname to a machine list( containing ip addresses)
			if (TryGetIpAddressesFromDnsName(hostname, out List<IPAddress> list))
			{
				//Find match between recording server machine ip addresses and management server machine ip addresses
				status = list.Any(ip => ipList.Any(ip2 => ip2.Equals(ip)));
			}

			return status;
		}
	}
}
