using System;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Base of every business object: the outcome of the last call (message number, text, code
	/// and parameters) and the key of the connection string its data comes from.
	/// </summary>
	public abstract class VaultObjectBase
	{
		/// <summary>
		/// Message number of a call that succeeded.
		/// </summary>
		public const int SUCCESS = 0;

		/// <summary>
		/// Message numbers shared by all business objects; subclasses add their own.
		/// </summary>
		public class Messages
		{
			public const int Success = 0;
		}

		protected int messageNumber = SUCCESS;
		protected string messageText = "";
		protected string messageCode = "";
		protected Hashtable messageParams = new Hashtable();
		protected string connectionStringKey = SqlAccessor.DEFAULTCONNECTIONSTRINGKEY;

		public virtual int MessageNumber { get { return this.messageNumber; } }

		public virtual string MessageText { get { return this.messageText; } }

		public virtual string MessageCode { get { return this.messageCode; } }

		public virtual Hashtable MessageParams { get { return this.messageParams; } }

		/// <summary>
		/// Key of the connection string in the caller's .config file.
		/// </summary>
		public virtual string ConnectionStringKey
		{
			get { return this.connectionStringKey; }
			set { this.connectionStringKey = value; }
		}
	}
}
