using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// Account history record of an account.
	/// </summary>
	public class AccountHistory:VaultObjectBase, iVaultDataObject
	{
		// Class variables
		protected int accountHistoryId=0;
		protected DateTime historyDate;
		protected string logonUser="";
		protected bool followUp = false;
		protected string comment="";
		protected int importBatchId=0;
		protected int customerId=0;
		protected int sourceId=0;
		protected string sourceCode="";
		protected string sourceDescription="";
		protected int exportBatchId=0;
		protected int accountHistoryTypeId=0;
		protected string accountHistoryTypeCode="";
		protected string accountHistoryTypeName="";
		protected int accountId=0;
		protected string accountNumber = "";
		protected int parentAccountHistoryID = 0;
		protected string subClientNumber; //org.subclientnumber(nvarchar 30); Not null
		protected bool isPointAdjustment;//org.ispointadjustment(bit); Y/N or blank
		protected string productNumber;// org.productnumber(nvarchar(3))
		protected string projectNumber;//org.projectnumber (nvarchar 25)
		protected string subProjectNumber;//org.SubProjectNumber(nvarchar 8)
		protected decimal pointAdjustmentAmount; //org.points (Int); This should be stored as int on the DB.
		protected string pointType; //org.points POINT-TYPE(nvarchar 24);
		private const string ACCOUNTHISTORYIDFIELD = "AccountHistoryID";
		private const string HISTORYDATEFIELD = "HistoryDt";
		private const string LOGONUSERFIELD = "LogonUser" ;
		private const string FOLLOWUPFIELD = "FollowUpFl";
		private const string COMMENTFIELD = "Comment"  ;
		private const string IMPORTBATCHIDFIELD = "ImportBatchID";
		private const string CUSTOMERIDFIELD = "CustomerId";
		private const string SOURCEIDFIELD = "SourceId";
		private const string SOURCECODEFIELD = "SourceCd";
		private const string SOURCEDESCRFIELD = "SourceDescription";
		private const string EXPORTBATCHIDFIELD = "ExportBatchID";
		private const string ACCOUNTHISTORYTYPEIDFIELD = "AccountHistoryTypeId";
		private const string ACCOUNTHISTORYTYPECODEFIELD = "AccountHistoryTypeCode";
		private const string ACCOUNTHISTORYTYPENAMEFIELD = "AccountHistoryTypeName";
		private const string ACCOUNTIDFIELD = "AccountId";
		private const string ACCOUNTNUMBERFIELD = "ExternalAccount";
		private const string PARENTACCOUNTHISTORYFIELD = "ParentAccountHistoryID";
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get 
			{
				return "SaveExistingAccountHistory";
			}
		}
		protected virtual string SP_SAVENEWNAME
		{
			get 
			{
				return "SaveNewAccountHistory";
			}
		}
		protected virtual string SP_SAVENEWADJUSTMENTNAME
		{
			get 
			{
				return "SaveNewAdjustment";
			}
		}
		protected virtual string SP_SAVENEWCALLFOLLOWUPNAME
		{
			get 
			{
				return "SaveNewCallFollowUpQueue";
			}
		}
		protected virtual string SP_GETBYIDNAME
		{
			get 
			{
				return "GetAccountHistory";
			}
		}

		#region *** Constructors ***
		// Constructors
		public AccountHistory():base()
		{
		}
		public AccountHistory(string logonUser, bool followUp, string comment, int customerId, int accountId, string accountHistoryTypeCode):this()
		{
			this.logonUser = logonUser;
			this.followUp = followUp;
			this.comment = comment;
			this.customerId = customerId;
			this.accountId = accountId;
			this.accountHistoryTypeCode = accountHistoryTypeCode;
		}
		public AccountHistory(string logonUser, bool followUp, string comment, int customerId, int accountId, string accountHistoryTypeCode, 
			int importBatchId, string sourceCode, int exportBatchId):this(logonUser, followUp, comment, customerId, accountId, accountHistoryTypeCode)
		{
			this.importBatchId = importBatchId;
			this.sourceCode = sourceCode;
			this.exportBatchId = exportBatchId;
		}
		#endregion

		#region *** Properties ***

		public string AccountNumber
		{
			get{return accountNumber;}
			set{accountNumber = value;}
		}
		/// <summary>
		/// Account History id property.
		/// </summary>
		public virtual int AccountHistoryId
		{
			get{return accountHistoryId;}
			set{accountHistoryId = value;}
		}
		/// <summary>
		/// History Date
		/// </summary>
		public virtual DateTime HistoryDate
		{
			get{return historyDate;} 
			set{historyDate = value;}
		}
		/// <summary>
		/// LogonUser
		/// </summary>
		public virtual string LogonUser
		{
			get{return logonUser;} 
			set{logonUser = value;}
		}
		/// <summary>
		/// FollowUp
		/// </summary>
		public virtual bool FollowUp
		{
			get{return followUp;}
			set{followUp = value;}
		}
		/// <summary>
		/// Comment
		/// </summary>
		public virtual string Comment
		{
			get{return comment;} 
			set{comment = value;}
		}
		/// <summary>
		/// Prtoperty that returns CustomerId
		/// </summary>
		public virtual int CustomerId
		{
			get{return customerId;}
			set{customerId = value;}
		}
		/// <summary>
		/// Property that returns SourceId
		/// </summary>
		public virtual int SourceId
		{
			get{return sourceId;}
		}
		/// <summary>
		/// Property that returns and sets SourceCode
		/// </summary>
		public virtual string SourceCode
		{
			get{return sourceCode;} 
			set{sourceCode = value;}
		}
		/// <summary>
		/// Property that returns SourceDescription
		/// </summary>
		public virtual string SourceDescription
		{
			get{return sourceDescription;}
		}
		/// <summary>
		/// Property that returns AccountHistoryTypeId
		/// </summary>
		public virtual int AccountHistoryTypeId
		{ 
			get{return accountHistoryTypeId;}
		}
		/// <summary>
		/// Property that returns and sets AccountHistoryTypeCode
		/// </summary>
		public virtual string AccountHistoryTypeCode
		{
			get{return accountHistoryTypeCode;}
			set{accountHistoryTypeCode = value;}
		}
		/// <summary>
		/// Property that returns AccountHistoryTypeName
		/// </summary>
		public virtual string AccountHistoryTypeName
		{
			get{return accountHistoryTypeName;}
		}
		/// <summary>
		/// Property that returns and sets AccountId
		/// </summary>
		public virtual int AccountId
		{
			get{return accountId;}
			set{accountId = value;}
		}
		/// <summary>
		/// Property that returns ImportBatchId
		/// </summary>
		public virtual int ImportBatchId
		{
			get{return importBatchId;}
		}
		/// <summary>
		/// Property that returns ExportBatchId
		/// </summary>
		public virtual int ExportBatchId
		{
			get{return exportBatchId;}
		}
		/// <summary>
		/// Property that indicates whether the object is loaded with db values.
		/// It returns true if AccountHistoryId is not 0.
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				// Loaded depends only on a nonzero id, so setting AccountHistoryId by hand makes
				// Save treat the object as an existing record and update it.
				return(!accountHistoryId.Equals(0));
			}
		}
		/// <summary>
		/// Read-write. Gets or sets parent account history id.
		/// </summary>
		public virtual int ParentAccountHistoryId
		{
			get
			{
				return this.parentAccountHistoryID;
			}
			set
			{
				this.parentAccountHistoryID = value;
			}
		}

		/// <summary>
		/// Sub client number.
		/// </summary>
		public virtual string SubClientNumber
		{
			get
			{
				return subClientNumber;
			}
			set
			{
				subClientNumber = value;
			}
		}

		/// <summary>
		/// product number.
		/// </summary>
		public virtual string ProductNumber
		{
			get
			{
				return productNumber;
			}
			set
			{
				productNumber = value;
			}
		}

		/// <summary>
		/// project number.
		/// </summary>
		public virtual string ProjectNumber
		{
			get
			{
				return projectNumber;
			}
			set
			{
				projectNumber = value;
			}
		}

		/// <summary>
		/// Sub project number.
		/// </summary>
		public virtual string SubProjectNumber
		{
			get
			{
				return subProjectNumber;
			}
			set
			{
				subProjectNumber = value;
			}
		}

		/// <summary>
		/// Point adjustment amount. 
		/// </summary>
		public virtual decimal PointAdjustmentAmount
		{
			get
			{
				return pointAdjustmentAmount;
			}
			set
			{
				pointAdjustmentAmount=value;
			}
		}

		/// <summary>
		/// Point type
		/// </summary>
		public virtual string PointType
		{
			get
			{
				return pointType;
			}
			set
			{
				pointType = value;
			}
		}

		/// <summary>
		/// Indicates if it is point adjustment.
		/// </summary>
		public virtual bool IsPointAdjustment
		{
			get
			{
				return isPointAdjustment;
			}
			set{
				isPointAdjustment = value;
			}
		}

		#endregion

		#region *** public methods ***

		/// <summary>
		/// Loads based on AccountHistoryId
		/// </summary>
		public virtual void Load()
		{
			string location = "";
			SqlDataReader reader = null;
			SqlAccessor accessor = null;
			ArrayList parameters= null;
			try
			{
				// initialize output parameters
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				location = "Creating instances of objects";
				accessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				// With a zero id no query runs and no message is set, so messageNumber stays 0 and
				// a caller cannot tell this case apart from a successful load.
				if (IsValidAccountHistoryId())
				{
					//Now that everything is Valid, Loading them into the Output Parameter.
					location = "Retrieving data";
					parameters.Add(new SqlAccessor.Parameter("@AccountHistoryID", 
						SqlAccessor.DataTypes.INT, 
						SqlAccessor.ParamDirections.INPUT,
						accountHistoryId,
						4));

					// The reader is closed in the finally block whether or not a row was read or
					// an exception was thrown.
					reader = (SqlDataReader)accessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
					if (reader.Read())
					{
						SetValues(reader);
						messageNumber=0;
					}
					else
					{
						// A missing row is reported through messageNumber rather than an
						// exception, and the object's fields are left as they were.
						messageNumber = 1000;
						messageText = "No account history record was found for the id: " + accountHistoryId.ToString();
						messageCode = "Business.Membership.AccountHistory.Load.AccountHistoryNotFound";
						messageParams.Add("#m#AccountHistoryId#m#", accountHistoryId);
					}
				}
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch(Exception ex)
			{
				//The Admin property is being set to true. Please update if required.
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Loads based on AccountHistoryId given as a parameter.
		/// </summary>
		public virtual void Load(int accountHistoryId)
		{
			string location = "";
			try
			{
				location = "Loading for account history id: " + accountHistoryId.ToString();
				// The id is stored on the object before loading, so it stays set even if no row is
				// found.
				this.accountHistoryId = accountHistoryId;
				Load();
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch(Exception ex)
			{
				//The Admin property is being set to true. Please update if required.
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// Save existing or insert new account history record.  This is public, will do a 
		/// transaction and make connections on its own.
		/// </summary>
		public virtual void Save()
		{
			string location = "";
			//initialize output parameters

			messageCode = "";
			messageParams.Clear();

			try
			{
				//If the object has not loaded, then insert a new record and get the id.
				if (!Loaded)
				{
					location = "Calling AccountHistory.SaveNew";
					SaveNew();
				}
				//If the object has loaded, then update the record using the id we have.
				else
				{
					location = "Calling AccountHistory.SaveExisting";
					SaveExisting();
				}
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch(Exception ex)
			{
				//The Admin property is being set to true for Save purposes.
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// Save existing or insert new account history record.  This is public, will use an existing transaction and 
		/// make connections on its own.
		/// </summary>
		/// <param name="conn">SQL connection to use in the transaction.</param>
		/// <param name="trans">The transaction being used.</param>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string location = "";
			//initialize output parameters
			messageCode = "";
			messageParams.Clear();

			try
			{
				//If the object has not loaded, then insert a new record and get the id.
				if (!Loaded)
				{
					location = "Calling AccountHistory.SaveNew using a transaction";
					// This overload passes the caller's connection and transaction through
					// unchanged; the caller is responsible for committing or rolling back.
					SaveNew(ref conn, ref trans);
				}
					//If the object has loaded, then update the record using the id we have.
				else
				{
					location = "Calling AccountHistory.SaveExisting using a transaction";
					SaveExisting(ref conn, ref trans);
				}
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch(Exception ex)
			{
				//The Admin property is being set to true for Save purposes.
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method sets the values for all of the members of this object from
		/// the values in a sqldatareader row object
		/// </summary>
		/// <param name="reader">A sqldatareader that should be in position to read the values for this object.</param>
		// Entry:        Data Reader for all the Account History Fields
		// Exit:        Entire Account History object is loaded
		public virtual void SetValues(SqlDataReader reader)
		{
			string location = "";
			try
			{
				//Initialize output parameters
				messageCode = "";
				messageParams.Clear();

				location = "Getting accountHistoryID from the reader";
				// Each field is read by column name, so the procedure's result set must contain
				// every one of these columns; the location text names the column that failed.
				accountHistoryId = SqlAccessor.GetIntValue(reader, ACCOUNTHISTORYIDFIELD);

				location = "Getting historyDt from the reader";
				historyDate = SqlAccessor.GetDateTimeValue(reader, HISTORYDATEFIELD);

				location = "Getting accountId from the reader";
				accountId = SqlAccessor.GetIntValue(reader, ACCOUNTIDFIELD);

				location = "Getting customerId from the reader";
				customerId = SqlAccessor.GetIntValue(reader, CUSTOMERIDFIELD);

				location = "Getting logonUser from the reader";
				logonUser = SqlAccessor.GetStringValue(reader, LOGONUSERFIELD);

				location = "Getting followUp from the reader";
				followUp = SqlAccessor.GetBoolValue(reader, FOLLOWUPFIELD);

				location = "Getting comment from the reader";
				comment = SqlAccessor.GetStringValue(reader, COMMENTFIELD);

				location = "Getting importBatchId from the reader";
				importBatchId = SqlAccessor.GetIntValue(reader, IMPORTBATCHIDFIELD);

				location = "Getting sourceId from the reader";
				sourceId = SqlAccessor.GetIntValue(reader, SOURCEIDFIELD);

				location = "Getting sourceCode from the reader";
				sourceCode = SqlAccessor.GetStringValue(reader, SOURCECODEFIELD);

				location = "Getting sourceDescr from the reader";
				sourceDescription = SqlAccessor.GetStringValue(reader, SOURCEDESCRFIELD);

				location = "Getting accountHistoryTypeId from the reader";
				accountHistoryTypeId = SqlAccessor.GetIntValue(reader, ACCOUNTHISTORYTYPEIDFIELD);

				location = "Getting accountHistoryTypeCode from the reader";
				accountHistoryTypeCode = SqlAccessor.GetStringValue(reader, ACCOUNTHISTORYTYPECODEFIELD);

				location = "Getting accountHistoryTypeName from the reader";
				accountHistoryTypeName = SqlAccessor.GetStringValue(reader, ACCOUNTHISTORYTYPENAMEFIELD);

				location = "Getting exportBatchId from the reader";
				exportBatchId = SqlAccessor.GetIntValue(reader, EXPORTBATCHIDFIELD);

				location = "Getting AccountNumber from the reader";
				accountNumber = SqlAccessor.GetStringValue(reader, ACCOUNTNUMBERFIELD);

				location = "Getting ParentAccountHistoryID from the reader";
				// A NULL parent in the database is read back the same way any other missing int is
				// read; when it comes back as 0, saving sends it as NULL again.
				parentAccountHistoryID = SqlAccessor.GetIntValue(reader, PARENTACCOUNTHISTORYFIELD);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		/// <summary>
		/// This method sets the values for all of the members of this object from
		/// the values in a datarowview object
		/// </summary>
		/// <param name="row">A datarow that should be in position to read the values for this object.</param>
		/// <entry>Data Row for Account History</entry>
		/// <exit>Entire Account History object is loaded</exit>
		public virtual void SetValues(DataRowView row)
		{
			string location = "";
			try
			{
				//Initialize output parameters
				messageCode = "";
				messageParams.Clear();

				location = "Getting accountHistoryID from the dataset";
				accountHistoryId = SqlAccessor.GetIntValue(row, ACCOUNTHISTORYIDFIELD);

				location = "Getting historyDt from the dataset";
				historyDate = SqlAccessor.GetDateTimeValue(row, HISTORYDATEFIELD);

				location = "Getting accountId from the dataset";
				accountId = SqlAccessor.GetIntValue(row, ACCOUNTIDFIELD);

				location = "Getting customerId from the dataset";
				customerId = SqlAccessor.GetIntValue(row, CUSTOMERIDFIELD);

				location = "Getting logonUser from the dataset";
				logonUser = SqlAccessor.GetStringValue(row, LOGONUSERFIELD);

				location = "Getting followUp from the dataset";
				followUp = SqlAccessor.GetBoolValue(row, FOLLOWUPFIELD);

				location = "Getting comment from the dataset";
				comment = SqlAccessor.GetStringValue(row, COMMENTFIELD);

				location = "Getting importBatchId from the dataset";
				importBatchId = SqlAccessor.GetIntValue(row, IMPORTBATCHIDFIELD);

				location = "Getting sourceId from the dataset";
				sourceId = SqlAccessor.GetIntValue(row, SOURCEIDFIELD);

				location = "Getting sourceCode from the dataset";
				sourceCode = SqlAccessor.GetStringValue(row, SOURCECODEFIELD);

				location = "Getting sourceDescr from the dataset";
				sourceDescription = SqlAccessor.GetStringValue(row, SOURCEDESCRFIELD);

				location = "Getting accountHistoryTypeId from the dataset";
				accountHistoryTypeId = SqlAccessor.GetIntValue(row, ACCOUNTHISTORYTYPEIDFIELD);

				location = "Getting accountHistoryTypeCode from the reader";
				accountHistoryTypeCode = SqlAccessor.GetStringValue(row, ACCOUNTHISTORYTYPECODEFIELD);

				location = "Getting accountHistoryTypeName from the dataset";
				accountHistoryTypeName = SqlAccessor.GetStringValue(row, ACCOUNTHISTORYTYPENAMEFIELD);

				location = "Getting exportBatchId from the dataset";
				exportBatchId = SqlAccessor.GetIntValue(row, EXPORTBATCHIDFIELD);

				location = "Getting AccountNumber from the dataset";
				accountNumber = SqlAccessor.GetStringValue(row, ACCOUNTNUMBERFIELD);

				location = "Getting ParentAccountID from the dataset";
				parentAccountHistoryID = SqlAccessor.GetIntValue(row, PARENTACCOUNTHISTORYFIELD);                 
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		#endregion

		#region *** protected methods ***

		/// <summary>
		/// This method inserts a record in the AccountHistory table with the information in this object
		/// within its own transaction.
		/// </summary>
		// Purpose:        To Insert a new Account History record
		// Entry:        Account History record must be loaded with values.
		// Exit:        The record is inserted and the new id is set.
		// Uses:        SqlAccessor
		protected virtual void SaveNew()
		{
			string		location = "";
			SqlAccessor		sqlData = null;
			ArrayList		parameters= null;
			bool flag = false;
			SqlConnection con = null;
			SqlTransaction tran = null;
			try
			{
				location = "Creating instances of objects";
				sqlData = new SqlAccessor(ConnectionStringKey);

				// validate prior to saving
				if (!IsValidForSaveNew())
				{
					return;
				}

				parameters = new ArrayList();

				// get the input parameters
				BuildSaveNewParameters(ref parameters);

				// execute the procedure
				location = "Creating Customer History Record";
				// The connection and transaction start out null and are passed by ref, so the
				// accessor opens them here; the finally block only finalizes them when they were
				// actually created. A failure before this call leaves both null and nothing is
				// rolled back.
				accountHistoryId = sqlData.RunSPReturnNumber(SP_SAVENEWNAME, "@AccountHistoryID", ref parameters, ref con, ref tran);

				// The follow-up queue insert runs on the same connection and transaction as the
				// history insert, so both commit or roll back together.
				SaveAdditionalInformation(ref con, ref tran);
				// If SaveAdditionalInformation reports a message, this returns with flag still
				// false, so the finally block finalizes the transaction with false and the history
				// insert is not committed even though it ran without an exception.
				if (messageNumber != 0)
				{
					return;
				}

				// flag is set only after every step has succeeded; the finally block passes it to
				// FinalizeTransaction to decide the outcome.
				flag = true;
				messageText = "Account History Record: " + accountHistoryId.ToString() + " was inserted successfully.";
				messageCode = "Business.Membership.AccountHistory.SaveNew.AccountHistoryInsertSuccessful";
				messageParams.Add("#m#AccountHistoryId#m#", accountHistoryId);
			}
			catch (VaultException vEx)
			{
				flag = false;
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception ex)
			{
				flag = false;
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				//Close the Transaction and Connection
				if (tran != null)
					sqlData.FinalizeTransaction(ref tran, flag);

				if (con != null)
					sqlData.FinalizeConnection(ref con);

				parameters = null;
				sqlData = null;
			}
		}

		/// <summary>
		/// This method inserts a record in the AccountHistory table within an existing transaction.
		/// </summary>
		/// <param name="conn">SQLconnection to be used in the transaction.</param>
		/// <param name="trans">SQLtransaction to be used in the connection.</param>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string location = "";
			SqlAccessor sqlData = null;
			ArrayList parameters = null;
			try
			{
				if (!IsValidForSaveNew()) return;
				location = "Creating instances of objects";
				sqlData = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				BuildSaveNewParameters(ref parameters);
				location = "Creating Account History Record within a transaction";
				// The new id is assigned to accountHistoryId before the follow-up step runs,
				// because BuildSaveNewCallFollowUpQueueParameters reads this field. Reordering
				// these two calls would queue id 0 or a stale id.
				accountHistoryId = sqlData.RunSPReturnNumber(SP_SAVENEWNAME, "@AccountHistoryID", ref parameters, ref conn, ref trans);
				// This overload never commits or rolls back; the caller owns conn and trans and
				// must check MessageNumber to decide the outcome. A nonzero messageNumber here
				// means the history row is already inserted inside the caller's transaction.
				SaveAdditionalInformation(ref conn, ref trans);
				// On a follow-up failure this returns early and leaves the error message set by
				// SaveAdditionalInformation in place, so the caller sees that error and not a
				// success text.
				if (messageNumber != 0) return;
				messageText = "Account History Record: " + accountHistoryId.ToString() + " was inserted successfully.";
				messageCode = "Business.Membership.AccountHistory.SaveNew.AccountHistoryInsertSuccessful";
				messageParams.Add("#m#AccountHistoryId#m#", accountHistoryId);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				parameters = null;
				sqlData = null;
			}
		}

		/// <summary>
		/// This method updates a record in the AccountHistory table with the information in this object
		/// within its own transaction.
		/// </summary>
		// Purpose:        To Save an existing Account History record
		// Entry:        The id must be set
		// Exit:        The record will be updated on the AccountHistory table.
		// Uses:        SqlAccessor
		protected virtual void SaveExisting()
		{
			string		location = "";
			SqlAccessor		sqlData = null;
			ArrayList		parameters= null;
			bool flag = false;
			SqlConnection con = null;
			SqlTransaction tran = null;
			try
			{
				location = "Creating instances of objects";
				sqlData = new SqlAccessor(ConnectionStringKey);

				// validate prior to saving
				if (!IsValidForSaveExisting())
				{
					return;
				}

				parameters = new ArrayList();

				// get the input parameters
				BuildSaveExistingParameters(ref parameters);

				// execute the procedure
				location = "Updating Account History Record";
				// This update returns no value; a row that no longer exists is not detected here.
				sqlData.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref con, ref tran);

				flag = true;
				messageNumber = 0;
				messageText = "Account History Record: " + accountHistoryId.ToString() + " was updated successfully.";
				messageCode = "Business.Membership.AccountHistory.SaveExisting.AccountHistoryUpdateSuccessful";
				messageParams.Add("#m#AccountHistoryId#m#", accountHistoryId);
			}
			catch (VaultException vEx)
			{
				flag = false;
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception ex)
			{

				flag = false;
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				//Close the Transaction and Connection
				if (tran != null)
					sqlData.FinalizeTransaction(ref tran, flag);

				if (con != null)
					sqlData.FinalizeConnection(ref con);

				parameters = null;
				sqlData = null;
			}
		}

		/// <summary>
		/// This method saves records in the AccountHistory table within a transaction.
		/// </summary>
		/// <param name="conn">SQLconnection to be used in the transaction.</param>
		/// <param name="trans">SQLtransaction to be used in the connection.</param>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string location = "";
			SqlAccessor sqlData = null;
			ArrayList parameters = null;
			try
			{
				sqlData = new SqlAccessor(ConnectionStringKey);
				// The validation here comes after the accessor is created, unlike the insert
				// overload, but returning early leaves the caller's transaction untouched in both.
				if (!IsValidForSaveExisting()) return;
				location = "Creating instances of objects";
				parameters = new ArrayList();
				BuildSaveExistingParameters(ref parameters);
				location = "Updating Account History Record within a transaction";
				sqlData.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
				messageNumber = 0;
				messageText = "Account History Record: " + accountHistoryId.ToString() + " was updated successfully.";
				messageCode = "Business.Membership.AccountHistory.SaveExisting.AccountHistoryUpdateSuccessful";
				messageParams.Add("#m#AccountHistoryId#m#", accountHistoryId);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				parameters = null;
				sqlData = null;
			}
		}


		/// <summary>
		/// This method to save additional account in history within transaction.
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="trans"></param>
		protected virtual void SaveAdditionalInformation(ref SqlConnection conn, ref SqlTransaction trans)
		{
			SqlAccessor		sqlData = null;
			string location = "";
			AccountHistoryType accountHistoryType = null;
			Account account = null;
			ArrayList parameters = null;
			int importBatchId = 0;
			AccountHistory childHistory = null;
			try
			{
				location = "Creating instances of objects.";
				sqlData = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				accountHistoryType = Factory.CurrentFactory.CreateAccountHistoryType();
				account = Factory.CurrentFactory.CreateAccount();

				location = "Loading account history type by code";
				// The history type is loaded by code rather than by id, so the code set on this
				// object must match an existing type; a code that is not found stops the save with
				// messageNumber 1000.
				accountHistoryType.Load(accountHistoryTypeCode);
				if(accountHistoryType.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = accountHistoryType.MessageText;
					messageCode = accountHistoryType.MessageCode;
					// This replaces the messageParams collection with the type object's own
					// collection rather than copying its entries, so the two objects share it
					// afterwards.
					messageParams = accountHistoryType.MessageParams;
					return;
				}

				//Determine if a call follow up queue record should be inserted.
				if(accountHistoryType.AutoFollowUpFlag)
				{
					location = "Saving call follow up queue record";
					SaveNewCallFollowUpQueue(ref conn, ref trans);
					if(messageNumber != 0)
					{
						return;
					}
				}

				// Success resets messageNumber to 0, so the caller's check after this call reads
				// this method's result and not a value left over from an earlier step.
				messageNumber = 0;
				messageText = "Save Additional information successful.";
				messageCode = "Business.Membership.AccountHistory.SaveAdditionalInformation.AdditionalInformationSaveSuccessful";
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				account = null;
				accountHistoryType = null;
				sqlData = null;
			}
		}

		/// <summary>
		/// This method inserts a record in the CallFollowUpQueue table with the information in this object
		/// within a transaction.
		/// </summary>
		/// <param name="conn">SQLconnection to be used in the transaction.</param>
		/// <param name="trans">SQLtransaction to be used in the connection.</param>
		// Purpose:        To Insert a Account History record in to the CallFollowUpQueue table.
		// Entry:        Account History record must be loaded with values.
		// Exit:        A record is inserted in the CallFollowUpQueue table.
		//
		protected virtual void SaveNewCallFollowUpQueue(ref SqlConnection conn, ref SqlTransaction trans)
		{
			SqlAccessor		sqlData = null;
			ArrayList		parameters= null;
			string			location="";

			try
			{
				// initialize output parameters
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				sqlData = new SqlAccessor(ConnectionStringKey);
				location = "Creating instances of objects";
				parameters = new ArrayList();

				// get the input parameters
				BuildSaveNewCallFollowUpQueueParameters(ref parameters);


				// execute the procedure
				location = "Inserting AccountHistoryId into the CallFollowUpQueue table.";
				sqlData.RunSP(SP_SAVENEWCALLFOLLOWUPNAME, ref parameters, ref conn, ref trans);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				parameters = null;
				sqlData = null;
			}
		}

		#endregion

		#region *** protected methods for Parameter/Validation ***

		/// <summary>
		/// This method builds the set of parameters that are used to save the account history.
		/// </summary>
		/// <param name="parameters">A set of parameters to be populated by this method.</param>
		// Purpose:        To build parameters for Save Proc for insert
		// Entry:        ArrayList is passed
		// Exit:        Array of Account History fields is populated
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string location = "";
			try
			{
				//HistoryDate cannot be a null value. If the historyDate is null, then it should take the current date.
				//Also if the historyDate is Min Date, then it there. Current date has to be taken.
				if (historyDate.Equals(null)||historyDate.Equals(DateTime.MinValue))
				{
					historyDate = System.DateTime.Now;
				}

				parameters.Add(new SqlAccessor.Parameter("@HistoryDate",
					SqlAccessor.DataTypes.DATETIME,
					SqlAccessor.ParamDirections.INPUT,
					historyDate,
					8));
				parameters.Add(new SqlAccessor.Parameter("@LogonUser",
					SqlAccessor.DataTypes.NVARCHAR,
					SqlAccessor.ParamDirections.INPUT,
					logonUser,256));
				parameters.Add(new SqlAccessor.Parameter("@FollowUpFl",
					SqlAccessor.DataTypes.BIT,
					SqlAccessor.ParamDirections.INPUT,
					followUp,1));
				parameters.Add(new SqlAccessor.Parameter("@Comment",
					SqlAccessor.DataTypes.VARCHAR,
					SqlAccessor.ParamDirections.INPUT,
					comment,2000));
					// Zero stands for "not set" on these optional id fields and is sent as DBNull,
					// so the database never receives a 0 foreign key. For example, importBatchId 0
					// is sent as NULL, while 57 is sent as 57.
					if (importBatchId.Equals(0))
					{
						parameters.Add(new SqlAccessor.Parameter("@ImportBatchID",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							DBNull.Value,4));
					}
					else
					{
						parameters.Add(new SqlAccessor.Parameter("@ImportBatchID",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							importBatchId,4));
					}
					if (customerId.Equals(0))
					{
						parameters.Add(new SqlAccessor.Parameter("@CustomerID",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							DBNull.Value,4));
					}
					else
					{
						parameters.Add(new SqlAccessor.Parameter("@CustomerID",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							customerId,4));
					}
					// An empty source code is sent as NULL. IsValidSourceCode trims the value
					// first, so a blank string of spaces also ends up as NULL when validation runs
					// first.
					if((sourceCode == null) || (sourceCode == string.Empty))
						parameters.Add(new SqlAccessor.Parameter("@SourceCode",
							SqlAccessor.DataTypes.CHAR,
							SqlAccessor.ParamDirections.INPUT,
							DBNull.Value,1));
					else
						parameters.Add(new SqlAccessor.Parameter("@SourceCode",
							SqlAccessor.DataTypes.CHAR,
							SqlAccessor.ParamDirections.INPUT,
							sourceCode,1));
					parameters.Add(new SqlAccessor.Parameter("@AccountHistoryTypeCode",
						SqlAccessor.DataTypes.VARCHAR,
						SqlAccessor.ParamDirections.INPUT,
						accountHistoryTypeCode,24));
					if (exportBatchId.Equals(0))
					{
						parameters.Add(new SqlAccessor.Parameter("@ExportBatchId",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							DBNull.Value,4));
					}
					else
					{
						parameters.Add(new SqlAccessor.Parameter("@ExportBatchId",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							exportBatchId,4));
					}
					// accountId is sent as given, with no 0-to-NULL mapping; IsValidAccountId
					// rejects 0 before any save reaches this point.
					parameters.Add(new SqlAccessor.Parameter("@AccountID",
						SqlAccessor.DataTypes.INT,
						SqlAccessor.ParamDirections.INPUT,
						accountId,4));
					//Parent account history as an input parameter
					//If parentAccountID is blank or 0, then send a DBNull
					if(parentAccountHistoryID.Equals(0))
					{
						parameters.Add(new SqlAccessor.Parameter("@ParentAccountHistoryID",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							DBNull.Value,4));
					}
					else
					{
						parameters.Add(new SqlAccessor.Parameter("@ParentAccountHistoryID",
							SqlAccessor.DataTypes.INT,
							SqlAccessor.ParamDirections.INPUT,
							parentAccountHistoryID,4));
					}
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method builds the set of parameters that are used to insert an account history record.
		/// </summary>
		/// <param name="parameters">A set of parameters to be populated by this method.</param>
		// Purpose: To build parameters for the SaveNew Stored Procedure
		// Entry:   ArrayList is passed
		// Exit:    Array of Account History fields is populated
		// Calls:   BuildSaveParameters
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string location = "";
			try
			{
				location = "Adding parameters for insert";
				//AccountHistoryID is an output parameter.
				parameters.Add(new SqlAccessor.Parameter("@IsPointAdjustment",
					SqlAccessor.DataTypes.BIT,
					SqlAccessor.ParamDirections.INPUT,
					isPointAdjustment,1));
				// Point adjustment fields are only sent for adjustments. Otherwise every one of
				// them is sent as DBNull, whatever values the object happens to hold.
				if(isPointAdjustment)
				{
				parameters.Add(new SqlAccessor.Parameter("@SubClientNumber",
					SqlAccessor.DataTypes.VARCHAR,
					SqlAccessor.ParamDirections.INPUT,
					subClientNumber,30));
				parameters.Add(new SqlAccessor.Parameter("@ProductNumber",
					SqlAccessor.DataTypes.VARCHAR,
					SqlAccessor.ParamDirections.INPUT,
					productNumber,3));
				parameters.Add(new SqlAccessor.Parameter("@ProjectNumber",
					SqlAccessor.DataTypes.VARCHAR,
					SqlAccessor.ParamDirections.INPUT,
					projectNumber,25));
				parameters.Add(new SqlAccessor.Parameter("@SubProjectNumber",
					SqlAccessor.DataTypes.VARCHAR,
					SqlAccessor.ParamDirections.INPUT,
					subProjectNumber,8));
				// The decimal amount is sent as MONEY, which keeps four decimal places; fractional
				// points pass through unchanged here.
				parameters.Add(new SqlAccessor.Parameter("@Points",
					SqlAccessor.DataTypes.MONEY,
					SqlAccessor.ParamDirections.INPUT,
					pointAdjustmentAmount,8));
				parameters.Add(new SqlAccessor.Parameter("@PointType",
					SqlAccessor.DataTypes.VARCHAR,
					SqlAccessor.ParamDirections.INPUT,
					pointType,24));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@SubClientNumber",
						SqlAccessor.DataTypes.VARCHAR,
						SqlAccessor.ParamDirections.INPUT,
						DBNull.Value,30));
					parameters.Add(new SqlAccessor.Parameter("@ProductNumber",
						SqlAccessor.DataTypes.VARCHAR,
						SqlAccessor.ParamDirections.INPUT,
						DBNull.Value,3));
					parameters.Add(new SqlAccessor.Parameter("@ProjectNumber",
						SqlAccessor.DataTypes.VARCHAR,
						SqlAccessor.ParamDirections.INPUT,
						DBNull.Value,25));
					parameters.Add(new SqlAccessor.Parameter("@SubProjectNumber",
						SqlAccessor.DataTypes.VARCHAR,
						SqlAccessor.ParamDirections.INPUT,
						DBNull.Value,8));
					parameters.Add(new SqlAccessor.Parameter("@Points",
						SqlAccessor.DataTypes.MONEY,
						SqlAccessor.ParamDirections.INPUT,
						DBNull.Value,8));
					parameters.Add(new SqlAccessor.Parameter("@PointType",
						SqlAccessor.DataTypes.VARCHAR,
						SqlAccessor.ParamDirections.INPUT,
						DBNull.Value,24));
				}
				// The common fields are appended after the insert-only ones, so the list order is
				// adjustment fields first, then shared fields.
				this.BuildSaveParameters(ref parameters);
			}
			//End of Try
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method builds the set of parameters that are used to insert a new adjustment record.
		/// </summary>
		/// <param name="parameters">A set of parameters to be populated by this method.</param>
		/// <param name="bonusPoints">Number used in the insert statement.</param>
		/// <param name="pointTypeCode">Type of point used in the insert statement.</param>
		protected virtual void BuildAdjustmentSaveNewParameters(ref ArrayList parameters, decimal bonusPoints, string pointTypeCode)
		{
			string location = "Building AccountHistory Adjustment parameters";
			try
			{
				SqlAccessor.ParamDirections input = SqlAccessor.ParamDirections.INPUT;
				SqlAccessor.DataTypes varchar = SqlAccessor.DataTypes.VARCHAR;
				SqlAccessor.DataTypes integer = SqlAccessor.DataTypes.INT;
				SqlAccessor.DataTypes datetime = SqlAccessor.DataTypes.DATETIME;
				SqlAccessor.DataTypes decimals = SqlAccessor.DataTypes.DECIMAL;
				SqlAccessor.DataTypes character = SqlAccessor.DataTypes.CHAR;
				// Both the adjustment date and the effective date are taken from the clock at
				// build time, not from historyDate, so they can differ from the history record's
				// own date.
				parameters.Add(new SqlAccessor.Parameter("@AdjustmentDt", datetime, input, DateTime.Now, 8));
				parameters.Add(new SqlAccessor.Parameter("@EffectiveDt", datetime, input, DateTime.Now, 8));	
				parameters.Add(new SqlAccessor.Parameter("@Points", decimals, input, bonusPoints, 0));
				parameters.Add(new SqlAccessor.Parameter("@SourceFile", varchar, input, DBNull.Value, 50));
				parameters.Add(new SqlAccessor.Parameter("@ExpiredDt", datetime, input, DBNull.Value, 0));
				parameters.Add(new SqlAccessor.Parameter("@AccountID", integer, input, accountId, 0));
				parameters.Add(new SqlAccessor.Parameter("@SourceCode", character, input, sourceCode, 1));
				parameters.Add(new SqlAccessor.Parameter("@PointTypeCode", varchar, input, pointTypeCode, 24));
				parameters.Add(new SqlAccessor.Parameter("@StmtBatchID", integer, input, DBNull.Value, 0));
				parameters.Add(new SqlAccessor.Parameter("@TransferAccountID", integer, input, DBNull.Value, 0));
				parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", integer, input, DBNull.Value, 0));
				parameters.Add(new SqlAccessor.Parameter("@MerchantCode", varchar, input, DBNull.Value, 24));
				// The adjustment refers to this history record by id, so it has to be built after
				// the insert has set accountHistoryId.
				parameters.Add(new SqlAccessor.Parameter("@AccountHistoryID", integer, input, accountHistoryId, 0));
				if (customerId == 0)
				{
					parameters.Add(new SqlAccessor.Parameter("@CustomerID", integer, input, DBNull.Value, 0));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@CustomerID", integer, input, customerId, 0));
				}
			}
			//End of Try
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method builds the set of parameters that are used to save the  account history.
		/// </summary>
		/// <param name="parameters">A set of parameters to be populated by this method.</param>
		// Purpose:        To build parameters for the SaveExisting Stored Procedure
		// Entry:        ArrayList is passed
		// Exit:        Array of Account History fields is populated
		// Calls:        BuildSaveParameters
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string location = "";
			try
			{
				location = "Adding parameters for update";
				parameters.Add(new SqlAccessor.Parameter("@AccountHistoryID",
					SqlAccessor.DataTypes.INT,
					SqlAccessor.ParamDirections.INPUT,
					accountHistoryId,4));
				// Updates send only the adjustment flag, not the adjustment detail fields, so
				// those fields cannot be changed through SaveExisting.
				parameters.Add(new SqlAccessor.Parameter("@IsPointAdjustment",
					SqlAccessor.DataTypes.BIT,
					SqlAccessor.ParamDirections.INPUT,
					isPointAdjustment,1));
				this.BuildSaveParameters(ref parameters);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method builds the set of parameters that are used to insert a call follow up queue record.
		/// </summary>
		/// <param name="parameters">A set of parameters to be populated by this method.</param>
		// Purpose:        To build parameters for the call follow up queue insert
		// Entry:        ArrayList is passed
		// Exit:        The AccountHistoryID parameter is populated
		protected virtual void BuildSaveNewCallFollowUpQueueParameters(ref ArrayList parameters)
		{
			string location = "";
			try
			{
				parameters.Add(new SqlAccessor.Parameter("@AccountHistoryID",
					SqlAccessor.DataTypes.INT,
					SqlAccessor.ParamDirections.INPUT,
					accountHistoryId,4));
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate the object's member
		/// variables before saving.
		/// </summary>
		/// <returns>false if the value of a required field such as accountId is missing or invalid</returns>
		// Purpose:        Needed before saving the record to DB
		// Entry:        None
		protected virtual bool IsValidForSave()
		{
			string location = "";
			try
			{
				location = "Checking field validity";

				// The checks run in a fixed order and stop at the first failure, so only one
				// message, the first failing field's, is reported. Several checks also trim or
				// default their field as a side effect, so a failed save can still alter the
				// object.
				if (!IsValidAccountHistoryTypeCode())
				{
					return false;
				}

				if (!IsValidAccountId())
				{
					return false;
				}

				if (!IsValidComment())
				{
					return false;
				}

				if (!IsValidLogonUser())
				{
					return false;
				}

				if (!IsValidSourceCode())
				{
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate the object's member
		/// variables before an insert.
		/// </summary>
		/// <returns>false if the value of a required field such as accountId is missing or invalid</returns>
		// Purpose:        Needed before inserting the record to DB
		// Entry:        None
		protected virtual bool IsValidForSaveNew()
		{
			string location = "";
			try
			{
				location = "Validating AccountHistory object for save";
				return IsValidForSave();
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}

		}
		
		/// <summary>
		/// This method is used to validate the object's member
		/// variables before an update.
		/// </summary>
		/// <returns>false if the value of a required field such as accountHistoryId is missing or invalid</returns>
		// Purpose:        Needed before updating the record on DB
		// Entry:        None
		protected virtual bool IsValidForSaveExisting()
		{
			string location = "";
			try
			{
				location = "Validating AccountHistory object for save existing";
				// The id check runs after the field checks, so an update with both an invalid
				// field and a zero id reports the field error.
				return (IsValidForSave() && IsValidAccountHistoryId());
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate AccountHistoryID.
		/// </summary>
		/// <returns>false if the value of accountHistoryId is 0</returns>
		// Purpose:        Validate accountHistoryId
		// Entry:        None
		protected virtual bool IsValidAccountHistoryId()
		{
			string location = "";
			try
			{
				location = "Checking AccountHistoryId";
				if(accountHistoryId.Equals(0))
				{
					messageNumber = 100;
					messageText = "AccountHistoryId not specified.";
					messageCode = "Business.Membership.AccountHistory.IsValidAccountHistoryId.AccountHistoryIdNotSpecified";
					return false;
				}	
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate LogonUser.
		/// </summary>
		/// <returns>false if the value of logonUser is too long</returns>
		// Purpose:        Validate logonUser
		// Entry:        None
		protected virtual bool IsValidLogonUser()
		{
			string location = "";
			try
			{
				location = "Checking LogonUser";
				// A missing logon user is replaced by a fixed placeholder rather than rejected, so
				// the not-specified branch below is reached only for a value made of whitespace.
				if((logonUser == null)||(logonUser.Length == 0))
				{
					logonUser = "NO LOGON USER";
				}
				//Trim the LogonUser
				logonUser = logonUser.Trim();
				if(logonUser.Length == 0)
				{
					messageNumber = 100;
					messageText = "LogonUser not specified.";
					messageCode = "Business.Membership.AccountHistory.IsValidLogonUser.LogonUserNotSpecified";
					return false;
				}
				if (!SqlAccessor.IsValidVarChar(logonUser, 256))
				{
					messageNumber = 100;
					messageText = "LogonUser is too long.";
					messageCode = "Business.Membership.AccountHistory.IsValidLogonUser.LogonUserTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate Comment.
		/// </summary>
		/// <returns>false if the value of comment is empty or too long</returns>
		// Purpose:        Validate comment
		// Entry:        None
		protected virtual bool IsValidComment()
		{
			string location = "";
			try
			{
				location = "Checking Comment";
				// A null comment is turned into an empty string, so it fails as "not specified"
				// rather than throwing.
				if(comment == null)
				{
					comment = "";
				}
				//Trim the Comment
				comment = comment.Trim();
				if(comment.Length == 0)
				{
					messageNumber = 100;
					messageText = "Comment not specified.";
					messageCode = "Business.Membership.AccountHistory.IsValidComment.CommentNotSpecified";
					return false;
				}
				if (!SqlAccessor.IsValidVarChar(comment, 2000))
				{
					messageNumber = 100;
					messageText = "Comment is too long.";
					messageCode = "Business.Membership.AccountHistory.IsValidComment.CommentTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate CustomerId.
		/// </summary>
		/// <returns>false if the value of customerId is 0</returns>
		// Purpose:        Validate customerId
		// Entry:        None
		protected virtual bool IsValidCustomerId()
		{
			string location = "";
			try
			{
				location = "Checking CustomerId";
				if(customerId.Equals(0))
				{
					messageNumber = 100;
					messageText = "CustomerId not specified.";
					messageCode = "Business.Membership.AccountHistory.IsValidCustomerId.CustomerIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate SourceCode.
		/// </summary>
		/// <returns>true if the value of sourceCode is null</returns>
		// Purpose:        Validate sourceCode
		// Entry:        None
		protected virtual bool IsValidSourceCode()
		{
			string location = "";
			try
			{
				location = "Checking Source Code";
				if(sourceCode == null)
				{
					sourceCode = "";
				}
				//Trim the Source Code
				sourceCode = sourceCode.Trim();
				// After trimming, a source code of at most one character is accepted, matching the
				// one-character CHAR parameter sent to the procedure. An empty value is also
				// valid.
				if (!SqlAccessor.IsValidVarChar(sourceCode, 1))
				{
					messageNumber = 100;
					messageText = "Source Code is too long.";
					messageCode = "Business.Membership.AccountHistory.IsValidSourceCode.SourceCodeTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate Account History Type Code.
		/// </summary>
		/// <returns>false if the value of accountHistoryTypeCode is empty or too long</returns>
		// Purpose:        Validate accountHistoryTypeCode
		// Entry:        None
		protected virtual bool IsValidAccountHistoryTypeCode()
		{
			string location = "";
			try
			{
				location = "Checking Account History Type Code";
				if(accountHistoryTypeCode == null)
				{
					accountHistoryTypeCode = "";
				}
				accountHistoryTypeCode = accountHistoryTypeCode.Trim();
				if(accountHistoryTypeCode.Length == 0)
				{
					messageNumber = 100;
					messageText = "Account History Type Code not specified.";
					messageCode = "Business.Membership.AccountHistory.IsValidAccountHistoryTypeCode.AccountHistoryTypeCodeNotSpecified";
					return false;
				}

				// The type code is checked against 50 characters here, but the save parameter for
				// it is declared with size 24.
				if (!SqlAccessor.IsValidVarChar(accountHistoryTypeCode, 50))
				{
					messageNumber = 100;
					messageText = "Account History Type Code is too long.";
					messageCode = "Business.Membership.AccountHistory.IsValidAccountHistoryTypeCode.AccountHistoryTypeCodeTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}

		/// <summary>
		/// This method is used to validate AccountId.
		/// </summary>
		/// <returns>false if the value of accountId is 0</returns>
		// Purpose:        Validate accountId
		// Entry:        None
		protected virtual bool IsValidAccountId()
		{
			string location = "";
			try
			{
				location = "Checking AccountId";
				if(accountId.Equals(0))
				{
					messageNumber = 100;
					messageText = "AccountId not specified.";
					messageCode = "Business.Membership.AccountHistory.IsValidAccountId.AccountIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		#endregion
	}
}
