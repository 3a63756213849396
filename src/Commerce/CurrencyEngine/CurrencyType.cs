/*
 * Stores a currency record (code, name, description, exchange rate and rate date) through stored
 * procedures and reads it back by numeric ID or by code. Save chooses insert or update by whether
 * the ID is nonzero. Each save path validates the fields, builds an ordered parameter list and
 * runs a procedure, either on its own connection or on a connection and transaction the caller
 * passes in. Outcomes are reported through the inherited messageNumber, messageText, messageCode
 * and messageParams, which the public entry points clear first. When both keys are set, Load uses
 * the ID before the code.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary>
	/// One instance holds one record and is reused across Load and Save calls. Validation and
	/// lookup results are left in the inherited message fields rather than thrown, so callers must
	/// inspect messageNumber after each call.
	/// </summary>
	public class CurrencyType : VaultObjectBase, iVaultDataObject
	{
		#region Protected Constants
		
		/// <summary>
		/// Column names that SetValues reads from a result row; the result sets of both get
		/// procedures must use these names.
		/// </summary>
		protected const string CURRENCYTYPEIDFIELD 										= "CurrencyTypeID";
		protected const string CODEFIELD 													= "Code";
		protected const string NAMEFIELD 													= "Name";
		protected const string DESCRFIELD 												= "Descr";
		protected const string EXCHANGERATEFIELD 									= "ExchangeRate";
		protected const string EXCHANGERATEDATEFIELD 							= "ExchangeRateDate";
		
		/// <summary>
		/// CURRENCYTYPEIDPARAM is an input for update and for load by ID. SaveNew also passes it to
		/// RunSPReturnNumber to name the value that becomes the new ID.
		/// </summary>
		protected const string CURRENCYTYPEIDPARAM 								= "@CurrencyTypeID";
		protected const string CODEPARAM 													= "@Code";
		protected const string NAMEPARAM 													= "@Name";
		protected const string DESCRPARAM 												= "@Descr";
		protected const string EXCHANGERATEPARAM 									= "@ExchangeRate";
		protected const string EXCHANGERATEDATEPARAM 							= "@ExchangeRateDate";

		public const string DOLLARS 															= "USD";
		
		/// <summary>
		/// The procedure names are virtual properties, and every call site reads them through this,
		/// so a subclass can point any of the four operations at another procedure.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get { return "SaveExistingCurrencyType"; }
		}
		
		protected virtual string SP_SAVENEWNAME
		{
			get { return "SaveNewCurrencyType"; }
		}
		
		protected virtual string SP_GETBYIDNAME
		{
			get { return "GetCurrencyType"; }
		}
		
		protected virtual string SP_GETBYCODENAME
		{
			get { return "GetCurrencyTypeByCode"; }
		}

		#endregion Protected Constants
		#region Protected Member Variables

		/// <summary>
		/// Zero means the record has no stored identity; Loaded, Save and Load all branch on this
		/// value.
		/// </summary>
		protected int	currencyTypeID								= 0;
		protected string	code													= "";
		protected string	name													= "";
		protected string	description										= "";
		/// <summary>
		/// The default of zero fails IsValidExchangeRate, so a new object must be given a positive
		/// rate before Save writes anything.
		/// </summary>
		protected decimal	exchangeRate									= 0;
		/// <summary>
		/// Defaults to the construction time, so it passes IsValidExchangeRateDate unless it is set
		/// to DateTime.MinValue.
		/// </summary>
		protected DateTime	exchangeRateDate							= DateTime.Now;
		#endregion Protected Member Variables

		public CurrencyType() : base() {}


    /// <summary>
    /// Only records the ID and reads nothing. Because the ID is nonzero, a later Save goes down the
    /// update path even if Load was never called.
    /// </summary>
    public CurrencyType( int currencyTypeID ) : this()
		{
			this.currencyTypeID = currencyTypeID;
		}

		#region Helper properties
		/// <summary>
		/// True for any nonzero ID, including a negative one or one set by hand. It stays true
		/// after Load misses by ID, so it does not prove that a row was found.
		/// </summary>
		public virtual bool Loaded
		{
			get	{	return currencyTypeID != 0 ? true : false;	}
		}
		#endregion Helper properties

		#region Public Properties 
		
		public virtual int CurrencyTypeID 
		{
			get { return currencyTypeID;	}
			set	{ currencyTypeID = value;	}
		}
		
		public virtual string Code 
		{
			get { return code;	}
			set	{ code = value;	}
		}
		
		public virtual string Name 
		{
			get { return name;	}
			set	{ name = value;	}
		}
		
		public virtual string Description 
		{
			get { return description;	}
			set	{ description = value;	}
		}
		
		public virtual decimal ExchangeRate 
		{
			get { return exchangeRate;	}
			set	{ exchangeRate = value;	}
		}
		
		public virtual DateTime ExchangeRateDate 
		{
			get { return exchangeRateDate;	}
			set	{ exchangeRateDate = value;	}
		}
		
		#endregion Public Properties

		#region Protected Methods 


    /// <summary>
    /// Adds the fields shared by insert and update in a fixed order. The VarChar sizes 24, 50 and
    /// 255 match the limits enforced by IsValidCode, IsValidName and IsValidDescription. methodName
    /// records the current step so the wrapping VaultException names it.
    /// </summary>
    protected virtual void BuildParametersSave( ref ArrayList parameters )
		{
			string methodName	= "";				

			try
			{
				methodName = "Adding parameter for field Code";
				parameters.Add( new SqlAccessor.Parameter( CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, code, 24));
					
				methodName = "Adding parameter for field Name";
				parameters.Add( new SqlAccessor.Parameter( NAMEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, name, 50));
					
				methodName = "Adding parameter for field Descr";
				parameters.Add( new SqlAccessor.Parameter( DESCRPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, description, 255));
					
				methodName = "Adding parameter for field ExchangeRate";
				parameters.Add( new SqlAccessor.Parameter( EXCHANGERATEPARAM, SqlAccessor.DataTypes.Money, SqlAccessor.ParamDirections.Input, exchangeRate, 8));
					
				methodName = "Adding parameter for field ExchangeRateDate";
				parameters.Add( new SqlAccessor.Parameter( EXCHANGERATEDATEPARAM, SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, exchangeRateDate, 8));
					
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}

    /// <summary>
    /// An insert sends only the shared fields; the new ID is returned by the procedure instead of
    /// being sent.
    /// </summary>
    protected virtual void BuildParametersSaveNew( ref ArrayList parameters )
		{
			string methodName	= "";				

			try
			{
				methodName = "Building new parameters for save new in CurrencyType.";
				BuildParametersSave( ref parameters );
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
    /// <summary>
    /// An update puts the ID parameter ahead of the shared fields, then appends the same list that
    /// an insert uses.
    /// </summary>
    protected virtual void BuildParametersSaveExisting( ref ArrayList parameters )
		{
			string methodName	= "";				

			try
			{
				methodName = "Adding parameter for field CurrencyTypeID";
				parameters.Add( new SqlAccessor.Parameter( CURRENCYTYPEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, currencyTypeID, 4));
					
				methodName = "Building new parameters for save existing in CurrencyType.";
				BuildParametersSave( ref parameters );
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// Returns silently when validation fails, leaving the failing check's messageNumber 100
		/// and text in place. On success it sets messageNumber 0 and records the ID under the
		/// CurrencyTypeId message parameter.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string methodName	= "";				
			SqlAccessor sqlAccessor  = null;
			ArrayList parameters = null;	

			try
			{	
				if( !IsValidForSaveExisting() ) return;
				
				methodName = "Creating instances of objects";
				sqlAccessor  = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				//FUNCTION ARGUMENTS 	
				BuildParametersSaveExisting( ref parameters );  
				methodName = "Saving existing CurrencyType Record";
				sqlAccessor.RunSP( this.SP_SAVEEXISTINGNAME, ref parameters );
				this.messageNumber = 0;
				this.messageText = string.Format("CurrencyType Record: {0} was updated successfully.", currencyTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.SaveExisting.CurrencyTypeUpdateSuccessful";
				this.messageParams.Add("#m#CurrencyTypeId#m#", currencyTypeID);
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

    /// <summary>
    /// Same as SaveExisting, but it runs on the caller's connection and transaction. Nothing here
    /// commits or rolls back, so that stays with whoever owns the transaction.
    /// </summary>
    protected virtual void SaveExisting( ref SqlConnection conn, ref SqlTransaction trans )
		{
			string methodName	= "";				
			SqlAccessor sqlAccessor  = null;
			ArrayList parameters = null;

			try
			{	
				if( !IsValidForSaveExisting() ) return;
				
				methodName = "Creating instances of objects";
				sqlAccessor  = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				//FUNCTION ARGUMENTS 	
				BuildParametersSaveExisting( ref parameters );  
				methodName = "Saving existing CurrencyType Record";
				sqlAccessor.RunSP( this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans );
				this.messageNumber = 0;
				this.messageText = string.Format("CurrencyType Record: {0} was updated successfully.", currencyTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.SaveExisting.CurrencyTypeUpdateSuccessful";
				this.messageParams.Add("#m#CurrencyTypeId#m#", currencyTypeID);
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Validates, builds the insert parameters and runs the insert. Validation failure returns
		/// without throwing.
		/// </summary>
		protected virtual void SaveNew()
		{
			string methodName	= "";				
			SqlAccessor sqlAccessor  = null;
			ArrayList parameters = null;	

			try
			{	
				if( !IsValidForSaveNew() ) return;
				
				methodName = "Creating instances of objects";
				sqlAccessor  = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				//FUNCTION ARGUMENTS 	
				methodName = "Building parameters to Save a new CurrencyType.";
				BuildParametersSaveNew( ref parameters );
				methodName = "Saving new CurrencyType Record";
				// The number returned by the procedure replaces the ID. If it is nonzero, Loaded
				// becomes true and the next Save on this object updates the row instead of
				// inserting again.
				this.currencyTypeID = sqlAccessor.RunSPReturnNumber( this.SP_SAVENEWNAME, CURRENCYTYPEIDPARAM, ref parameters );
				this.messageNumber = 0;
				this.messageText = string.Format("CurrencyType Record: {0} was inserted successfully.", currencyTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.SaveNew.CurrencyTypeInsertSuccessful";
				this.messageParams.Add("#m#CurrencyTypeId#m#", currencyTypeID);
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

    /// <summary>
    /// Insert on the caller's connection and transaction. The new ID is stored on the object even
    /// though the transaction may still be rolled back by the caller.
    /// </summary>
    protected virtual void SaveNew( ref SqlConnection conn, ref SqlTransaction trans )
		{
			string methodName	= "";				
			SqlAccessor sqlAccessor  = null;
			ArrayList parameters = null;

			try
			{	
				if( !IsValidForSaveNew() ) return;
				
				methodName = "Creating instances of objects";
				sqlAccessor  = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				//FUNCTION ARGUMENTS 	
				methodName = "Building parameters to Save a new CurrencyType.";
				BuildParametersSaveNew( ref parameters );
				methodName = "Saving new CurrencyType Record";
				this.currencyTypeID = sqlAccessor.RunSPReturnNumber( this.SP_SAVENEWNAME, CURRENCYTYPEIDPARAM, ref parameters, ref conn, ref trans );
				this.messageNumber = 0;
				this.messageText = string.Format("CurrencyType Record: {0} was inserted successfully.", currencyTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.SaveNew.CurrencyTypeInsertSuccessful";
				this.messageParams.Add("#m#CurrencyTypeId#m#", currencyTypeID);
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
		/// <summary>
		/// Checks the fields in a fixed order and stops at the first failure, so the message fields
		/// describe only that one problem. For example, with both Code and Name empty the result is
		/// "Code not specified.". The string checks also trim their fields in place, so validating
		/// changes the values that are later sent.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string methodName	= "";				
			
			try
			{
				methodName = "Validating Code.";
				if( !IsValidCode() ) return false;
				methodName = "Validating Name.";
				if( !IsValidName() ) return false;
				methodName = "Validating Descr.";
				if( !IsValidDescription() ) return false;
				methodName = "Validating ExchangeRate.";
				if( !IsValidExchangeRate() ) return false;
				methodName = "Validating ExchangeRateDate.";
				if( !IsValidExchangeRateDate() ) return false;
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// An insert needs no ID, so only the shared field checks apply.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string methodName	= "";				
			
			try
			{
				methodName = "Validating CurrencyType object for save.";
				return IsValidForSave();
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// The ID is checked first. With ID zero the result is "CurrencyTypeID not specified." even
		/// if other fields are also bad.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string methodName	= "";				
			
			try
			{
				methodName = "Validating CurrencyTypeID.";
				if( !IsValidCurrencyTypeID() ) return false;

				methodName = "Validating CurrencyType object for save.";
				if( !IsValidForSave() ) return false;
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}

		/// <summary>
		/// Only zero is rejected; a negative ID passes. The message fields are set on failure even
		/// when the caller, such as Load, then falls back to the code.
		/// </summary>
		protected virtual bool IsValidCurrencyTypeID()
		{
			string methodName	= "";				

			try
			{	
				methodName = "Checking CurrencyTypeID";
				if( currencyTypeID.Equals(0) )
				{		
					this.messageNumber = 100;
					this.messageText = "CurrencyTypeID not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidCurrencyTypeID.CurrencyTypeIdNotSpecified";
					return false;
				}
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// A null code becomes "", and the trimmed value is stored back before the checks. For
		/// example, "  USD " is saved or looked up as "USD". An empty result fails as not
		/// specified, and anything over 24 characters fails as too long.
		/// </summary>
		protected virtual bool IsValidCode()
		{
			string methodName	= "";				

			try
			{	
				methodName = "Checking Code";
                if (code == null)
                    code = "";
				code = code.Trim();
				if( code.Length == 0 )
				{		
					this.messageNumber = 100;
					this.messageText = "Code not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidCode.CodeNotSpecified";
					return false;
				}
				
				if( !SqlAccessor.IsValidVarChar(code, 24 ) )
				{		
					this.messageNumber = 100;
					this.messageText = "Code is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidCode.CodeTooLong";
					return false;
				}
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// Same normalisation as IsValidCode, with a 50 character limit; an empty name after
		/// trimming is rejected.
		/// </summary>
		protected virtual bool IsValidName()
		{
			string methodName	= "";				

			try
			{	
				methodName = "Checking Name";
                if (name == null)
                    name = "";
				name = name.Trim();
				if( name.Length == 0 )
				{		
					this.messageNumber = 100;
					this.messageText = "Name not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidName.NameNotSpecified";
					return false;
				}
				
				if( !SqlAccessor.IsValidVarChar(name, 50 ) )
				{		
					this.messageNumber = 100;
					this.messageText = "Name is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidName.NameTooLong";
					return false;
				}
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// Description is optional. Null becomes "", the value is trimmed, and only the 255
		/// character limit is enforced.
		/// </summary>
		protected virtual bool IsValidDescription()
		{
			string methodName	= "";				

			try
			{	
				methodName = "Checking Descr";
                if (description == null)
                    description = "";
				description = description.Trim();
				
				if( !SqlAccessor.IsValidVarChar(description, 255 ) )
				{		
					this.messageNumber = 100;
					this.messageText = "Description is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidDescription.DescriptionTooLong";
					return false;
				}
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// Zero and negatives are rejected with different messages. For example, 0.85 passes, 0
		/// gives "ExchangeRate not specified." and -1 gives "The ExchangeRate cannot be negative.".
		/// </summary>
		protected virtual bool IsValidExchangeRate()
		{
			string methodName	= "";				

			try
			{	
				methodName = "Checking ExchangeRate";
				if( exchangeRate.Equals(0m) )
				{		
					this.messageNumber = 100;
					this.messageText = "ExchangeRate not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidExchangeRate.ExchangeRateNotSpecified";
					return false;
				}
					
				methodName = "Checking ExchangeRate";
				if( exchangeRate < 0 )
				{		
					this.messageNumber = 100;
					this.messageText = "The ExchangeRate cannot be negative.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidExchangeRate.ExchangeRateNotValid";
					return false;
				}
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// Only DateTime.MinValue counts as unset; any other date, past or future, passes.
		/// </summary>
		protected virtual bool IsValidExchangeRateDate()
		{
			string methodName	= "";				

			try
			{	
				methodName = "Checking ExchangeRateDate";
				if( exchangeRateDate.Equals(DateTime.MinValue) )
				{		
					this.messageNumber = 100;
					this.messageText = "The ExchangeRateDate must be set.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.IsValidExchangeRateDate.ExchangeRateDateNotSpecified";
					return false;
				}
				
				return true;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		#endregion Protected Methods 

		#region Public Methods 


		/// <summary>
		/// Sets the member variables from the dataset if the dataset contains data.
		/// Before calling this method, you should check that ds[0].rows.count > 0.
		/// </summary>
    public virtual void SetValues(DataRowView row)
		{
			// Message state is cleared first, so a successful read leaves no earlier error behind.
			// Fields are then overwritten one at a time, so a failure partway through leaves the
			// earlier fields already replaced.
			string methodName	= "";				
			
			try
			{	
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				methodName = "Getting CurrencyTypeID from the dataset.";
				currencyTypeID = SqlAccessor.GetIntValue( row, CURRENCYTYPEIDFIELD );
					
				methodName = "Getting Code from the dataset.";
				code = SqlAccessor.GetStringValue( row, CODEFIELD );
					
				methodName = "Getting Name from the dataset.";
				name = SqlAccessor.GetStringValue( row, NAMEFIELD );
					
				methodName = "Getting Descr from the dataset.";
				description = SqlAccessor.GetStringValue( row, DESCRFIELD );
					
				methodName = "Getting ExchangeRate from the dataset.";
				exchangeRate = SqlAccessor.GetDecimalValue( row, EXCHANGERATEFIELD );
					
				methodName = "Getting ExchangeRateDate from the dataset.";
				exchangeRateDate = SqlAccessor.GetDateTimeValue( row, EXCHANGERATEDATEFIELD );
					
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}


		/// <summary>
		/// Sets the member variables from the current row of the data reader.
		/// Before calling this method, you should check that the reader has a row.
		/// </summary>
    public virtual void SetValues(SqlDataReader reader)
		{
			// The reader must already be positioned on a row; Load calls this only after Read
			// returns true. Fields are replaced in the same order as in the DataRowView overload.
			string methodName	= "";				
			
			try
			{	
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				methodName = "Getting CurrencyTypeID from the datareader.";
				currencyTypeID = SqlAccessor.GetIntValue( reader, CURRENCYTYPEIDFIELD );
					
				methodName = "Getting Code from the datareader.";
				code = SqlAccessor.GetStringValue( reader, CODEFIELD );
					
				methodName = "Getting Name from the datareader.";
				name = SqlAccessor.GetStringValue( reader, NAMEFIELD );
					
				methodName = "Getting Descr from the datareader.";
				description = SqlAccessor.GetStringValue( reader, DESCRFIELD );
					
				methodName = "Getting ExchangeRate from the datareader.";
				exchangeRate = SqlAccessor.GetDecimalValue( reader, EXCHANGERATEFIELD );
					
				methodName = "Getting ExchangeRateDate from the datareader.";
				exchangeRateDate = SqlAccessor.GetDateTimeValue( reader, EXCHANGERATEDATEFIELD );
					
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}

    /// <summary>
    /// Sets the ID and clears the code so that Load() looks up by this ID. If the ID passed is
    /// zero, the empty code makes Load() return without querying, with messageNumber 100 and "Code
    /// not specified." set.
    /// </summary>
    public virtual void Load(int currencyTypeID)
		{
			string methodName	= "";				
			
			try
			{	
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				methodName = string.Format("Loading for CurrencyTypeID: {0}", currencyTypeID );
				this.currencyTypeID = currencyTypeID;
				code = "";
				Load();
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// Chooses the lookup key: a nonzero ID uses the get-by-ID procedure, otherwise a nonempty
		/// code uses the get-by-code procedure. If neither key is set, it returns with only the
		/// validation messages set.
		/// </summary>
		public virtual void Load()
		{
			string methodName	= "";			
			SqlAccessor sqlAccessor = null; 
			ArrayList parameters = null;
			SqlDataReader reader = null;
			
			try
			{	
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				methodName = "Creating instances of objects";
				sqlAccessor = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				methodName = "Loading CurrencyType record.";
				// loading  by CurrencyTypeID
				if( IsValidCurrencyTypeID() )
				{
					methodName = "Adding parameters for Load by CurrencyTypeID.";
					parameters.Add( new SqlAccessor.Parameter( CURRENCYTYPEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, currencyTypeID, 4) );
					methodName = string.Format("running stored procedure {0}", SP_GETBYIDNAME);
					reader = sqlAccessor.RunSPReturnDataReader( this.SP_GETBYIDNAME, ref parameters );
				}
				else if( IsValidCode() ) // loading by code
				{
					methodName = "Adding Code parameter";
					parameters.Add( new SqlAccessor.Parameter( CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, code, 24) );
					methodName = string.Format("running stored procedure {0}", SP_GETBYCODENAME);
					reader = sqlAccessor.RunSPReturnDataReader( this.SP_GETBYCODENAME, ref parameters );
				}
				else
					return;
				
				// Only the first row is read. On a miss the fields keep their prior values and
				// messageNumber is 1000, with both keys in messageParams; that number, not Loaded,
				// is the signal that nothing was found.
				if( reader.Read() )
				{
					SetValues( reader );
					this.messageNumber = 0;
				}else
				{
					this.messageText = string.Format("CurrencyType '{0}' '{1}' not found.", this.currencyTypeID, this.code );
					this.messageNumber = 1000;
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyType.Load.CurrencyTypeNotFound";
					this.messageParams.Add("#m#CurrencyTypeId#m#", currencyTypeID);
					this.messageParams.Add("#m#CurrencyTypeCode#m#", code);
				}
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
			finally
			{
				// The reader is closed here so it is released whether the read succeeded, missed
				// or threw.
				sqlAccessor	= null;
				parameters = null;
				if( reader != null )
				{
					reader.Close();
					reader = null;
				}
			}
		}
    /// <summary>
    /// Goes through the virtual Code setter and zeroes the ID so that Load() looks up by code.
    /// IsValidCode then trims the code before it is sent.
    /// </summary>
    public virtual void Load(string code)
		{
			string methodName	= "";				
			
			try
			{	
				
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				methodName = string.Format("Loading for code: {0}", code );
				this.Code = code;
				currencyTypeID = 0;
				Load();
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		/// <summary>
		/// Nonzero ID means update and zero means insert. For example, a new object with ID 0 goes
		/// to SaveNew and comes back holding the generated ID. A validation failure does not throw,
		/// so callers must check for messageNumber 100.
		/// </summary>
		public virtual void Save()
		{
			string methodName	= "";				

			try
			{	
				
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				if( Loaded )
				{	
					methodName = string.Format("Saving existing CurrencyType: {0}", CurrencyTypeID );
					SaveExisting();	
				}
				else
				{	
					methodName = "Saving new CurrencyType record";
					SaveNew();	
				}
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}

    /// <summary>
    /// Same branching as Save, but both paths run on the caller's connection and transaction so
    /// several saves can share one unit of work.
    /// </summary>
    public virtual void Save( ref SqlConnection conn, ref SqlTransaction trans )
		{
			string methodName	= "";				

			try
			{	
				
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				if( Loaded )
				{	
					methodName = string.Format("Saving existing CurrencyType: {0}", CurrencyTypeID );
					SaveExisting( ref conn, ref trans );	
				}
				else
				{	
					methodName = "Saving new CurrencyType record";
					SaveNew( ref conn, ref trans );	
				}
			}
			catch( VaultException ex )
			{
				ex.Handle( ex, this.ToString() );
				throw ex;
			}
			catch( Exception ex )
			{
				throw new VaultException( ex, this.ToString(), methodName, true, false );
			}
		}
		#endregion Public Methods 
	}
}
