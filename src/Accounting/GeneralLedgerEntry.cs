/*
 * Maps one general ledger row to an object and writes it back through named stored procedures via
 * SqlAccessor. A caller fills the object in one of three ways: Load by key, SetValues from a row
 * view or reader, or CreateTransaction from an ITransactable. The caller then calls Save, which
 * inserts when the key is zero and updates otherwise. Every insert or update runs validation
 * first. A failed check returns without touching the database and leaves a result in the inherited
 * messageNumber, messageText and messageCode fields, so callers must inspect those fields. Other
 * failures surface as VaultException, carrying the step text last stored in the local tempStr.
 */
using System;
using System.Data;
using System.Collections; 
using System.Data.SqlClient; 

using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;
using Obvifen.PRIVAVEX.Vault.Toolkit;

/// <summary>
/// GeneralLedgerEntry is a GeneralLedgerEntry object.
/// </summary> 
namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	/// <summary>
	/// The type and code fields come in pairs. Saves send only the codes (type, payment method,
	/// currency, source). The matching IDs, and SourceID, are filled only from a loaded row or from
	/// CreateTransaction.
	/// </summary>
	public class GeneralLedgerEntry : VaultObjectBase, iVaultDataObject, IGeneralLedger
	{
		#region Field defines

		/// <summary>
		/// Column names that both SetValues overloads read. Each one must match what the
		/// GetGeneralLedgerEntry procedure returns, or the lookup for that column fails and is
		/// wrapped with its step text.
		/// </summary>
		protected const string GENERALLEDGERENTRYIDFIELD = "GeneralLedgerEntryID"
		;protected const string AMOUNTFIELD = "Amount"
		;protected const string DATEFIELD = "Date"
		;protected const string GENERALLEDGERTYPEIDFIELD = "GeneralLedgerTypeID"
		;protected const string GENERALLEDGERTYPECODEFIELD = "GeneralLedgerTypeCode"
		;protected const string PAYMENTMETHODTYPEIDFIELD = "PaymentMethodTypeID"
		;protected const string CURRENCYTYPEIDFIELD = "CurrencyTypeID"
		;protected const string PAYMENTMETHODTYPECODEFIELD = "PaymentMethodTypeCode"
		;protected const string CURRENCYTYPECODEFIELD = "CurrencyTypeCode"
		;protected const string FEEIDFIELD = "FeeID"
		;protected const string SOURCEIDFIELD = "SourceID"
		;protected const string SOURCECODEFIELD = "SourceCode"
		;protected const string ACCOUNTIDFIELD = "AccountID"
		;				
		#endregion

		#region Parameter defines 
		
		/// <summary>
		/// Stored procedure parameter names, each the matching column name with an @ prefix.
		/// GENERALLEDGERENTRYIDPARAM also names the value SaveNew receives back from the insert.
		/// </summary>
		protected const string GENERALLEDGERENTRYIDPARAM = "@GeneralLedgerEntryID"
		;protected const string AMOUNTPARAM = "@Amount"
		;protected const string DATEPARAM = "@Date"
		;protected const string GENERALLEDGERTYPEIDPARAM = "@GeneralLedgerTypeID"
		;protected const string GENERALLEDGERTYPECODEPARAM = "@GeneralLedgerTypeCode"
		;protected const string PAYMENTMETHODTYPEIDPARAM = "@PaymentMethodTypeID"
		;protected const string CURRENCYTYPEIDPARAM = "@CurrencyTypeID"
		;protected const string PAYMENTMETHODTYPECODEPARAM = "@PaymentMethodTypeCode"
		;protected const string CURRENCYTYPECODEPARAM = "@CurrencyTypeCode"
		;protected const string FEEIDPARAM = "@FeeID"
		;protected const string SOURCEIDPARAM = "@SourceID"
		;protected const string SOURCECODEPARAM = "@SourceCode"
		;protected const string ACCOUNTIDPARAM = "@AccountID"
		;
		#endregion

		#region Sproc defines

		/// <summary>
		/// These are virtual so a derived class can point saves and loads at other procedures. It
		/// does not need to override the save or load methods themselves.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME { get { return "SaveExistingGeneralLedgerEntry";}}
		protected virtual string SP_SAVENEWNAME { get { return "SaveNewGeneralLedgerEntry";}}
		protected virtual string SP_GETBYIDNAME { get { return "GetGeneralLedgerEntry";}}
		#endregion

		#region Class members

		/// <summary>
		/// generalLedgerEntryID is of type int.
		/// </summary>
		protected int generalLedgerEntryID = 0;

		/// <summary>
		/// amount is of type decimal.
		/// </summary>
		protected decimal amount = (decimal)0;

		/// <summary>
		/// date is of type DateTime.
		/// </summary>
		protected DateTime date = DateTime.Now;

		/// <summary>
		/// generalLedgerTypeID is of type int.
		/// </summary>
		protected int generalLedgerTypeID = 0;

		/// <summary>
		/// generalLedgerTypeCode is of type string.
		/// </summary>
		protected string generalLedgerTypeCode = "";

		/// <summary>
		/// paymentMethodTypeID is of type int.
		/// </summary>
		protected int paymentMethodTypeID = 0;

		/// <summary>
		/// currencyTypeID is of type int.
		/// </summary>
		protected int currencyTypeID = 0;

		/// <summary>
		/// paymentMethodTypeCode is of type string.
		/// </summary>
		protected string paymentMethodTypeCode = "";

		/// <summary>
		/// currencyTypeCode is of type string.
		/// </summary>
		protected string currencyTypeCode = "";

		/// <summary>
		/// feeID is of type int.
		/// </summary>
		protected int feeID = 0;

		/// <summary>
		/// sourceID is of type int.
		/// </summary>
		protected int sourceID = 0;

		/// <summary>
		/// sourceCode is of type string.
		/// </summary>
		protected string sourceCode = "";

		/// <summary>
		/// accountID is of type int.
		/// </summary>
		protected int accountID = 0;
		#endregion

		#region Constructors 

		/// <summary>
		/// Default constructor.
		/// </summary>
		public GeneralLedgerEntry()
		{
		}

		/// <summary>
		/// Constructor with a defined generalLedgerEntryID.
		/// </summary>
		public GeneralLedgerEntry(int generalLedgerEntryID) : this()
		{
			// Setting only the key is enough to make Loaded true. A later Save will then update
			// this ID even if Load was never called.
			this.generalLedgerEntryID = generalLedgerEntryID;
		}

		#endregion

		#region Public Properties

		public virtual bool Loaded
		{
			// Loaded means the key is nonzero, not that a row was read. After Load of an ID with
			// no row, the key stays set and this still returns true.
			get { return (generalLedgerEntryID != 0); }
		}

		public virtual int GeneralLedgerEntryID
		{
			get { return generalLedgerEntryID; }
			set 
			{ 
				generalLedgerEntryID = value;
			}
		}

		public virtual decimal Amount
		{
			get { return amount; }
			set 
			{ 
				amount = value;
			}
		}

		public virtual DateTime Date
		{
			get { return date; }
			set 
			{ 
				date = value;
			}
		}

		/// <summary>
		/// There is no setter. This ID, like PaymentMethodTypeID, CurrencyTypeID and SourceID,
		/// changes only through SetValues or CreateTransaction.
		/// </summary>
		public virtual int GeneralLedgerTypeID
		{
			get { return generalLedgerTypeID; }
		}

		public virtual string GeneralLedgerTypeCode
		{
			get { return generalLedgerTypeCode; }
			set 
			{ 
				generalLedgerTypeCode = value;
			}
		}

		public virtual int PaymentMethodTypeID
		{
			get { return paymentMethodTypeID; }
		}

		public virtual string PaymentMethodTypeCode
		{
			get { return paymentMethodTypeCode; }
			set 
			{ 
				paymentMethodTypeCode = value;
			}
		}

		public virtual int CurrencyTypeID
		{
			get { return currencyTypeID; }
		}

		public virtual string CurrencyTypeCode
		{
			get { return currencyTypeCode; }
			set 
			{ 
				currencyTypeCode = value;
			}
		}

		/// <summary>
		/// A FeeID of 0 means no fee. BuildParametersSave sends it to the procedure as database
		/// NULL.
		/// </summary>
		public virtual int FeeID
		{
			get { return feeID; }
			set 
			{ 
				feeID = value;
			}
		}

		public virtual int SourceID
		{
			get { return sourceID; }
		}

		public virtual string SourceCode
		{
			get { return sourceCode; }
			set 
			{ 
				sourceCode = value;
			}
		}

		public virtual int AccountID
		{
			get { return accountID; }
			set 
			{ 
				accountID = value;
			}
		}
		#endregion

		#region Methods for saving
		/// <summary>
		/// Appends the fields shared by insert and update to the caller's list. Amount goes as
		/// Money size 8, Date as DateTime size 8, the four codes as VarChar size 24, and FeeID and
		/// AccountID as Int size 4. The key parameter is added only by BuildParametersSaveExisting.
		/// </summary>
		protected virtual void BuildParametersSave(ref ArrayList parameters)
		{
			// tempStr records the step in progress, so a wrapped exception names the parameter
			// that failed. The list may already hold the parameters added before that step.
			string tempStr = "";
			try
			{
					tempStr = "Adding parameter for field Amount";
					parameters.Add(new Parameter(AMOUNTPARAM, DataTypes.Money, ParamDirections.Input, amount, 8));

					tempStr = "Adding parameter for field Date";
					parameters.Add(new Parameter(DATEPARAM, DataTypes.DateTime, ParamDirections.Input, date, 8));

					tempStr = "Adding parameter for field GeneralLedgerTypeCode";
					parameters.Add(new Parameter(GENERALLEDGERTYPECODEPARAM, DataTypes.VarChar, ParamDirections.Input, generalLedgerTypeCode, 24));

					tempStr = "Adding parameter for field PaymentMethodTypeCode";
					parameters.Add(new Parameter(PAYMENTMETHODTYPECODEPARAM, DataTypes.VarChar, ParamDirections.Input, paymentMethodTypeCode, 24));

					tempStr = "Adding parameter for field CurrencyTypeCode";
					parameters.Add(new Parameter(CURRENCYTYPECODEPARAM, DataTypes.VarChar, ParamDirections.Input, currencyTypeCode, 24));

					tempStr = "Adding parameter for field FeeID";
				// Zero stands for no fee, so it reaches the procedure as NULL rather than the
				// number 0.
				if (feeID == 0)
					parameters.Add(new Parameter(FEEIDPARAM, DataTypes.Int, ParamDirections.Input, DBNull.Value, 4));
				else
					parameters.Add(new Parameter(FEEIDPARAM, DataTypes.Int, ParamDirections.Input, feeID, 4));

					tempStr = "Adding parameter for field SourceCode";
					parameters.Add(new Parameter(SOURCECODEPARAM, DataTypes.VarChar, ParamDirections.Input, sourceCode, 24));

					tempStr = "Adding parameter for field AccountID";
					parameters.Add(new Parameter(ACCOUNTIDPARAM, DataTypes.Int, ParamDirections.Input, accountID, 4));

			}
			catch(Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}

		/// <summary>
		/// An insert needs only the shared fields. The new key comes back from the procedure call
		/// in SaveNew instead of being sent.
		/// </summary>
		protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
		{
			string tempStr = "";
			try
			{
				tempStr = "Building new parameters for save new in GeneralLedgerEntry.";
				BuildParametersSave(ref parameters);
			}
			catch (VaultException vEx)
			{
				// A VaultException from the nested builder is handled and rethrown unchanged. This
				// keeps it from being wrapped a second time with this method's step text.
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}

		protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
		{
			string tempStr = "";
			try
			{
					tempStr = "Adding parameter for field GeneralLedgerEntryID";
					// The key is added first and then the shared fields. The update list is
					// therefore the insert list plus GeneralLedgerEntryID.
					parameters.Add(new Parameter(GENERALLEDGERENTRYIDPARAM, DataTypes.Int, ParamDirections.Input, generalLedgerEntryID, 4));

				tempStr = "Building new parameters for save existing in GeneralLedgerEntry.";
				BuildParametersSave(ref parameters);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}
		#endregion

		#region Protected Save Methods GeneralLedgerEntry

		/// <summary>
		/// Updates the row for the current key on a connection SqlAccessor opens from
		/// ConnectionStringKey, outside any caller transaction. A validation failure returns
		/// quietly with that check's message fields set, and no exception reaches the caller.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string tempStr = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;

			try
			{
				// The validation also trims the code fields and turns null codes into empty
				// strings. The values sent are the normalized ones, and the object keeps them
				// afterward.
				if (!(IsValidForSaveExisting())) return;

				tempStr = "Creating instances of objects";
				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				
				BuildParametersSaveExisting(ref parameters);

				tempStr = "Saving existing GeneralLedgerEntry Record";
				
				sql.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

				// On success messageNumber is reset to 0. The key is recorded in messageParams
				// under a placeholder token that matches the message text.
				messageNumber = 0;
				messageText = String.Format("GeneralLedgerEntry Record: {0} was updated successfully.", generalLedgerEntryID);
				messageCode = "Business.Accounting.GeneralLedgerEntry.SaveExisting.GeneralLedgerEntryUpdateSuccessful";
				messageParams.Add("#m#GeneralLedgerEntryId#m#", generalLedgerEntryID);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
			finally
			{
				sql = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Same steps as the parameterless SaveExisting, but the procedure runs on the caller's
		/// connection and transaction. Commit or rollback is left to the caller.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string tempStr = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;

			try
			{
				if (!(IsValidForSaveExisting())) return;

				tempStr = "Creating instances of objects";
				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				
				BuildParametersSaveExisting(ref parameters);

				tempStr = "Saving existing GeneralLedgerEntry Record";
				
				sql.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

				messageNumber = 0;
				messageText = String.Format("GeneralLedgerEntry Record: {0} was updated successfully.", generalLedgerEntryID);
				messageCode = "Business.Accounting.GeneralLedgerEntry.SaveExisting.GeneralLedgerEntryUpdateSuccessful";
				messageParams.Add("#m#GeneralLedgerEntryId#m#", generalLedgerEntryID);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
			finally
			{
				sql = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Inserts a new row and keeps the key the procedure returns. As with SaveExisting, failed
		/// validation returns without an exception and with the message fields set.
		/// </summary>
		protected virtual void SaveNew()
		{
			string tempStr = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;
			try
			{
				if (!(IsValidForSaveNew())) return;

				tempStr = "Creating instances of objects";
				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				tempStr = "Building parameters to Save a new GeneralLedgerEntry.";
				BuildParametersSaveNew(ref parameters);

				tempStr = "Saving new GeneralLedgerEntry Record";
				// The key is replaced by the number RunSPReturnNumber returns for the named ID
				// parameter. Once it is nonzero Loaded turns true, so calling Save again on this
				// object updates the new row instead of inserting a second one.
				generalLedgerEntryID = sql.RunSPReturnNumber(SP_SAVENEWNAME, GENERALLEDGERENTRYIDPARAM, ref parameters);

				messageNumber = 0;
				messageText = String.Format("GeneralLedgerEntry Record: {0} was inserted successfully.", generalLedgerEntryID);
				messageCode = "Business.Accounting.GeneralLedgerEntry.New.GeneralLedgerEntryInsertSuccessful";
				messageParams.Add("#m#GeneralLedgerEntryId#m#", generalLedgerEntryID);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
			finally
			{
				sql = null;
				parameters = null;
			}
		} //SaveNew GeneralLedgerEntry

		/// <summary>
		/// Transactional form of SaveNew. The insert and the returned key use the caller's
		/// connection and transaction, so if the caller rolls back, this object still holds a key
		/// with no committed row.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string tempStr = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;
			try
			{
				if (!(IsValidForSaveNew())) return;

				tempStr = "Creating instances of objects";
				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				tempStr = "Building parameters to Save a new GeneralLedgerEntry.";
				BuildParametersSaveNew(ref parameters);

				tempStr = "Saving new GeneralLedgerEntry Record";
				generalLedgerEntryID = sql.RunSPReturnNumber(SP_SAVENEWNAME, GENERALLEDGERENTRYIDPARAM, ref parameters, ref conn, ref trans);

				messageNumber = 0;
				messageText = String.Format("GeneralLedgerEntry Record: {0} was inserted successfully.", generalLedgerEntryID);
				messageCode = "Business.Accounting.GeneralLedgerEntry.New.GeneralLedgerEntryInsertSuccessful";
				messageParams.Add("#m#GeneralLedgerEntryId#m#", generalLedgerEntryID);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
			finally
			{
				sql = null;
				parameters = null;
			}
		} //SaveNew GeneralLedgerEntry

		#endregion

		#region Methods for validation

		/// <summary>
		/// Runs the field checks in a fixed order and stops at the first failure, so the message
		/// fields describe only that one problem. For example, a blank GeneralLedgerTypeCode
		/// together with AccountID 0 reports GeneralLedgerTypeCodeNotSpecified, and the AccountID
		/// check never runs.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string tempStr = "";
			try
			{
					tempStr = "Validating Amount.";
					if(!(IsValidAmount())) return false;

					tempStr = "Validating Date.";
					if(!(IsValidDate())) return false;

					tempStr = "Validating GeneralLedgerTypeCode.";
					if(!(IsValidGeneralLedgerTypeCode())) return false;

					tempStr = "Validating PaymentMethodTypeCode.";
					if(!(IsValidPaymentMethodTypeCode())) return false;

					tempStr = "Validating CurrencyTypeCode.";
					if(!(IsValidCurrencyTypeCode())) return false;

					tempStr = "Validating FeeID.";
					if(!(IsValidFeeID())) return false;

					tempStr = "Validating SourceCode.";
					if(!(IsValidSourceCode())) return false;

					tempStr = "Validating AccountID.";
					if(!(IsValidAccountID())) return false;

				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}

		/// <summary>
		/// Insert validation is the shared check alone, so a zero key is acceptable here.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string tempStr = "";
			try
			{
				tempStr = "Validating GeneralLedgerEntry object for save.";
				return IsValidForSave();
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}

		/// <summary>
		/// An update first requires a nonzero key, then the same shared checks as an insert. A zero
		/// key fails with messageNumber 100 before any field is trimmed.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string tempStr = "";
			try
			{
				tempStr = "Validating GeneralLedgerEntryID.";
				if (!( IsValidGeneralLedgerEntryID() )) return false;
				tempStr = "Validating GeneralLedgerEntry object for save.";
				if (!(IsValidForSave())) return false;
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}
		#endregion

		#region Validate Field Methods
		/// <summary>
		/// Zero is the no-key value used throughout the class. Load relies on this check to skip
		/// the query, and IsValidForSaveExisting relies on it to block updates.
		/// </summary>
		protected virtual bool IsValidGeneralLedgerEntryID()
		{
			string tempStr = "";

			try
			{
				tempStr = "Checking GeneralLedgerEntryID";
				if (generalLedgerEntryID.Equals(0))
				{
					messageNumber = 100;
					messageText = "GeneralLedgerEntryID not specified.";
					messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidGeneralLedgerEntryID.GeneralLedgerEntryIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidGeneralLedgerEntryID

		/// <summary>
		/// Any amount passes here, including zero and negative values. A derived class can override
		/// this method to add a rule.
		/// </summary>
		protected virtual bool IsValidAmount()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking Amount";
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidAmount

		/// <summary>
		/// Only DateTime.MinValue fails. The DateTime.Now value set when the object is constructed
		/// always passes.
		/// </summary>
		protected virtual bool IsValidDate()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking Date";
					if(date.Equals(DateTime.MinValue))
					{
						messageNumber = 100;
						messageText = "The Date must be set.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidDate.DateNotSpecified";
						return false;
					}
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidDate

		protected virtual bool IsValidGeneralLedgerTypeCode()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking GeneralLedgerTypeCode";
					// Normalizes the field in place: null becomes empty and surrounding whitespace
					// is trimmed. For example, " GL1 " is stored as "GL1" before the length checks
					// run and before the save parameters are built.
					if (generalLedgerTypeCode == null) generalLedgerTypeCode = "";
					generalLedgerTypeCode = generalLedgerTypeCode.Trim();
					if(generalLedgerTypeCode.Length == 0)
					{
						messageNumber = 100;
						messageText = "GeneralLedgerTypeCode not specified.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidGeneralLedgerTypeCode.GeneralLedgerTypeCodeNotSpecified";
						return false;
					}

					// The limit of 24 matches the VarChar size BuildParametersSave uses for this
					// parameter.
					if(!SqlAccessor.IsValidVarChar(generalLedgerTypeCode, 24))
					{
						messageNumber = 100;
						messageText = "GeneralLedgerTypeCode is too long.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidGeneralLedgerTypeCode.GeneralLedgerTypeCodeTooLong";
						return false;
					}
					
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidGeneralLedgerTypeCode

		/// <summary>
		/// Same normalize-then-check sequence as the GeneralLedgerTypeCode check, with its own
		/// message codes. A whitespace-only value trims to empty and fails as not specified.
		/// </summary>
		protected virtual bool IsValidPaymentMethodTypeCode()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking PaymentMethodTypeCode";
					if (paymentMethodTypeCode == null) paymentMethodTypeCode = "";
					paymentMethodTypeCode = paymentMethodTypeCode.Trim();
					if(paymentMethodTypeCode.Length == 0)
					{
						messageNumber = 100;
						messageText = "PaymentMethodTypeCode not specified.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidPaymentMethodTypeCode.PaymentMethodTypeCodeNotSpecified";
						return false;
					}

					if(!SqlAccessor.IsValidVarChar(paymentMethodTypeCode, 24))
					{
						messageNumber = 100;
						messageText = "PaymentMethodTypeCode is too long.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidPaymentMethodTypeCode.PaymentMethodTypeCodeTooLong";
						return false;
					}
					
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidPaymentMethodTypeCode

		/// <summary>
		/// Same normalize-then-check sequence for the currency code. A null code is replaced by an
		/// empty string and then fails with messageNumber 100.
		/// </summary>
		protected virtual bool IsValidCurrencyTypeCode()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking CurrencyTypeCode";
					if (currencyTypeCode == null) currencyTypeCode = "";
					currencyTypeCode = currencyTypeCode.Trim();
					if(currencyTypeCode.Length == 0)
					{
						messageNumber = 100;
						messageText = "CurrencyTypeCode not specified.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidCurrencyTypeCode.CurrencyTypeCodeNotSpecified";
						return false;
					}

					if(!SqlAccessor.IsValidVarChar(currencyTypeCode, 24))
					{
						messageNumber = 100;
						messageText = "CurrencyTypeCode is too long.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidCurrencyTypeCode.CurrencyTypeCodeTooLong";
						return false;
					}
					
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidCurrencyTypeCode

		/// <summary>
		/// Any FeeID passes. Zero is allowed and is sent as NULL.
		/// </summary>
		protected virtual bool IsValidFeeID()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking FeeID";
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidFeeID

		protected virtual bool IsValidSourceCode()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking SourceCode";
					// Normalized in place like the other codes, so "  " becomes empty and fails as
					// not specified. CreateTransaction does not set this field, so it must be
					// assigned before a save.
					if (sourceCode == null) sourceCode = "";
					sourceCode = sourceCode.Trim();
					if(sourceCode.Length == 0)
					{
						messageNumber = 100;
						messageText = "SourceCode not specified.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidSourceCode.SourceCodeNotSpecified";
						return false;
					}

					if(!SqlAccessor.IsValidVarChar(sourceCode, 1))
					{
						messageNumber = 100;
						messageText = "SourceCode is too long.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidSourceCode.SourceCodeTooLong";
						return false;
					}
					
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidSourceCode

		/// <summary>
		/// AccountID is required; zero fails with messageNumber 100. CreateTransaction copies it
		/// from the ITransactable.
		/// </summary>
		protected virtual bool IsValidAccountID()
		{
			string tempStr = "";
			try
			{
					tempStr = "Checking AccountID";
					if(accountID.Equals(0))
					{
						messageNumber = 100;
						messageText = "AccountID not specified.";
						messageCode = "Business.Accounting.GeneralLedgerEntry.IsValidAccountID.AccountIdNotSpecified";
						return false;
					}
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		} //IsValidAccountID
		#endregion

		#region Set Values Methods
		/// <summary>
		/// Copies every column into the fields, including the read-only IDs and the key. It clears
		/// message state first so a message from an earlier failure does not survive a reload. A
		/// failed column read is wrapped with the step naming that column, and fields copied before
		/// it keep their new values.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string tempStr = "";
			
			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				tempStr = "Getting GeneralLedgerEntryID from the dataset.";
				generalLedgerEntryID = SqlAccessor.GetIntValue(row, GENERALLEDGERENTRYIDFIELD);

				tempStr = "Getting Amount from the dataset.";
				amount = SqlAccessor.GetDecimalValue(row, AMOUNTFIELD);

				tempStr = "Getting Date from the dataset.";
				date = SqlAccessor.GetDateTimeValue(row, DATEFIELD);

				tempStr = "Getting GeneralLedgerTypeID from the dataset.";
				generalLedgerTypeID = SqlAccessor.GetIntValue(row, GENERALLEDGERTYPEIDFIELD);

				tempStr = "Getting GeneralLedgerTypeCode from the dataset.";
				generalLedgerTypeCode = SqlAccessor.GetStringValue(row, GENERALLEDGERTYPECODEFIELD);

				tempStr = "Getting PaymentMethodTypeID from the dataset.";
				paymentMethodTypeID = SqlAccessor.GetIntValue(row, PAYMENTMETHODTYPEIDFIELD);

				tempStr = "Getting CurrencyTypeID from the dataset.";
				currencyTypeID = SqlAccessor.GetIntValue(row, CURRENCYTYPEIDFIELD);

				tempStr = "Getting PaymentMethodTypeCode from the dataset.";
				paymentMethodTypeCode = SqlAccessor.GetStringValue(row, PAYMENTMETHODTYPECODEFIELD);

				tempStr = "Getting CurrencyTypeCode from the dataset.";
				currencyTypeCode = SqlAccessor.GetStringValue(row, CURRENCYTYPECODEFIELD);

				tempStr = "Getting FeeID from the dataset.";
				feeID = SqlAccessor.GetIntValue(row, FEEIDFIELD);

				tempStr = "Getting SourceID from the dataset.";
				sourceID = SqlAccessor.GetIntValue(row, SOURCEIDFIELD);

				tempStr = "Getting SourceCode from the dataset.";
				sourceCode = SqlAccessor.GetStringValue(row, SOURCECODEFIELD);

				tempStr = "Getting AccountID from the dataset.";
				accountID = SqlAccessor.GetIntValue(row, ACCOUNTIDFIELD);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}

		/// <summary>
		/// Same mapping as the row-view overload, but it reads the reader's current record. The
		/// caller must already have advanced the reader with Read, as Load does.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			string tempStr = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				tempStr = "Getting GeneralLedgerEntryID from the datareader.";
				generalLedgerEntryID = SqlAccessor.GetIntValue(reader, GENERALLEDGERENTRYIDFIELD);

				tempStr = "Getting Amount from the datareader.";
				amount = SqlAccessor.GetDecimalValue(reader, AMOUNTFIELD);

				tempStr = "Getting Date from the datareader.";
				date = SqlAccessor.GetDateTimeValue(reader, DATEFIELD);

				tempStr = "Getting GeneralLedgerTypeID from the datareader.";
				generalLedgerTypeID = SqlAccessor.GetIntValue(reader, GENERALLEDGERTYPEIDFIELD);

				tempStr = "Getting GeneralLedgerTypeCode from the datareader.";
				generalLedgerTypeCode = SqlAccessor.GetStringValue(reader, GENERALLEDGERTYPECODEFIELD);

				tempStr = "Getting PaymentMethodTypeID from the datareader.";
				paymentMethodTypeID = SqlAccessor.GetIntValue(reader, PAYMENTMETHODTYPEIDFIELD);

				tempStr = "Getting CurrencyTypeID from the datareader.";
				currencyTypeID = SqlAccessor.GetIntValue(reader, CURRENCYTYPEIDFIELD);

				tempStr = "Getting PaymentMethodTypeCode from the datareader.";
				paymentMethodTypeCode = SqlAccessor.GetStringValue(reader, PAYMENTMETHODTYPECODEFIELD);

				tempStr = "Getting CurrencyTypeCode from the datareader.";
				currencyTypeCode = SqlAccessor.GetStringValue(reader, CURRENCYTYPECODEFIELD);

				tempStr = "Getting FeeID from the datareader.";
				feeID = SqlAccessor.GetIntValue(reader, FEEIDFIELD);

				tempStr = "Getting SourceID from the datareader.";
				sourceID = SqlAccessor.GetIntValue(reader, SOURCEIDFIELD);

				tempStr = "Getting SourceCode from the datareader.";
				sourceCode = SqlAccessor.GetStringValue(reader, SOURCECODEFIELD);

				tempStr = "Getting AccountID from the datareader.";
				accountID = SqlAccessor.GetIntValue(reader, ACCOUNTIDFIELD);
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}
		#endregion

		#region Load Methods GeneralLedgerEntry
		/// <summary>
		/// Load GeneralLedgerEntry based on Primary Key passed in.
		/// </summary>
		public virtual void Load(int generalLedgerEntryID)
		{
			string tempStr = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				tempStr = String.Format("Loading for GeneralLedgerEntryID: {0}", generalLedgerEntryID);
				// Stores the key first because the parameterless Load reads it from the field.
				// With ID 0, Load returns early with the not-specified message and runs no query.
				this.generalLedgerEntryID = generalLedgerEntryID;
				Load();
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}
		/// <summary>
		/// Load() using the existing Key.
		/// Loads the GeneralLedgerEntry depending upon the key member variables.
		/// </summary>
		public virtual void Load()
		{
			// Fetches one row by the current key through SP_GETBYIDNAME and copies it in with
			// SetValues. The outcome is reported only through the message fields: 0 when found,
			// 100 when the key is zero, 1000 when no row matches.
			string tempStr = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				tempStr = "Creating instances of objects";
				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				tempStr = "Loading GeneralLedgerEntry record.";

				// A zero key returns without a query, leaving messageNumber 100 from the check.
				// The finally block still runs, but the reader is null there.
				if(IsValidGeneralLedgerEntryID())
				{
					tempStr = "Adding parameters for Load by GeneralLedgerEntryID.";
					parameters.Add(new Parameter(GENERALLEDGERENTRYIDPARAM, DataTypes.Int, ParamDirections.Input, generalLedgerEntryID, 4));
					tempStr = String.Format("running stored procedure {0}", SP_GETBYIDNAME);
					reader = sql.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				}
				else
				{
					return;
				}
				
					
				// Only the first returned row is used. When none comes back, messageNumber is set
				// to 1000 and every field, the key included, keeps its previous value.
				if (reader.Read())
				{
					SetValues(reader);
					messageNumber = 0;
				}
				else
				{
					messageText = String.Format("GeneralLedgerEntry '{0}' not found.", generalLedgerEntryID);
					messageNumber = 1000;
					messageCode = "Business.Accounting.GeneralLedgerEntry.Load.GeneralLedgerEntryNotFound";
					messageParams.Add("#m#GeneralLedgerEntryId#m#", generalLedgerEntryID);					
				}
			}//try
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
			finally 
			{
				sql = null;
				parameters = null;

				// Closing the reader in finally releases it on the found, not-found and exception
				// paths alike.
				if (reader != null) 
				{
					reader.Close(); 
					reader = null;
				}
			}
		} //Load GeneralLedgerEntry

		#endregion

		#region Save Methods GeneralLedgerEntry

		/// <summary>
		/// Saves the GeneralLedgerEntry to the database.
		/// </summary>
		public virtual void Save()
		{
			string tempStr = "";
			try
			{
				// Message state is cleared here so the fields afterward describe only this save:
				// success text, the first validation failure, or nothing if an exception was
				// thrown.
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				//check for an existing record
				if (Loaded)
				{
					// The branch follows Loaded. A key of 0, such as a fresh entry built with
					// CreateTransaction, goes to SaveNew; a key of 42 goes to SaveExisting and
					// updates row 42.
					tempStr = String.Format("Saving existing GeneralLedgerEntry: {0}", generalLedgerEntryID);
					SaveExisting();
				}
				else
				{
					tempStr = "Saving new GeneralLedgerEntry record";
					SaveNew();
				}
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}

		/// <summary>
		/// Saves the GeneralLedgerEntry to the database using the transaction passed in.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string tempStr = "";
			try
			{
				// Transactional form of Save. Both branches pass the caller's connection and
				// transaction through, so a new key assigned here depends on the caller
				// committing.
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				//check for an existing record
				if (Loaded)
				{
					tempStr = String.Format("Saving existing GeneralLedgerEntry: {0}", generalLedgerEntryID);
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					tempStr = "Saving new GeneralLedgerEntry record";
					SaveNew(ref conn, ref trans);
				}
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempStr);
			}
		}
		#endregion

		/// <summary>
		/// Fills amount, account, source ID, and the type, payment method and currency codes and
		/// IDs from the ITransactable. It does not change date, feeID, sourceCode or the key, does
		/// not clear message state, and does not save, so Save must follow.
		/// </summary>
		public void CreateTransaction(ITransactable itemToTransact)
		{
			string tempString = "";
			try
			{
				tempString = "Creating General ledger object from ITransactable";				
					amount = itemToTransact.GetAmount();
					// Each getter is called twice, once for the code and once for the ID. If it
					// returns null, the member access throws, and the catch wraps that as a
					// VaultException with this step text.
					generalLedgerTypeCode = itemToTransact.GetGeneralLedgerEntryType().Code;
					generalLedgerTypeID = itemToTransact.GetGeneralLedgerEntryType().GeneralLedgerEntryTypeID;
					paymentMethodTypeCode = itemToTransact.GetPaymentMethod().Code;
					paymentMethodTypeID = itemToTransact.GetPaymentMethod().PaymentMethodTypeID;
					accountID = itemToTransact.AccountID;
					// sourceID is filled, but the save parameters send only sourceCode. This ID
					// reaches the object without being written by Save.
					sourceID = itemToTransact.SourceId;
					currencyTypeCode = itemToTransact.GetCurrencyType().Code;
					currencyTypeID = itemToTransact.GetCurrencyType().CurrencyTypeID;
			}
			catch (VaultException vEx)
			{
				vEx.Handle(vEx);
				throw vEx;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", tempString);
			}
		}

	}//End of class GeneralLedgerEntry
}//End of namespace
