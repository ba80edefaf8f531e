using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Templates.Collections;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
	/// <summary>
	/// A simple library to deliver "stock" chart templates
	/// </summary>
	internal class TemplateLibrary
	{
		/// <summary>
		/// Builds every concrete ITemplateCollection in this assembly's collections namespace through
		/// its parameterless constructor; a collection without one, or whose constructor throws,
		/// makes this constructor throw.
		/// </summary>
		public TemplateLibrary()
		{
			// generate a TemplateCollection per type that implements ITemplateCollection
			var collections = System.Reflection.Assembly.GetExecutingAssembly().LoadableTypes().Where(
				a => a.Namespace == typeof(ITemplateCollection).Namespace
					&& typeof(ITemplateCollection).IsAssignableFrom(a)
					&& !a.IsInterface
					&& !a.IsAbstract)
				.Select(a => (ITemplateCollection)Activator.CreateInstance(a)).ToList();

			// Templates are gathered once here; a collection's later changes, such as a flipped
			// feature flag, show only in a new library.
			Templates = collections.SelectMany(l => l.GetTemplates()).ToList();
		}

		public IList<ChartTemplate> Templates { get; }
	}
}
