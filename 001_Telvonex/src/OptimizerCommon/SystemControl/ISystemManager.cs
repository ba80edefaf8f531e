/*
 * Asynchronously requests the machine list given a wait time, and reports the connection count.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.SystemControl
{
	internal interface ISystemManager
	{
		System.Threading.Tasks.Task<ICollection<Machine>> RequestMachineListAsync(TimeSpan wait);
		int ConnectionCount { get; }
	}
}
