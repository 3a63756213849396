/*
 * Loads, validates and saves one points adjustment row through stored procedures, with SqlAccessor
 * doing the database calls. Load reads a row by adjustmentId and hands it to SetValues. Save and
 * its transactional overload choose an insert or an update from whether adjustmentId is positive.
 * A new adjustment first writes an AccountHistory entry on the same connection and transaction,
 * and stores its key on the adjustment row. Problems with input are reported through
 * messageNumber, messageText and messageCode, which each public entry point clears first.
 * Unexpected exceptions are wrapped in VaultException, labelled with the step that was running.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Core.Business.Security;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	public class Adjustment: Obvifen.PRIVAVEX.Vault.Toolkit.VaultObjectBase, Obvifen.PRIVAVEX.Vault.Toolkit.iVaultDataObject
	{
		/// <summary>
		/// Stored procedure names used by Load, SaveNew and SaveExisting; being virtual, a subclass
		/// can point them at other procedures without changing the calling code.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME {get{return "SaveExistingAdjustment";}}
		protected virtual string SP_SAVENEWNAME {get{return "SaveNewAdjustment";}}
		protected virtual string SP_GETBYIDNAME {get{return "GetAdjustment";}}

		//declare instance variables 
		protected int adjustmentId = 0;
		/// <summary>
		/// Sentinel defaults: DateTime.MinValue, 0 and "" mean "not set". The validators reject
		/// some of them, and BuildParametersSaveNew/SaveExisting send several of them as DBNull
		/// instead of the literal value.
		/// </summary>
		protected DateTime adjustmentDate = DateTime.MinValue;
		protected DateTime effectiveDate = DateTime.MinValue;
		protected decimal points = 0.0M;
		protected string sourceFile = "";
		protected DateTime expiredDate = DateTime.MinValue;
		protected int accountId = 0;
		protected string sourceCode = "";
		protected int sourceId = 0;
		/// <summary>
		/// pointTypeCode is written to the database, while pointTypeId is only filled from a loaded
		/// row.
		/// </summary>
		protected string pointTypeCode = "";
		protected int pointTypeId = 0;
		protected int stmtBatchId = 0;
		protected int transferAccountId = 0;
		protected int importBatchId = 0;
		protected string merchantCode = "";
		protected int merchantId = 0;
		/// <summary>
		/// Set by SaveNew from the AccountHistory row it creates before the adjustment insert, or
		/// read back by SetValues.
		/// </summary>
		protected int accountHistoryId = 0;
		protected int customerId = 0;
		/// <summary>
		/// Used by IsValidPoints for the role limit check and copied onto the AccountHistory row;
		/// SetValues never reads it, so after a Load it keeps its earlier value.
		/// </summary>
		protected string logonUser = "";
		protected string adjustmentComment = "";
		/// <summary>
		/// When non-empty, this becomes the AccountHistory type on insert, and IsValidPoints also
		/// uses it for FindByCode.
		/// </summary>
		protected string accountHistoryTypeCode = "";
		protected string accountHistoryTypeName = "";


		public Adjustment()
		{
		}

		/// <summary>
		/// Only stores the key; no database read happens here, but Loaded is already true for any
		/// positive id, so a later Save updates rather than inserts.
		/// </summary>
		public Adjustment( int adjustmentId ): this()
		{
			this.adjustmentId = adjustmentId;
		}

		/// <summary>
		/// Reads the row for adjustmentId through SP_GETBYIDNAME and copies it into the fields via
		/// SetValues. Outcomes are reported in the message fields: 100 when no id is set, 1000 when
		/// the procedure returns no row, and 0 on success.
		/// </summary>
		public virtual void Load()
		{
			SqlDataReader reader = null;
			try
			{
				// initialize variables
				this.messageText = "";
				this.messageNumber = 0;
				this.messageCode = "";
				this.messageParams.Clear();
				
				// Precondition: a zero id returns before any database call, so callers must check
				// MessageNumber rather than expect an exception.
				if ( this.adjustmentId == 0 )
				{
					this.messageNumber = 100;
					this.messageText = "AdjustmentID must be specified";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.Load.AdjustmentIdNotSpecified";
					return;
				}


				// execute stored procedure
				SqlAccessor accessor = new SqlAccessor( this.ConnectionStringKey );

				ArrayList parameters = new ArrayList();
				parameters.Add( new SqlAccessor.Parameter( "@AdjustmentID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.adjustmentId ) );

				// The reader stays open until the finally block, and only the first row is used;
				// any further rows are ignored.
				reader = accessor.RunSPReturnDataReader( this.SP_GETBYIDNAME, ref parameters );
				if ( reader.Read() )
				{
					this.SetValues( reader );
				}
				else
				{
					// A missing row is not an exception; the fields keep their previous values and
					// only the message fields show the miss.
					this.messageNumber = 1000;
					this.messageText = "Adjustment not found.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.Load.AdjustmentNotFound";
				}
			}
			catch ( VaultException exVault )
			{
				// add this object's details and rethrow 
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException 
				throw new VaultException( ex, "", "Adjustment.Load", true, false );
			}
			finally
			{
				// Closing in finally releases the reader even when SetValues throws part-way
				// through the mapping.
				if ( reader != null )
					reader.Close();
			}
		}
		
		/// <summary>
		/// Sets the key and delegates to Load(), which clears the messages again and does the read;
		/// the results are the same as Load() with this id.
		/// </summary>
		public virtual void Load( int adjustmentId )
		{
			string strStep = "";
			try
			{
				// initialize variables
				this.messageText = "";
				this.messageNumber = 0;
				this.messageCode = "";
				this.messageParams.Clear();
				
				// initialize variables
				this.adjustmentId = adjustmentId;

				// call object Load() method
				Load();
			}
			catch ( VaultException exVault )
			{
				// add this object's details and rethrow 
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException 
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Chooses update or insert by the key: for example, adjustmentId 42 runs SaveExisting with
		/// its own connection, while 0 runs SaveNew, which writes the history row and then the
		/// adjustment.
		/// </summary>
		public virtual void Save()
		{
			string strStep = "";

			try
			{
				// initialize variables
				this.messageText = "";
				this.messageNumber = 0;
				this.messageCode = "";
				this.messageParams.Clear();
				
				
				// analyze to see if it's an insert or an update
				if ( this.adjustmentId > 0 )
				{
					// update
					strStep = "Saving existing adjustment: " + this.adjustmentId.ToString();
					// Each branch returns right after its call, so the outcome is whatever message
					// SaveExisting or SaveNew left behind.
					this.SaveExisting();

					return;
				}
				else
				{
					// insert
					strStep = "Saving new adjustment";
					this.SaveNew();

					return;
				}
			}
			catch ( VaultException exVault )
			{
				// add this object's details and rethrow 
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException 
				throw new VaultException( ex, "", strStep, true, true );
			}
			finally
			{
			}
		}

		/// <summary>
		/// Same choice as Save() but through Loaded, and the caller's connection and transaction
		/// are passed on, so the caller decides whether to commit.
		/// </summary>
		public virtual void Save( ref SqlConnection conn, ref SqlTransaction trans )
		{
			string strStep = "";

			try
			{
				// clear any possible error values first
				this.messageText = "";
				this.messageNumber = 0;
				this.messageCode = "";
				this.messageParams.Clear();
				
				// Loaded is adjustmentId > 0, so this test matches the one used by Save().
				if ( !this.Loaded )
				{
					strStep = "Calling Adjustment.SaveNew using a transaction";
					SaveNew( ref conn, ref trans );
				}
				else
				{
					strStep = "Calling Adjustment.SaveExisting using a transaction";
					SaveExisting( ref conn, ref trans );
				}
			}
			catch ( VaultException exVault )
			{
				// add this object's details and rethrow
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Maps one result row onto every stored field except logonUser, and clears the message
		/// fields first. It must be called on a reader that is already positioned on a row, as Load
		/// does after Read() returns true.
		/// </summary>
		public virtual void SetValues( SqlDataReader reader )
		{
			string strStep = "Setting Values of Adjustment object";

			try
			{
				// read each field through the SqlAccessor getters and map it directly to the property

				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// Column names here must match the result set of SP_GETBYIDNAME; the DataRowView
				// overload uses the same names.
				this.adjustmentId = SqlAccessor.GetIntValue( reader, "AdjustmentID" );
				this.adjustmentDate = SqlAccessor.GetDateTimeValue( reader, "AdjustmentDt" );
				this.effectiveDate = SqlAccessor.GetDateTimeValue( reader, "EffectiveDt" );
				this.points = SqlAccessor.GetDecimalValue( reader, "Points" );
				this.sourceFile = SqlAccessor.GetStringValue( reader, "SourceFile" );
				this.expiredDate = SqlAccessor.GetDateTimeValue( reader, "ExpiredDt" );
				this.accountId = SqlAccessor.GetIntValue( reader, "AccountID" );
				this.sourceCode = SqlAccessor.GetStringValue( reader, "SourceCode" );
				this.sourceId = SqlAccessor.GetIntValue( reader, "SourceID" );
				this.pointTypeCode = SqlAccessor.GetStringValue( reader, "PointTypeCode" );
				this.pointTypeId = SqlAccessor.GetIntValue( reader, "PointTypeID" );
				this.stmtBatchId = SqlAccessor.GetIntValue( reader, "StmtBatchID" );
				this.transferAccountId = SqlAccessor.GetIntValue( reader, "TransferAccountID" );
				this.importBatchId = SqlAccessor.GetIntValue( reader, "ImportBatchID" );
				this.merchantCode = SqlAccessor.GetStringValue( reader, "MerchantCode" );
				this.merchantId = SqlAccessor.GetIntValue( reader, "MerchantID" );
				this.accountHistoryId = SqlAccessor.GetIntValue( reader, "AccountHistoryID" );
				this.customerId = SqlAccessor.GetIntValue( reader, "CustomerID" );
				// The database column is named Comment, but it fills adjustmentComment, which
				// becomes the AccountHistory comment on insert.
				this.adjustmentComment = SqlAccessor.GetStringValue( reader, "Comment" );
				this.accountHistoryTypeCode = SqlAccessor.GetStringValue( reader, "AccountHistoryTypeCode" );
				this.accountHistoryTypeName = SqlAccessor.GetStringValue( reader, "AccountHistoryTypeName" );
			}
			catch ( VaultException exVault )
			{
				// add this object's details and rethrow
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Same mapping as the reader overload but from a DataRowView, for rows already held in a
		/// data view rather than a live reader.
		/// </summary>
		public virtual void SetValues( DataRowView row )
		{
			string strStep = "";

			try
			{
				// read each field through the SqlAccessor getters and map it directly to the property

				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				this.adjustmentId = SqlAccessor.GetIntValue( row, "AdjustmentID" );
				this.adjustmentDate = SqlAccessor.GetDateTimeValue( row, "AdjustmentDt" );
				this.effectiveDate = SqlAccessor.GetDateTimeValue( row, "EffectiveDt" );
				this.points = SqlAccessor.GetDecimalValue( row, "Points" );
				this.sourceFile = SqlAccessor.GetStringValue( row, "SourceFile" );
				this.expiredDate = SqlAccessor.GetDateTimeValue( row, "ExpiredDt" );
				this.accountId = SqlAccessor.GetIntValue( row, "AccountID" );
				this.sourceCode = SqlAccessor.GetStringValue( row, "SourceCode" );
				this.sourceId = SqlAccessor.GetIntValue( row, "SourceID" );
				this.pointTypeCode = SqlAccessor.GetStringValue( row, "PointTypeCode" );
				this.pointTypeId = SqlAccessor.GetIntValue( row, "PointTypeID" );
				this.stmtBatchId = SqlAccessor.GetIntValue( row, "StmtBatchID" );
				this.transferAccountId = SqlAccessor.GetIntValue( row, "TransferAccountID" );
				this.importBatchId = SqlAccessor.GetIntValue( row, "ImportBatchID" );
				this.merchantCode = SqlAccessor.GetStringValue( row, "MerchantCode" );
				this.merchantId = SqlAccessor.GetIntValue( row, "MerchantID" );
				this.accountHistoryId = SqlAccessor.GetIntValue( row, "AccountHistoryID" );
				this.customerId = SqlAccessor.GetIntValue( row, "CustomerID" );
				this.adjustmentComment = SqlAccessor.GetStringValue( row, "Comment" );
				this.accountHistoryTypeCode = SqlAccessor.GetStringValue( row, "AccountHistoryTypeCode" );
				this.accountHistoryTypeName = SqlAccessor.GetStringValue( row, "AccountHistoryTypeName" );
			}
			catch ( VaultException exVault )
			{
				// add this object's details and rethrow
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}


		/// <summary>
		/// Runs the transactional insert, starting with null connection and transaction references;
		/// whatever the nested call leaves in conn and trans is closed here in finally.
		/// </summary>
		protected virtual void SaveNew()
		{
			string strStep = "";
			bool bCommit = false;

			SqlAccessor accessor = null;
			SqlConnection conn = null;
			SqlTransaction trans = null;
	      
			try
			{
				// initialize vars
				accessor = new SqlAccessor( this.ConnectionStringKey );

				// conn and trans go in by ref as null, and may come back set by the calls inside
				// SaveNew(ref, ref).
				this.SaveNew( ref conn, ref trans );
				// A validation or history failure sets MessageNumber and returns early, which
				// leaves bCommit false.
				if ( this.MessageNumber != 0 )
				{
					return;
				}

				// bCommit becomes true only after the nested save finished with MessageNumber 0;
				// every other path reaches finally with false.
				bCommit = true;
			}
			catch ( VaultException exVault )
			{
				bCommit = false; // rollback irregardless
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				bCommit = false; // rollback irregardles
				throw new VaultException( ex, "", strStep, true, false );
			}
			finally
			{
				// close up sql items
				if ( trans != null )
					accessor.FinalizeTransaction( ref trans, bCommit );
				// The transaction is finalized with bCommit before its connection is released;
				// each step runs only if the reference was actually set.
				if ( conn != null )
					accessor.FinalizeConnection( ref conn );

				accessor = null;
			}
		}

		/// <summary>
		/// Inserts in two steps on the given connection and transaction: first an AccountHistory
		/// row, then the adjustment row that points at it. On success adjustmentId holds the new
		/// key, so Loaded turns true.
		/// </summary>
		protected virtual void SaveNew( ref SqlConnection conn, ref SqlTransaction trans )
		{
			string strStep = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;
			AccountHistory accountHistory = null;
      
			try
			{
				// check for valid info and build the parameters list
				accessor = new SqlAccessor( this.ConnectionStringKey );
				// A failed validation returns with the validator's message already set and nothing
				// written.
				if ( !this.IsValidForSaveNew() )
					return;

				strStep = "Creating instances of objects";
				parameters = new ArrayList();

				// The history row uses the current time rather than adjustmentDate, and takes its
				// user, comment, account, customer and source from this object.
				accountHistory = Membership.Factory.CurrentFactory.CreateAccountHistory();
				accountHistory.HistoryDate = System.DateTime.Now;
				accountHistory.LogonUser = this.logonUser;
				accountHistory.Comment = this.adjustmentComment;
				accountHistory.AccountId = this.accountId;
				accountHistory.CustomerId = this.customerId;
				accountHistory.SourceCode = this.sourceCode;
				// An empty or whitespace-only code falls back to "Adjustment"; otherwise the given
				// code is passed through untrimmed.
				if ( this.accountHistoryTypeCode.Trim().Length > 0 )
				{
					// use the type passed in
					accountHistory.AccountHistoryTypeCode = this.accountHistoryTypeCode;
				}
				else
				{
					// default the type to adjustment
					accountHistory.AccountHistoryTypeCode = "Adjustment";
				}
				// Saved on the same conn and trans so that both rows commit or roll back together.
				accountHistory.Save( ref conn, ref trans);

				// A history failure is copied into this object with messageNumber 1000, and the
				// adjustment insert is skipped.
				if (accountHistory.MessageNumber != 0) 
				{
					this.messageNumber = 1000;
					this.messageText = accountHistory.MessageText;
					this.messageCode = accountHistory.MessageCode;
					this.messageParams = accountHistory.MessageParams;
					return;
				}

				// Must run before BuildParametersSaveNew: a zero here would be sent as DBNull for
				// @AccountHistoryID.
				this.accountHistoryId = accountHistory.AccountHistoryId;


				// build the parameter collection
				this.BuildParametersSaveNew( ref parameters );

				// execute the stored procedure passing in the required parameters
				strStep = "Running SaveNewAdjustment stored procedure";
				// The key read back through @AdjustmentID is stored, so a later Save() takes the
				// update path.
				this.adjustmentId = accessor.RunSPReturnNumber( SP_SAVENEWNAME, "@AdjustmentID", ref parameters, ref conn, ref trans);

				// Success overwrites whatever message text the validators or history save left
				// behind.
				this.messageNumber = 0;
				this.messageText = "Adjustment created successfuly";
				this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.SaveNew.AdjustmentInsertSuccessful";
			}
			catch ( VaultException exVault )
			{
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
			finally
			{
				parameters = null;
				accessor = null;
				accountHistory = null;
			}
		}

		/// <summary>
		/// Updates the row with its own connection rather than a passed transaction; it validates
		/// only with IsValidForSave, so the history type and logon user are not required here.
		/// </summary>
		protected virtual void SaveExisting()
		{
			SqlAccessor accessor = null;
			ArrayList parameters = null;
			string strStep = "";
      
			try
			{
				accessor = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				// Validation failures return with the message set and no database call.
				if ( !this.IsValidForSaveExisting() )
					return;

        
				// build the parameter collection
				strStep = "Building Save Existing Parameters for Customer: " + customerId.ToString();
				this.BuildParametersSaveExisting( ref parameters );


				// execute the stored procedure passing in the required parameters
				strStep = "Running SaveExistingAdjustment for Adjustment: " + this.adjustmentId.ToString();
				// This overload runs the procedure without a connection or transaction argument,
				// so the update does not join any caller's transaction.
				accessor.RunSP( SP_SAVEEXISTINGNAME, ref parameters );

				this.messageText = "Adjustment updated successfully";
				this.messageNumber = 0;
				this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.SaveExisting.AdjustmentUpdateSuccessful";
			}
			catch ( VaultException exVault )
			{
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
			finally
			{
				accessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Same update as SaveExisting() but on the caller's connection and transaction, so
		/// committing is the caller's job.
		/// </summary>
		protected virtual void SaveExisting( ref SqlConnection conn, ref SqlTransaction trans )
		{
			string strStep = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;
      
			try
			{
				accessor = new SqlAccessor( this.ConnectionStringKey );

				if ( !this.IsValidForSaveExisting() )
					return;

				strStep = "Creating instances of objects";
				parameters = new ArrayList();
        
				// build the parameter collection
				strStep = "Building Save Existing Parameters for Customer: " + customerId.ToString();
				this.BuildParametersSaveExisting( ref parameters );


				// execute the stored procedure passing in the required parameters
				strStep = "Running SaveExistingAdjustment for Adjustment: " + this.adjustmentId.ToString();
				// Same parameter list as the non-transactional path; only the accessor overload
				// differs.
				accessor.RunSP( SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans );

				this.messageNumber = 0;
				this.messageText = "Adjustment updated successfully";
				this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.SaveExisting.AdjustmentUpdateSuccessful";
			}
			catch ( VaultException exVault )
			{
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}


		/// <summary>
		/// Checks the shared fields in a fixed order and stops at the first failure, so the message
		/// fields describe only that one problem. The order matters because IsValidPoints runs
		/// before IsValidSourceCode and may load a user from the database.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string strStep = "Checking field validity";

			try
			{
				// check each piece of information for validity

				if ( !this.IsValidAdjustmentDt() )
					return false;

				if ( !this.IsValidEffectiveDt() )
					return false;

				if ( !this.IsValidPoints() )
					return false;

				if ( !this.IsValidAccountID() )
					return false;

				if ( !this.IsValidSourceCode() )
					return false;

				if ( !this.IsValidPointTypeCode() )
					return false;

				return true;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException 
				throw new VaultException( ex, "", strStep, true, false );
			}
			finally
			{
			}
		}

		/// <summary>
		/// DateTime.MinValue is the unset sentinel; any other date passes, and no range is checked.
		/// </summary>
		protected virtual bool IsValidAdjustmentDt()
		{
			string strStep = "Validating AdjustmentDt";

			try
			{
				if ( this.adjustmentDate.Equals( DateTime.MinValue ) )
				{
					this.messageNumber = 100;
					this.messageText = "AdjustmentDt must be specified";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidAdjustmentDt.AdjustmentDtNotSpecified";
					return false;
				}
	   
				return true;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException 
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Same sentinel rule as IsValidAdjustmentDt, applied to effectiveDate.
		/// </summary>
		protected virtual bool IsValidEffectiveDt()
		{
			string strStep = "Validating EffectiveDt";

			try
			{
				if ( this.effectiveDate.Equals( DateTime.MinValue ) )
				{
					this.messageNumber = 100;
					this.messageText = "EffectiveDt not specified";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidEffectiveDt.EffectiveDtNotSpecified";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException
				throw new VaultException( ex, "", strStep, true, false );
			}
		}
    
		/// <summary>
		/// Rejects zero points. When logonUser is set, it also caps the size of the adjustment at
		/// the highest AdjustmentLimit among the user's roles, but only if the user's adjustment
		/// history types include accountHistoryTypeCode.
		/// </summary>
		protected virtual bool IsValidPoints()
		{
			string strStep = "Validating Points";

			User user = null;
			AccountHistoryTypes historyTypes = null;
			AccountHistoryType aht = null;
      
			try
			{
				// Both positive and negative amounts pass this check; only exactly 0 fails.
				if ( this.points == 0 )
				{
					this.messageNumber = 100;
					this.messageText = "Points not specified";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidPoints.PointsNotSpecified";
					return false;
				}
        
				// Check the logon user against the points and role to make certain 
				// this user can issue adjustments regardless of whether they are 
				// using the admin interface 
				// or are using a web service
				if ( this.logonUser != null && this.logonUser.Length > 0 )
				{
					// check the user from the id
					user = Security.Factory.CurrentFactory.CreateUser();
					// logonUser is used here before IsValidLogonUser trims it, because
					// IsValidForSave runs first in IsValidForSaveNew.
					user.LogonUser = this.logonUser;
					user.Load( User.AssociatedObjects.Roles );
          
					if ( user.MessageNumber != 0 )
					{
						this.messageNumber = 100;
						this.messageText = user.MessageText;
						this.messageCode = user.MessageCode;
						this.messageParams = user.MessageParams;
						return false;
					}

					// Lists the history types tied to this user that carry the adjustment flag;
					// the filter keys come from AccountHistoryTypes.FilterOptions.
					historyTypes = Membership.Factory.CurrentFactory.CreateAccountHistoryTypes();
					historyTypes.Filter.Add( (int) AccountHistoryTypes.FilterOptions.UserId, user.UserId );
					historyTypes.Filter.Add( (int) AccountHistoryTypes.FilterOptions.AdjustmentSelectFlag, true );
					historyTypes.Load();
					// 1010 means the list came back empty; the limit check is then skipped and the
					// points pass.
					if ( historyTypes.MessageNumber == 1010 )
						return true; // no rows returned, we're skipping the step

					if ( historyTypes.MessageNumber != 0 )
					{
						this.messageNumber = 100;
						this.messageText = historyTypes.MessageText;
						this.messageCode = historyTypes.MessageCode;
						this.messageParams = historyTypes.MessageParams;
						return false;
					}

					// quick check, if not found it means they have the role adjustment type enabled
					// and the type is an adjustment type thereby passing criteria
					aht = historyTypes.FindByCode( this.accountHistoryTypeCode );
					// When the code is not in the user's list, no limit is applied and the points
					// pass.
					if ( aht != null ) 
					{
						// determine if the change will be greater than any of their roles permit,
						// if so it's not valid

						// determine the greatest adjustment limit the user has
						int maxAdjustmentLimit = 0;
						// Starts at 0, so a user with no roles gets limit 0. Example: roles with
						// limits 500 and 2000 give 2000.
						foreach ( Role role in user.Roles )
						{
							maxAdjustmentLimit = Math.Max( maxAdjustmentLimit, role.AdjustmentLimit );
						}

						// The absolute value is compared, so a debit is capped like a credit: with
						// a limit of 2000, -2500 fails and -2000 passes.
						if ( Math.Abs( this.points ) > maxAdjustmentLimit )
						{
							this.messageNumber = 100;
							this.messageText = "Points exceeds users Adjustment Limit.";
							this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidPoints.PointsNotSufficient";
							return false;
						}
					}
				}

				return true;
			}
			catch ( Exception ex )
			{
				// add this object's details and throw new VaultException
				throw new VaultException( ex, "", strStep, true, false );
			}
			finally
			{
				user = null;
				historyTypes = null;
				aht = null;
			}
		}

		/// <summary>
		/// Only zero is rejected; whether the account exists is not checked here.
		/// </summary>
		protected virtual bool IsValidAccountID()
		{
			string strStep = "Validating AccountID";

			try
			{
				if ( this.accountId == 0 )
				{
					this.messageNumber = 100;
					this.messageText = "AccountID not specified";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidAccountId.AccountIdNotSpecified";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Normalizes sourceCode in place (null becomes "", then it is trimmed), so validation can
		/// change the field that is later saved.
		/// </summary>
		protected virtual bool IsValidSourceCode()
		{
			string strStep = "Validating SourceCode";
    
			try
			{
				strStep = "Checking SourceCode";
				if ( this.sourceCode == null)
					this.sourceCode = "";

				// Trimming first means a whitespace-only code counts as not specified.
				this.sourceCode = this.sourceCode.Trim();
				if ( this.sourceCode.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "SourceCode not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidSourceCode.SourceCodeNotSpecified";
					return false;
				}

				// The limit of 1 matches both the SourceCode setter, which keeps only the first
				// character, and the size given to @SourceCode.
				if ( !SqlAccessor.IsValidVarChar( this.sourceCode, 1 ) )
				{
					this.messageNumber = 100;
					this.messageText = "SourceCode is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidSourceCode.SourceCodeTooLong";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		protected virtual bool IsValidPointTypeCode()
		{
			string strStep = "Validating PointTypeCode";
    
			try
			{
				strStep = "Checking PointTypeCode";
				if ( this.pointTypeCode == null)
					this.pointTypeCode = "";

				this.pointTypeCode = this.pointTypeCode.Trim();
				if ( this.pointTypeCode.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "PointTypeCode not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidPointTypeCode.PointTypeCodeNotSpecified";
					return false;
				}

				// Called with 24, the same size BuildParametersSaveNew and
				// BuildParametersSaveExisting use for @PointTypeCode.
				if ( !SqlAccessor.IsValidVarChar( this.pointTypeCode, 24 ) )
				{
					this.messageNumber = 100;
					this.messageText = "PointTypeCode is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidPointTypeCode.PointTypeCodeTooLong";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Only reached for inserts, through IsValidForSaveNew; it trims logonUser in place before
		/// the value is copied onto the AccountHistory row.
		/// </summary>
		protected virtual bool IsValidLogonUser()
		{
			string strStep = "Validating LogonUser";
    
			try
			{
				strStep = "Checking LogonUser";
				if ( this.logonUser == null)
					this.logonUser = "";

				this.logonUser = this.logonUser.Trim();
				if ( this.logonUser.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "LogonUser not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidLogonUser.LogonUserNotSpecified";
					return false;
				}

				// Limit 24 for the logon user; failure sets the "too long" message and stops the
				// save.
				if ( !SqlAccessor.IsValidVarChar( this.logonUser, 24 ) )
				{
					this.messageNumber = 100;
					this.messageText = "LogonUser is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidLogonUser.LogonUserTooLong";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Requires a non-empty code for inserts. Because of this check, SaveNew only reaches its
		/// history step after this has already trimmed accountHistoryTypeCode.
		/// </summary>
		protected virtual bool IsValidAccountHistoryTypeCode()
		{
			string strStep = "Validating AccountHistoryTypeCode";
    
			try
			{
				strStep = "Checking Account History Type Code";
				if ( this.accountHistoryTypeCode == null)
					this.accountHistoryTypeCode = "";

				this.accountHistoryTypeCode = this.accountHistoryTypeCode.Trim();
				if ( this.accountHistoryTypeCode.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Account History Type Code not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidAccountHistoryTypeCode.AccountHistoryTypeCodeNotSpecified";
					return false;
				}

				// Limit 50 for the history type code, checked after trimming.
				if ( !SqlAccessor.IsValidVarChar( this.accountHistoryTypeCode, 50 ) )
				{
					this.messageNumber = 100;
					this.messageText = "Account History Type Code is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.Adjustment.IsValidAccountHistoryTypeCode.AccountHistoryTypeCodeTooLong";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}


		/// <summary>
		/// Inserts need the shared checks plus a history type code and a logon user, because
		/// SaveNew copies both onto the AccountHistory row.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string strStep = "";
    
			try
			{
				strStep = "Validating Adjustment object for save";

				if ( !this.IsValidForSave() )
					return false;

				if ( !this.IsValidAccountHistoryTypeCode() )
					return false;

				if ( !this.IsValidLogonUser() )
					return false;

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		/// <summary>
		/// Updates use only the shared checks, since SaveExisting writes no history row.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string strStep = "";

			try
			{
				strStep = "Validating Adjustment object for save";

				return this.IsValidForSave();
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}


		/// <summary>
		/// Appends the insert parameters in a fixed order, turning sentinel values into DBNull: an
		/// empty source file or merchant code, a MinValue expiry, and zero batch, transfer, history
		/// or customer ids. The local aliases only shorten the SqlAccessor type names.
		/// </summary>
		protected virtual void BuildParametersSaveNew( ref ArrayList parameters )
		{
			string strStep = "";

			try
			{
				// Local aliases are used as they stand: the one named nvarchar maps to VarChar,
				// and the one named varchar maps to Char.
				SqlAccessor.ParamDirections input = SqlAccessor.ParamDirections.Input;
				SqlAccessor.DataTypes nvarchar = SqlAccessor.DataTypes.VarChar;
				SqlAccessor.DataTypes numeric = SqlAccessor.DataTypes.Int;
				SqlAccessor.DataTypes datetime = SqlAccessor.DataTypes.DateTime;
				SqlAccessor.DataTypes money = SqlAccessor.DataTypes.Decimal;
				SqlAccessor.DataTypes varchar = SqlAccessor.DataTypes.Char;

				parameters.Add( new SqlAccessor.Parameter( "@AdjustmentDt", datetime, input, this.adjustmentDate ) );
				parameters.Add( new SqlAccessor.Parameter( "@EffectiveDt", datetime, input, this.effectiveDate ) );
				parameters.Add( new SqlAccessor.Parameter( "@Points", money, input, this.points ) );
				// A whitespace-only source file also counts as empty and goes out as DBNull; a
				// non-empty value is sent untrimmed.
				if ( this.sourceFile == null || this.sourceFile.Trim() == "" )
					parameters.Add( new SqlAccessor.Parameter( "@SourceFile", nvarchar, input, DBNull.Value, 50 ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@SourceFile", nvarchar, input, this.sourceFile, 50 ) );

				// MinValue means no expiry, so it is sent as NULL rather than as the minimum date.
				if ( this.expiredDate.Equals( DateTime.MinValue ) )
					parameters.Add( new SqlAccessor.Parameter( "@ExpiredDt", datetime, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@ExpiredDt", datetime, input, this.expiredDate ) );

				parameters.Add( new SqlAccessor.Parameter( "@AccountID", numeric, input, this.accountId ) );
				// SourceCode is sent with the Char type and size 1, matching the setter truncation
				// and the validator limit.
				parameters.Add( new SqlAccessor.Parameter( "@SourceCode", varchar, input, this.sourceCode, 1 ) );
				parameters.Add( new SqlAccessor.Parameter( "@PointTypeCode", nvarchar, input, this.pointTypeCode, 24 ) );

				// Zero ids for batches, transfer account, history and customer mean "none" and
				// become DBNull, so these columns stay NULL instead of holding 0.
				if ( this.stmtBatchId == 0 )
					parameters.Add( new SqlAccessor.Parameter( "@StmtBatchID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@StmtBatchID", numeric, input, this.stmtBatchId ) );

				if ( this.transferAccountId == 0 )
					parameters.Add( new SqlAccessor.Parameter( "@TransferAccountID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@TransferAccountID", numeric, input, this.transferAccountId ) );

				if ( this.importBatchId == 0 )
					parameters.Add( new SqlAccessor.Parameter( "@ImportBatchID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@ImportBatchID", numeric, input, this.importBatchId ) );

				if ( this.merchantCode == null || this.merchantCode.Trim() == "" )
					parameters.Add( new SqlAccessor.Parameter( "@MerchantCode", nvarchar, input, DBNull.Value, 24 ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@MerchantCode", nvarchar, input, this.merchantCode, 24 ) );

				// Filled by SaveNew from the history row it just saved, so this is normally
				// non-zero on the insert path.
				if ( this.accountHistoryId == 0 ) 
					parameters.Add( new SqlAccessor.Parameter( "@AccountHistoryID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@AccountHistoryID", numeric, input, this.accountHistoryId ) );

				if ( this.customerId == 0 ) 
					parameters.Add( new SqlAccessor.Parameter( "@CustomerID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@CustomerID", numeric, input, this.customerId ) );
			}
			catch ( VaultException exVault )
			{
				// add this object's details and rethrow 
				exVault.Handle( exVault, "" );
				throw exVault;
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}

		protected virtual void BuildParametersSaveExisting( ref ArrayList parameters )
		{
			string strStep = "";

			try
			{
				SqlAccessor.ParamDirections input = SqlAccessor.ParamDirections.Input;
				SqlAccessor.DataTypes nvarchar = SqlAccessor.DataTypes.VarChar;
				SqlAccessor.DataTypes numeric = SqlAccessor.DataTypes.Int;
				SqlAccessor.DataTypes datetime = SqlAccessor.DataTypes.DateTime;
				SqlAccessor.DataTypes money = SqlAccessor.DataTypes.Decimal;
				SqlAccessor.DataTypes varchar = SqlAccessor.DataTypes.Char;
				
				// adjustmentId is positive here, because both SaveExisting paths are reached only
				// when adjustmentId > 0.
				parameters.Add( new SqlAccessor.Parameter( "@AdjustmentID", numeric, input, this.adjustmentId ) );
				parameters.Add( new SqlAccessor.Parameter( "@AdjustmentDt", datetime, input, this.adjustmentDate ) );
				parameters.Add( new SqlAccessor.Parameter( "@EffectiveDt", datetime, input, this.effectiveDate ) );
				parameters.Add( new SqlAccessor.Parameter( "@Points", money, input, this.points ) );
				if ( this.sourceFile == null || this.sourceFile.Trim() == "" )
					parameters.Add( new SqlAccessor.Parameter( "@SourceFile", nvarchar, input, DBNull.Value, 50 ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@SourceFile", nvarchar, input, this.sourceFile, 50 ) );

				if ( this.expiredDate.Equals( DateTime.MinValue ) )
					parameters.Add( new SqlAccessor.Parameter( "@ExpiredDt", datetime, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@ExpiredDt", datetime, input, this.expiredDate ) );

				parameters.Add( new SqlAccessor.Parameter( "@AccountID", numeric, input, this.accountId ) );
				parameters.Add( new SqlAccessor.Parameter( "@SourceCode", varchar, input, this.sourceCode, 1 ) );
				parameters.Add( new SqlAccessor.Parameter( "@PointTypeCode", nvarchar, input, this.pointTypeCode, 24 ) );

				if ( this.stmtBatchId == 0 )
					parameters.Add( new SqlAccessor.Parameter( "@StmtBatchID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@StmtBatchID", numeric, input, this.stmtBatchId ) );

				if ( this.transferAccountId == 0 )
					parameters.Add( new SqlAccessor.Parameter( "@TransferAccountID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@TransferAccountID", numeric, input, this.transferAccountId ) );

				if ( this.importBatchId == 0 )
					parameters.Add( new SqlAccessor.Parameter( "@ImportBatchID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@ImportBatchID", numeric, input, this.importBatchId ) );

				if ( this.merchantCode == null || this.merchantCode.Trim() == "" )
					parameters.Add( new SqlAccessor.Parameter( "@MerchantCode", nvarchar, input, DBNull.Value, 24 ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@MerchantCode", nvarchar, input, this.merchantCode, 24 ) );

				if ( this.accountHistoryId == 0 ) 
					parameters.Add( new SqlAccessor.Parameter( "@AccountHistoryID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@AccountHistoryID", numeric, input, this.accountHistoryId ) );

				if ( this.customerId == 0 ) 
					parameters.Add( new SqlAccessor.Parameter( "@CustomerID", numeric, input, DBNull.Value ) );
				else
					parameters.Add( new SqlAccessor.Parameter( "@CustomerID", numeric, input, this.customerId ) );
			}
			catch ( Exception ex )
			{
				throw new VaultException( ex, "", strStep, true, false );
			}
		}


		/// <summary>
		/// Setting this to a positive value switches Save to the update path, whether or not a row
		/// was ever loaded.
		/// </summary>
		public virtual int AdjustmentID
		{
			get { return this.adjustmentId; }
			set { this.adjustmentId = value; }
		}

		public virtual DateTime AdjustmentDate
		{
			get { return this.adjustmentDate; }
			set { this.adjustmentDate = value; }
		}

		public virtual DateTime EffectiveDate
		{
			get { return this.effectiveDate; }
			set { this.effectiveDate = value; }
		}

		public virtual decimal Points
		{
			get { return this.points; }
			set { this.points = value; }
		}

		public virtual string SourceFile
		{
			get { return this.sourceFile; }
			set { this.sourceFile = value; }
		}

		public virtual DateTime ExpiredDate
		{
			get { return this.expiredDate; }
			set { this.expiredDate = value; }
		}

		public virtual int AccountId
		{
			get { return this.accountId; }
			set { this.accountId = value; }
		}

		public virtual string SourceCode
		{
			get { return this.sourceCode; }
			// Keeps only the first character: "AB" is stored as "A", while null and one-character
			// values are stored unchanged.
			set { this.sourceCode = ( value != null && value.Length > 1 ) ? value.Substring (0,1) : value; }
		}

		/// <summary>
		/// Read-only; filled only by SetValues from a loaded row.
		/// </summary>
		public virtual int SourceId
		{
			get { return this.sourceId; }
		}

		public virtual string PointTypeCode
		{
			get { return this.pointTypeCode; }
			set { this.pointTypeCode = value; }
		}

		public virtual int PointTypeId
		{
			get { return this.pointTypeId; }
		}

		public virtual int StmtBatchId
		{
			get { return this.stmtBatchId; }
			set { this.stmtBatchId = value; }
		}

		public virtual int TransferAccountId
		{
			get { return this.transferAccountId; }
			set { this.transferAccountId = value; }
		}

		public virtual int ImportBatchId
		{
			get { return this.importBatchId; }
			set { this.importBatchId = value; }
		}

		public virtual string MerchantCode
		{
			get { return this.merchantCode; }
			set { this.merchantCode = value; }
		}

		/// <summary>
		/// Returns the numeric merchantId as text, for example 0 becomes "0"; there is no setter,
		/// and merchantCode is the value that gets saved.
		/// </summary>
		public virtual string MerchantID
		{
			get { return this.merchantId.ToString(); }
		}

		public virtual int AccountHistoryId
		{
			get { return this.accountHistoryId; }
			set { this.accountHistoryId = value; }
		}

		public virtual int CustomerId
		{
			get { return this.customerId; }
			set { this.customerId = value; }
		}

		/// <summary>
		/// Needed for inserts; when set, it also drives the role limit check in IsValidPoints.
		/// </summary>
		public virtual string LogonUser
		{
			get { return this.logonUser; }
			set { this.logonUser = value; }
		}

		public virtual string AdjustmentComment
		{
			get { return this.adjustmentComment; }
			set { this.adjustmentComment = value; }
		}

		public virtual string AccountHistoryTypeCode
		{
			get { return this.accountHistoryTypeCode; }
			set { this.accountHistoryTypeCode = value; }
		}

		public virtual string AccountHistoryTypeName
		{
			get { return this.accountHistoryTypeName; }
		}

		/// <summary>
		/// True for any positive key, including one set through the constructor or AdjustmentID
		/// without a Load; Save(ref, ref) uses it to choose update over insert.
		/// </summary>
		public bool Loaded
		{
			get
			{
				if ( this.adjustmentId > 0 ) 
					return true;
				else
					return false;
			}
		}

	}
}
