/*
 * Represents one account group record, keyed by an account ID and holding the last four
 * characters, balance and segment name read from the database. Load runs a stored procedure with
 * the ID and copies the first returned row into the fields through SetValues. It records the
 * outcome in the inherited message number, text and code. The AccountGroups collection uses the
 * reader overload of SetValues to build each of its members.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	public class AccountGroup : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// Result-set column names shared by both SetValues overloads; each must match a column the
		/// procedure returns.
		/// </summary>
		private const string ACCOUNTIDFIELD				= "AccountID";
		private const string LAST4FIELD					= "Last4";
		private const string ACCTBALFIELD					= "AccountBalance";
		private const string SEGMENTNAMEFIELD				= "SegmentName";

		/// <summary>
		/// accountId is the key passed to the procedure and, when positive, makes Loaded report
		/// true.
		/// </summary>
		protected int accountId								= 0;
		protected string last4 								= "";
		protected decimal accountBalance					= 0;
		protected string segmentName						= "";
	
		#region Constructors
		public AccountGroup() : base() {}
		public AccountGroup(int accountId) : this()	{ this.accountId = accountId; }
		#endregion
		
		#region Protected Properties
		
		/// <summary>
		/// Virtual so a derived class can point Load at another procedure; the base returns a fixed
		/// name.
		/// </summary>
		protected virtual string SP_GETACCOUNTGROUPBYACCOUNTID
		{ get {return "GetAccountGroupByAccountID";} }
		#endregion
		#region Public Properties
		public virtual  int AccountId					{ get { return accountId; } set { accountId = value; } }
		public virtual  string SegmentName				{ get { return segmentName; } set { segmentName = value; } }
		public virtual  string Last4					{ get { return last4; } set { last4 = value; } }
		public virtual decimal AccountBalance			{ get { return accountBalance; } set { accountBalance = value; } }

		#endregion
		#region Database Manipulation Methods
		/// <summary>
		/// Loads this instance by accountId. Success sets message number 0. No matching row sets
		/// 1000 and a message parameter holding the ID, and the fields keep their previous values.
		/// Failures come out as VaultException, never as messages.
		/// </summary>
		public virtual  void Load()
		{
			string location						= "";
			SqlDataReader reader				= null;
			SqlAccessor dataAccess				= null;
			ArrayList ProcedureParameters				= null;

			try
			{
				

				// Each location value tags the step that was running, so a later failure carries
				// it in the wrapped exception text.
				location = "Creating instances of objects";

				dataAccess = new SqlAccessor(ConnectionStringKey);
				ProcedureParameters = new ArrayList();

				location = "Retrieving data";
				ProcedureParameters.Add(new SqlAccessor.Parameter("@AccountId", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, accountId));
				reader = dataAccess.RunSPReturnDataReader(SP_GETACCOUNTGROUPBYACCOUNTID, ref ProcedureParameters);
      
				// Only the first row is used; any further rows are ignored.
				if (reader.Read()) 
				{ 
					SetValues(reader); 
					messageNumber  = 0;
					messageText    = " Account Group Loaded Successfully";
					messageCode    = "Business.Membership.AccountGroup.Load.AccountGroupSuccessful";
				} 
				else 
				{
					messageNumber  = 1000;
					messageText    = "No Account Group record was found for the accountid: " + accountId.ToString();
					messageCode    = "Business.Membership.AccountGroup.Load.AccountGroupsNotFound";
					((Hashtable)messageParams).Add("#m#AccountId#m#", accountId);
				}

			} 
			catch (VaultException vaultException) 
			{ 
				// VaultException is passed to Handle and then rethrown; any other exception is
				// wrapped below with the current location.
				vaultException.Handle(vaultException); 
				throw(vaultException); 
			}
			catch (Exception e) 
			{ 
				throw new VaultException(e, "", "Load (" + location + ")" ); 
			}
			finally
			{
				ProcedureParameters = null;
				dataAccess = null;
				// The reader is closed here, so it is released whether the load succeeded, found
				// nothing or threw.
				if (reader != null)				{ reader.Close(); reader = null; }
			} 
		}
		
		
		/// <summary>
		/// Copies the four columns from the row the reader is on, so the caller must already have
		/// called Read and got true. Fields are read in a fixed order, and location names the field
		/// being read when one fails.
		/// </summary>
		public virtual  void SetValues(SqlDataReader reader)
		{
			string location = "";
			try
			{
				location = "Getting AccountID from the reader";
				accountId = SqlAccessor.GetIntValue(reader, ACCOUNTIDFIELD);

				location = "Getting last4 from the reader";
				last4 = SqlAccessor.GetStringValue(reader, LAST4FIELD);

				location = "Getting accountBalance from the reader";
				accountBalance = SqlAccessor.GetDecimalValue(reader, ACCTBALFIELD);

				location = "Getting segmentname from the reader";
				segmentName = SqlAccessor.GetStringValue(reader, SEGMENTNAMEFIELD);
			}
			catch (VaultException vaultException)
			{
				vaultException.Handle(vaultException);
				throw(vaultException);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location);
			}
		}


		/// <summary>
		/// Same mapping as the reader overload, but taken from a DataRowView.
		/// </summary>
		public virtual  void SetValues(DataRowView row)
		{
			string location = "";
			try
			{
				location = "Getting AccountID from the row";
				accountId = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.GetIntValue(row, ACCOUNTIDFIELD);

				location = "Getting Last4 from the row";
				last4 = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.GetStringValue(row, LAST4FIELD);

				location = "Getting accountBalance from the row";
				accountBalance = SqlAccessor.GetDecimalValue(row, ACCTBALFIELD);

				location = "Getting segmentname from the row";
				segmentName = SqlAccessor.GetStringValue(row, SEGMENTNAMEFIELD);
			}
			catch (VaultException vaultException)
			{
				vaultException.Handle(vaultException);
				throw(vaultException);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location);
			}
		}
		
		/// <summary>
		/// Derived from the key rather than from Load: an accountId of 7 gives true, while 0 or -3
		/// gives false.
		/// </summary>
		public bool Loaded	{ get { if (accountId > 0) { return true; } else { return false; } } }

		public void Save() { throw new NotImplementedException(); }

		public void Save(ref SqlConnection conn, ref SqlTransaction trans) { throw new NotImplementedException(); } 
		 
		#endregion
	}
}
