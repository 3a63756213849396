/*
 * Maps one payment method type record (an integer ID, a code, a name and a description) to and
 * from the database through stored procedures run by SqlAccessor. Load looks a record up by ID
 * when one is set, otherwise by code, and copies the first returned row into the fields through
 * SetValues. Save chooses an update when the ID is non-zero and an insert otherwise; each path
 * validates first and then builds its parameter list through the BuildParameters methods.
 * Validation failures and lookup misses do not throw: they set messageNumber, messageText and
 * messageCode, which callers must read after each call. Each overload that takes a connection and
 * transaction passes them to SqlAccessor along with the parameters.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	#region PaymentMethodType Description
	/// <summary>
	/// This class represents a PaymentMethodType object.
	/// </summary>
	public class PaymentMethodType : Toolkit.VaultObjectBase , iVaultDataObject
	{
		#region static variables

		/// <summary>
		/// Column names that SetValues reads from a data row or data reader.
		/// </summary>
		protected const string PAYMENTMETHODTYPEIDFIELD = "PaymentMethodTypeID";
		protected const string CODEFIELD = "Code";
		protected const string NAMEFIELD = "Name";
		protected const string DESCRFIELD = "Descr";

		/// <summary>
		/// Stored procedure parameter names; the ID parameter is also the one whose value
		/// RunSPReturnNumber returns on insert.
		/// </summary>
		protected const string PAYMENTMETHODTYPEIDPARAM = "@PaymentMethodTypeID";
		protected const string CODEPARAM = "@Code";
		protected const string NAMEPARAM = "@Name";
		protected const string DESCRPARAM = "@Descr";

		// Payment method types
		public const string CREDITCARD = "CREDIT";
		/// <summary>
		/// Public code strings that callers can compare with Code or pass to Load(string).
		/// </summary>
		public const string POINTS = "POINTS";

		#endregion

		#region local variables

		/// <summary>
		/// Zero means the object has no record yet, and both Loaded and IsValidPaymentMethodTypeID
		/// depend on this.
		/// </summary>
		protected int paymentMethodTypeID = 0;
		protected string code = "";
		protected string name = "";
		protected string description = "";

	    #endregion

		#region static functions

		/// <summary>
		/// These procedure names are virtual properties rather than constants, so a subclass can
		/// point the same logic at other procedures.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{ get { return "SaveExistingPaymentMethodType"; } }

		protected virtual string SP_SAVENEWNAME
		{ get { return "SaveNewPaymentMethodType"; } }

		protected virtual string SP_GETBYIDNAME
		{ get { return "GetPaymentMethodType"; } }

		protected virtual string SP_GETBYCODENAME
		{ get { return "GetPaymentMethodTypeByCode"; } }

		#endregion

		#region lifetime

		/// <summary>
		/// Creates a new PaymentMethodType object.
		/// </summary>
		public PaymentMethodType() : base() {}

		/// <summary>
		/// Creates an instance of the PaymentMethodType object.
		/// </summary>
		/// <param name="paymentMethodTypeID">The paymentMethodTypeID defining this object.</param>
		public PaymentMethodType(int paymentMethodTypeID) : this()
		{
			// Setting only the ID makes Loaded true, so Save on this instance goes to SaveExisting
			// without any load; for example, new PaymentMethodType(5).Save() runs the update
			// procedure for ID 5.
			this.paymentMethodTypeID = paymentMethodTypeID;
		}

		#endregion

		#region public functions
		
		/// <summary>
		/// Indicates whether the payment method is loaded
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				// Any non-zero ID counts as loaded, including negative values and IDs never read
				// from the database.
				if ( this.paymentMethodTypeID != 0 )
					return true;
				return false;
			}
		}

		/// <summary>
		/// Represents the PaymentMethodTypeID property.
		/// </summary>
		public virtual int PaymentMethodTypeID
		{
			get { return this.paymentMethodTypeID; }
			set { this.paymentMethodTypeID = value; }
		}

		/// <summary>
		/// Represents the Code property.
		/// </summary>
		public virtual string Code
		{
			get { return this.code; }
			set { this.code = value; }
		}

		/// <summary>
		/// Represents the Name property.
		/// </summary>
		public virtual string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Represents the Descr property.
		/// </summary>
		public virtual string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		#endregion

		#region iVaultDataObject members

		#region builders

		/// <summary>
		/// Builds a parameter list of all fields except auto-generated
		/// </summary>
		protected virtual void BuildParametersSave(ref ArrayList parameters)
		{
			string step = "";
			try
			{
				step = "Adding parameter for field Code";
				// The sizes 24, 50 and 255 match the lengths that IsValidCode, IsValidName and
				// IsValidDescription check, so values that pass validation fit these parameters.
				parameters.Add(new SqlAccessor.Parameter( CODEPARAM, SqlAccessor.DataTypes.DT_STRING , SqlAccessor.ParamDirections.PD_INPUT , this.code, 24 ));

				step = "Adding parameter for field Name";
				parameters.Add(new SqlAccessor.Parameter( NAMEPARAM, SqlAccessor.DataTypes.DT_STRING , SqlAccessor.ParamDirections.PD_INPUT , this.name, 50 ));

				step = "Adding parameter for field Descr";
				parameters.Add(new SqlAccessor.Parameter( DESCRPARAM, SqlAccessor.DataTypes.DT_STRING , SqlAccessor.ParamDirections.PD_INPUT , this.description, 255 ));

			}
			catch (Exception ex)
			{
				// The step text records which parameter was being added when the failure happened.
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Builds the parameters for Save
		/// </summary>
		protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
		{
			string step = "";
			try
			{
				step = "Building new parameters for save new in PaymentMethodType.";

				// A new record sends only Code, Name and Descr, because the ID is produced by the
				// insert procedure.
				BuildParametersSave(ref parameters);
			}
			catch ( VaultException exVault )
			{
				// A VaultException raised lower down goes through Handle and is rethrown as it is,
				// not wrapped again; every other exception is wrapped together with the current
				// step text.
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Builds the parameters for SaveExisting
		/// </summary>
		protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
		{
			string step = "";
			try
			{
				step = "Adding parameter for field PaymentMethodTypeID";
				// The ID goes into the list before the shared field parameters, so the update
				// procedure receives all four values.
				parameters.Add(new SqlAccessor.Parameter( PAYMENTMETHODTYPEIDPARAM , SqlAccessor.DataTypes.DT_INT, SqlAccessor.ParamDirections.PD_INPUT, this.paymentMethodTypeID, 4 ));

				step = "Building new parameters for save existing in PaymentMethodType.";

				BuildParametersSave(ref parameters);
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}

		}

		#endregion

		#region SaveExisting

		/// <summary>
		/// Saves database information from the properties of the business level object
		/// </summary>
		protected virtual void SaveExisting()
		{	string step = "";
			SqlAccessor data = null;
			ArrayList parameters = null;

			try
			{
				// A failed validation returns without running anything and without throwing; the
				// reason stays in the message fields set by the field checks.
				if ( !IsValidForSaveExisting() )
				{
					return;
				}

				step = "Creating instances of objects";
				// The accessor is created from ConnectionStringKey, which the base class supplies.
				data = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				BuildParametersSaveExisting( ref parameters );

				step = "Saving existing "+"PaymentMethodType"+" Record";
				data.RunSP( SP_SAVEEXISTINGNAME , ref parameters );

				// messageNumber 0 marks success, while validation failures use 100.
				this.messageNumber = 0;
				this.messageText = string.Format("PaymentMethodType Record: {0} was updated successfully.", this.paymentMethodTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.SaveExisting.PaymentMethodTypeUpdateSuccessful";
				// The ID is also stored under a placeholder key in messageParams for message text
				// that is built from messageCode.
				this.messageParams.Add("#m#PaymentMethodTypeId#m#", this.paymentMethodTypeID);
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
			finally
			{
				data = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Saves database information from the properties of the business level object
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn , ref SqlTransaction trans)
		{	string step = "";
			SqlAccessor data = null;
			ArrayList parameters = null;

			try
			{
				if ( !IsValidForSaveExisting() )
				{
					return;
				}

				step = "Creating instances of objects";
				// The accessor is still built from ConnectionStringKey, but the update runs with
				// the caller's connection and transaction passed into RunSP.
				data = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				BuildParametersSaveExisting( ref parameters );

				step = "Saving existing "+"PaymentMethodType"+" Record";
				data.RunSP( SP_SAVEEXISTINGNAME , ref parameters , ref conn , ref trans);

				this.messageNumber = 0;
				this.messageText = string.Format("PaymentMethodType Record: {0} was updated successfully.", this.paymentMethodTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.SaveExisting.PaymentMethodTypeUpdateSuccessful";
				this.messageParams.Add("#m#PaymentMethodTypeId#m#", this.paymentMethodTypeID);
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
			finally
			{
				data = null;
				parameters = null;
			}
		}

		#endregion

		#region SaveNew

		/// <summary>
		/// Saves database information from the properties of the business level object
		/// </summary>
		protected virtual void SaveNew()
		{	string step = "";
			SqlAccessor data = null;
			ArrayList parameters = null;

			try
			{
				if ( !IsValidForSaveNew() )
				{
					return;
				}

				step = "Creating instances of objects";
				data = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				step = "Building parameters to Save a new PaymentMethodType.";
				BuildParametersSaveNew( ref parameters );

				step = "Saving new PaymentMethodType Record";
				// Storing the returned ID makes Loaded true once it is non-zero, so a second Save
				// on the same instance updates this record instead of inserting another.
				this.paymentMethodTypeID = data.RunSPReturnNumber( SP_SAVENEWNAME , PAYMENTMETHODTYPEIDPARAM , ref parameters );

				this.messageNumber = 0;
				this.messageText = string.Format("PaymentMethodType Record: {0} was inserted successfully.", this.paymentMethodTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.SaveNew.PaymentMethodTypeInsertSuccessful";
				this.messageParams.Add("#m#PaymentMethodTypeId#m#", this.paymentMethodTypeID);
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
			finally
			{
				data = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Saves database information from the properties of the business level object
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn , ref SqlTransaction trans)
		{	string step = "";
			SqlAccessor data = null;
			ArrayList parameters = null;

			try
			{
				if ( !IsValidForSaveNew() )
				{
					return;
				}

				step = "Creating instances of objects";
				data = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				step = "Building parameters to Save a new PaymentMethodType.";
				BuildParametersSaveNew( ref parameters );

				step = "Saving new PaymentMethodType Record";
				// Same insert as the parameterless SaveNew, but run with the caller's connection
				// and transaction so it joins their unit of work.
				this.paymentMethodTypeID = data.RunSPReturnNumber( SP_SAVENEWNAME , PAYMENTMETHODTYPEIDPARAM , ref parameters , ref conn , ref trans);

				this.messageNumber = 0;
				this.messageText = string.Format("PaymentMethodType Record: {0} was inserted successfully.", this.paymentMethodTypeID);
				this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.SaveNew.PaymentMethodTypeInsertSuccessful";
				this.messageParams.Add("#m#PaymentMethodTypeId#m#", this.paymentMethodTypeID);
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
			finally
			{
				data = null;
				parameters = null;
			}
		}

		#endregion

		#region validation

		/// <summary>
		/// Determines whether the current properties are valid for save for a new or existing object.
		/// </summary>
		/// <returns>True if validated, false otherwise.</returns>
		protected virtual bool IsValidForSave()
		{	string step = "";
			// Checks run in order and stop at the first failure, so only that field's message is
			// kept; an empty code with a too-long name reports only "Code not specified.".
			try
			{
				step = "Validating Code.";
				if ( !IsValidCode() )
				{
					return false;
				}

				step = "Validating Name.";
				if ( !IsValidName() )
				{
					return false;
				}

				step = "Validating Descr.";
				if ( !IsValidDescription() )
				{
					return false;
				}


				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Determines whether the current properties are valid for save for a new object.
		/// </summary>
		/// <returns>True if validated, false otherwise.</returns>
		protected virtual bool IsValidForSaveNew()
		{	string step = "";
			try
			{
				step = "Validating PaymentMethodType object for save.";

				// A new record has no ID yet, so only the field checks apply.
				return IsValidForSave();
			}
			catch ( Exception ex )
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Determines whether the current properties are valid for save for an existing object.
		/// </summary>
		/// <returns>True if validated, false otherwise.</returns>
		protected virtual bool IsValidForSaveExisting()
		{	string step = "";
			try
			{
				step = "Validating PaymentMethodTypeID.";
				// The ID is checked before the fields, so an update with ID 0 reports the missing
				// ID even when the fields are also invalid.
				if ( !IsValidPaymentMethodTypeID() )
				{
					return false;
				}


				step = "Validating PaymentMethodType object for save.";
				if ( !IsValidForSave() )
				{
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException(ex, "", step);
			}
		}

		#endregion

		#region field-level validation

		/// <summary>
		/// Determines whether the PaymentMethodTypeID is valid
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		protected virtual bool IsValidPaymentMethodTypeID()
		{	string step = "";
			try
			{
				step = "Checking PaymentMethodTypeID";
				// Only zero is rejected; negative IDs pass this check.
				if ( paymentMethodTypeID.Equals(0) )
				{
					this.messageNumber = 100;
					this.messageText = "PaymentMethodTypeID not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.IsValidPaymentMethodTypeID.PaymentMethodTypeIdNotSpecified";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Determines whether the Code is valid
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		protected virtual bool IsValidCode()
		{	string step = "";
			try
			{
				step = "Checking Code";
				// convert to blank string if null
				if ( this.code == null )
				{
					// This check also normalizes the field: null becomes empty and surrounding
					// spaces are removed, so a code of " POINTS " is stored and searched as
					// "POINTS".
					this.code = "";
				}

				// trim everything
				this.code = this.code.Trim();

				if ( this.code.Length == 0 )
				{
					this.messageNumber = 100;
					this.messageText = "Code not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.IsValidCode.CodeNotSpecified";
					return false;
				}

				// The length is checked after trimming, so surrounding spaces do not count toward
				// the 24-character limit.
				if ( !SqlAccessor.IsValidVarChar( this.code , 24 ) )
				{
					this.messageNumber = 100;
					this.messageText = "Code is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.IsValidCode.CodeTooLong";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Determines whether the Name is valid
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		protected virtual bool IsValidName()
		{	string step = "";
			try
			{
				step = "Checking Name";
				// convert to blank string if null
				if ( this.name == null )
				{
					// As with Code, null becomes empty and the value is trimmed before the checks,
					// changing the stored field.
					this.name = "";
				}

				// trim everything
				this.name = this.name.Trim();

				if ( this.name.Length == 0 )
				{
					this.messageNumber = 100;
					this.messageText = "Name not specified.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.IsValidName.NameNotSpecified";
					return false;
				}

				if ( !SqlAccessor.IsValidVarChar( this.name , 50 ) )
				{
					this.messageNumber = 100;
					this.messageText = "Name is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.IsValidName.NameTooLong";
					return false;
				}

				// A name passes when it is non-empty after trimming and passes
				// SqlAccessor.IsValidVarChar with a limit of 50.
				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Determines whether the Description is valid
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		protected virtual bool IsValidDescription()
		{	string step = "";
			try
			{
				step = "Checking Descr";
				// convert to blank string if null
				if ( this.description == null )
				{
					// Unlike Code and Name, an empty description is allowed; only null is
					// normalized and the length is checked.
					this.description = "";
				}

				// trim everything
				this.description = this.description.Trim();


				if ( !SqlAccessor.IsValidVarChar( this.description , 255 ) )
				{
					this.messageNumber = 100;
					this.messageText = "Descr is too long.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.IsValidDescription.DescriptionTooLong";
					return false;
				}

				return true;
			}
			catch ( Exception ex )
			{
				throw new VaultException(ex, "", step);
			}
		}

		#endregion

		#region setvalues

		/// <summary>
		/// Sets the values of the business level object using the dataset row.
		/// </summary>
		public virtual void SetValues( System.Data.DataRowView row )
		{	string step = "";
			try
			{
				// Message fields are cleared first, so a successful read also erases any message
				// left by the ID or code checks that ran in Load.
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				step = "Getting PaymentMethodTypeID from the dataset.";
				// Values are read by column name through SqlAccessor helpers, so the result set
				// must contain all four columns.
				this.paymentMethodTypeID = SqlAccessor.GetIntValue( row , PAYMENTMETHODTYPEIDFIELD );

				step = "Getting Code from the dataset.";
				this.code = SqlAccessor.GetStringValue( row , CODEFIELD );

				step = "Getting Name from the dataset.";
				this.name = SqlAccessor.GetStringValue( row , NAMEFIELD );

				step = "Getting Descr from the dataset.";
				this.description = SqlAccessor.GetStringValue( row , DESCRFIELD );

			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Sets the values of the business level object using the data reader.
		/// </summary>
		public virtual void SetValues( SqlDataReader reader )
		{	string step = "";
			try
			{
				// This overload reads from the reader's current row and does not advance it; Load
				// calls Read before calling this.
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				step = "Getting PaymentMethodTypeID from the datareader.";
				// Same column reads as the DataRowView overload, taken from the reader's current
				// row.
				this.paymentMethodTypeID = SqlAccessor.GetIntValue( reader , PAYMENTMETHODTYPEIDFIELD );

				step = "Getting Code from the datareader.";
				this.code = SqlAccessor.GetStringValue( reader , CODEFIELD );

				step = "Getting Name from the datareader.";
				this.name = SqlAccessor.GetStringValue( reader , NAMEFIELD );

				step = "Getting Descr from the datareader.";
				this.description = SqlAccessor.GetStringValue( reader , DESCRFIELD );

			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		#endregion

		#region load

		/// <summary>
		/// Loads the business object using the PaymentMethodTypeID.
		/// </summary>
		public virtual void Load( int paymentMethodTypeID )
		{	string step = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				step = string.Format("Loading for PaymentMethodTypeID: {0}", paymentMethodTypeID );

				// Code is cleared next so the lookup goes by ID; when the ID is 0, Load then finds
				// no usable code and returns with "Code not specified." and messageNumber 100.
				this.paymentMethodTypeID = paymentMethodTypeID;

				this.Code = "";

				Load();
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Populates this object with the specified data.
		/// </summary>
		public virtual void Load()
		{
			string step = "";
			SqlAccessor data = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;
			
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				step = "Creating instances of objects";
				data = new SqlAccessor( this.ConnectionStringKey );
				parameters = new ArrayList();

				step = "Loading PaymentMethodType record.";
				// The ID takes priority: a non-zero ID selects the by-ID procedure even when Code
				// is also set. When the ID is 0, this check still writes the "not specified"
				// message before the code branch is tried.
				if ( IsValidPaymentMethodTypeID() )
				{
					step = "Adding parameters for Load by PaymentMethodTypeID.";
					parameters.Add( new SqlAccessor.Parameter( PAYMENTMETHODTYPEIDPARAM , SqlAccessor.DataTypes.DT_INT, SqlAccessor.ParamDirections.PD_INPUT , this.paymentMethodTypeID , 4 ));

					step = string.Format("running stored procedure {0}", SP_GETBYIDNAME);
					reader = data.RunSPReturnDataReader( SP_GETBYIDNAME , ref parameters );

				}
				else if( IsValidCode() )
				{
					step = "Adding Code parameter";
					parameters.Add( new SqlAccessor.Parameter( CODEPARAM , SqlAccessor.DataTypes.DT_STRING , SqlAccessor.ParamDirections.PD_INPUT , this.code , 24 ));

					step = string.Format("running stored procedure {0}", SP_GETBYCODENAME);
					reader = data.RunSPReturnDataReader( SP_GETBYCODENAME , ref parameters );

				}
				else
				{
					// With neither a usable ID nor a code nothing is queried and nothing is
					// thrown; messageNumber is left at 100 by the last failed check.
					return;
				}
			
				// Only the first row is used; any further rows the procedure returns are ignored.
				if ( reader.Read() )
				{
					// SetValues clears the messages that the failed ID check left behind on a
					// by-code lookup, and replaces all four fields with the row's values.
					SetValues(reader);

					this.messageNumber = 0;
				}
				else
				{
					// Both lookup keys go into the text, so a missed by-code lookup reads, for
					// example, "PaymentMethodType '0' 'POINTS' not found." with messageNumber
					// 1000.
					this.messageText = string.Format("PaymentMethodType '{0}' '{1}' not found.", paymentMethodTypeID, this.code);
					this.messageNumber = 1000;
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodType.Load.PaymentMethodTypeNotFound";
					this.messageParams.Add("#m#PaymentMethodTypeId#m#", this.paymentMethodTypeID);
					this.messageParams.Add("#m#PaymentMethodTypeCode#m#", this.code);
				}
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
			finally
			{
				data = null;
				parameters = null;
				// The reader is closed on every exit path, including exceptions; on the early
				// return no reader was opened and it is still null.
				if( reader != null )
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Loads the business object using the PaymentMethodTypeCode.
		/// </summary>
		public virtual void Load( string code )
		{	string step = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				step = string.Format("Loading for code: {0}", code );

				// The ID is reset after setting Code so that Load takes the by-code branch, even
				// on an instance that was loaded earlier.
				this.Code = code;

				this.paymentMethodTypeID = 0;

				Load();
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		#endregion

		#region save

		/// <summary>
		/// Saves this PaymentMethodType as either a new existing record, depending on whether the paymentMethodTypeID property has been loaded with a value greater than 0.
		/// </summary>
		public virtual void Save()
		{	string step = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// Loaded only tests the ID for non-zero, so an object built with an ID or filled
				// by Load is updated, and any other object is inserted.
				if( this.Loaded )
				{
					step = string.Format("Saving existing PaymentMethodType: {0}", this.paymentMethodTypeID);

					SaveExisting();
				}
				else
				{
					step = "Saving new PaymentMethodType record";
					SaveNew();
				}
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Saves this PaymentMethodType as either a new existing record, depending on whether the paymentMethodTypeID property has been loaded with a value greater than 0.
		/// </summary>
		public virtual void Save(ref SqlConnection conn , ref SqlTransaction trans)
		{	string step = "";
			try
			{
				// Messages are cleared before saving so that after the call they reflect only this
				// save: 0 on success, 100 on a validation failure.
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				if( this.Loaded )
				{
					step = string.Format("Saving existing PaymentMethodType: {0}", this.paymentMethodTypeID);

					SaveExisting( ref conn , ref trans);
				}
				else
				{
					step = "Saving new PaymentMethodType record";
					// Both branches forward the caller's connection and transaction, so an insert
					// or update here can be committed or rolled back along with the caller's other
					// work.
					SaveNew( ref conn , ref trans);
				}
			}
			catch ( VaultException exVault )
			{
				exVault.Handle(exVault);
				throw exVault;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}
		#endregion

		#endregion

	}
	#endregion
}
