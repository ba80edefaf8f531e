/*
 * Exception for schema errors, which can wrap an optional inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telvonex.EventExplorer.Dashboard.Data
{
	[Serializable]
	public class SchemaException : Exception
	{
		public SchemaException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}
		
		/// <summary>
		/// Copies the inner exception's message, or passes null when there is no inner exception.
		/// </summary>
		public SchemaException(Exception innerException = null)
			: base(innerException?.Message, innerException)
		{
		}
	}
}
