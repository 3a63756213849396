using System;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit.Logging;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// The exception every business class throws. It keeps the original exception as its
	/// InnerException, the block that was running when it failed, a message that may be shown to
	/// a user, and the call stack that the catch blocks add to through Handle.
	/// </summary>
	public class VaultException : Exception
	{
		/// <summary>
		/// Message a page may show to a user in place of the system error.
		/// </summary>
		public const string DISPLAY_SYSTEM_ERROR_MESSAGE = "A system error has occurred. Please try again later.";

		private string displayMessage = "";
		private string blockName = "";
		private ArrayList callStack = new ArrayList();

		public VaultException(string message) : base(message)
		{
		}

		public VaultException(Exception innerException, string displayMessage)
			: this(innerException, displayMessage, "", false, false)
		{
		}

		public VaultException(Exception innerException, string displayMessage, string blockName)
			: this(innerException, displayMessage, blockName, false, false)
		{
		}

		public VaultException(Exception innerException, string displayMessage, string blockName, bool logException)
			: this(innerException, displayMessage, blockName, logException, false)
		{
		}

		/// <param name="source">The object whose call failed; its type is added to the call stack.</param>
		public VaultException(Exception innerException, object source, string blockName)
			: this(innerException, "", blockName, true, false)
		{
			if (source != null)
			{
				this.callStack.Add(source.GetType().FullName);
			}
		}

		/// <param name="innerException">The exception that was caught.</param>
		/// <param name="displayMessage">Message that may be shown to a user.</param>
		/// <param name="blockName">The block that was running when the exception was caught.</param>
		/// <param name="logException">Write the exception to the log.</param>
		/// <param name="displayToUser">The display message is meant for the user.</param>
		public VaultException(Exception innerException, string displayMessage, string blockName, bool logException, bool displayToUser)
			: base(blockName + ": " + (innerException == null ? "" : innerException.Message), innerException)
		{
			this.displayMessage = displayMessage;
			this.blockName = blockName;
			this.callStack.Add(blockName);
			if (logException)
			{
				Logger.WriteException(this);
			}
		}

		public virtual string DisplayMessage { get { return this.displayMessage; } }

		public virtual string BlockName { get { return this.blockName; } }

		/// <summary>
		/// The block names and locations the exception passed through, innermost first.
		/// </summary>
		public virtual string[] CallStack { get { return (string[])this.callStack.ToArray(typeof(string)); } }

		/// <summary>
		/// Records that the exception passed through the caller's catch block before it is rethrown.
		/// </summary>
		public virtual void Handle()
		{
			this.Handle(this, "");
		}

		public virtual void Handle(VaultException exception)
		{
			this.Handle(exception, "");
		}

		public virtual void Handle(VaultException exception, string location)
		{
			if (exception != null && exception != this)
			{
				this.callStack.AddRange(exception.callStack);
			}
			if (location != null && location.Length > 0)
			{
				this.callStack.Add(location);
			}
		}
	}
}
