/*
 * Holds one module's name, type, version and optional status, and formats them as "Name (Version)"
 * or "Name (Version) - Status".
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.SystemControl
{
	[Localizable(false)]
	internal class Module
	{
		public Module(ModuleType type, Version version, string name = null, string status = null)
		{
			Name = type.AsDisplayString();
			// AsDisplayString falls back to the enum name when a type has no display text, so a
			// caller-supplied name is used only in that case.
			if (Name.Equals(type.ToString()) && !string.IsNullOrEmpty(name))
			{
				Name = name;
			}

			Type = type;
			Version = version;
			Status = status;
		}
		public string Name { get; }
		public ModuleType Type { get; }
		public Version Version { get; }
		public string Status { get; }

		public override string ToString()
		{
			if (string.IsNullOrEmpty(Status))
			{
				return $"{Name} ({Version})";
			}
			else
			{
				return $"{Name} ({Version}) - {Status}";
			}
		}
	}
}
