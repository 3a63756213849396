using System;
using System.Diagnostics;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Logging
{
	/// <summary>
	/// Writes the exceptions that VaultException is asked to log to the trace listeners that the
	/// caller's .config file sets up.
	/// </summary>
	public static class Logger
	{
		public static void WriteException(Exception exception)
		{
			Trace.TraceError("{0}", exception);
		}
	}
}
