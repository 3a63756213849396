/*
 * Holds one setting value, fills it from a data reader row, and saves links between a customer and
 * setting values through stored procedures. Each save comes as a pair: a parameterless method that
 * handles the connection and transaction, and a ref overload that validates, builds the parameter
 * list and runs the procedure on whatever connection and transaction it is handed. The ref
 * overload reports its outcome through the message fields, with messageNumber 0 for success and
 * 100 for invalid input. The parameterless method then reads messageNumber to decide the result
 * flag it passes when finalizing the transaction. The customer side of each save comes from the
 * CustomerAssociation object, not from this object's own SettingValueID.
 */
namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings
{
	using System;
	using System.Collections;
	using Obvifen.PRIVAVEX.Vault.Toolkit;
	using Obvifen.PRIVAVEX.DataAccess;
	using System.Data.SqlClient;

    /// <summary>
    /// Contains information about a setting value.
    /// </summary>
    public class SettingValue : VaultObjectBase
	{
		#region Constants
		/// <summary>
		/// Column names read by SetValues; each one must match a column in the reader's result set
		/// or the read fails with the current label.
		/// </summary>
		private const string IDFIELD = "SettingValueID";
		private const string NAMEFIELD = "Name";
		private const string DESCRFIELD = "Descr";
		private const string CODEFIELD = "Code";
		private const string ACTIVEFLFIELD = "ActiveFl";
		private const string SETTINGTYPEIDFIELD = "SettingTypeID";
		private const string MODIFIEDBYFIELD = "ModifiedBy";
		private const string IMAGEURLFIELD = "ImageUrl";
		private const string SEQUENCENOFIELD = "SequenceNo";
		private const string SELECTEDIMAGEURLFIELD = "SelectedImageUrl";
		private const string SETTINGVALUESIDSFIELD = "SettingValueIDs";

		#endregion
            
		#region fields
		protected int settingValueID = 0;
		protected string name = "";
		protected string description = "";
		protected string code = "";
		protected bool activeFlag = false;
		protected int settingTypeID = 0;
		/// <summary>
		/// Supplies CustomerID and SettingValueID to the save procedures and receives AssociationId
		/// after SaveCustomerSettingValue.
		/// </summary>
		protected CustomerSettingValueAssociation customerAssociation = null;
		protected string modifiedBy = "";
		protected string imageUrl = "";
		protected int sequenceNo = 0;
		protected string selectedImageUrl = "";
		/// <summary>
		/// Setting value IDs sent as one string to the life-style save procedure; only null fails
		/// its validation, so the default empty string passes.
		/// </summary>
		protected string selectedSettingValueIDs = "";
		#endregion
		#region constructors
		/// <summary>
		/// Creates the association through Factory.CurrentFactory so both save paths can read
		/// customerAssociation directly, unless a caller later sets CustomerAssociation to null.
		/// </summary>
		public SettingValue()
		{
			this.customerAssociation = Factory.CurrentFactory.CreateCustomerSettingValueAssociation();
		}
        #endregion


        #region properties
        /// <summary>
        /// Stored procedure names are virtual so a subclass can point the save methods at other
        /// procedures without overriding the methods.
        /// </summary>
        protected virtual string SP_SAVECUSTOMERSETTINGVALUE { get { return "SaveCustomerSettingValue"; } }
        protected virtual string SP_SAVECUSTOMERLIFESTYLESETTINGVALUE { get { return "SaveCustomerLifeStyleSettingValue"; } }

        public virtual CustomerSettingValueAssociation CustomerAssociation
		{
			get{ return customerAssociation; }
			set{ customerAssociation = value; }
		}

		public virtual int SettingValueID
		{
			get{ return settingValueID; }
			set{ settingValueID = value; }
		}
		public virtual string Name
		{
			get{ return name; }
			set{ name = value; }
		}
		public virtual string Description
		{
			get{ return description; }
			set{ description = value; }
		}
		public virtual string Code
		{
			get{ return code; }
			set{ code = value; }
		}
		public virtual bool ActiveFlag
		{
			get{ return activeFlag; }
			set{ activeFlag = value; }
		}
		public virtual int SettingTypeID
		{
			get{ return settingTypeID; }
			set{ settingTypeID = value; }
		}

		public virtual string ModifiedBy
		{
			get{ return modifiedBy; }
			set{ modifiedBy = value; }
		}

		public virtual string ImageUrl
		{
			get{ return imageUrl; }
			set{ imageUrl = value; }
		}
		public virtual int SequenceNo
		{
			get{ return sequenceNo; }
			set{ sequenceNo = value; }
		}
		public virtual string SelectedImageUrl
		{
			get{ return selectedImageUrl; }
			set{ selectedImageUrl = value; }
		}
		public virtual string SelectedSettingValueIDs
		{
			get{ return selectedSettingValueIDs; }
			set{ selectedSettingValueIDs = value; }
		}

		#endregion

		#region methods
		#region public Methods
		/// <summary>
		/// Copies the current row of the reader into the fields, so the reader must already be
		/// positioned on a row. The label is updated before each column so a failure reports which
		/// column was being read. ModifiedBy, SelectedSettingValueIDs and the customer association
		/// are left unchanged.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			string label="";
			try
			{
				label = "Getting Id from the reader";
				settingValueID = SqlAccessor.GetIntValue(reader, IDFIELD);
				label = "Getting Name from the reader";
				name = SqlAccessor.GetStringValue(reader, NAMEFIELD);
				label = "Getting Descr from the reader";
				description = SqlAccessor.GetStringValue(reader, DESCRFIELD);
				label = "Getting Code from the reader";
				code = SqlAccessor.GetStringValue(reader, CODEFIELD);
				label = "Getting ActiveFL from the reader";
				activeFlag = SqlAccessor.GetBoolValue(reader, ACTIVEFLFIELD);
				label = "Getting SettingTypeID from the reader";
				settingTypeID = SqlAccessor.GetIntValue(reader, SETTINGTYPEIDFIELD);
				label = "Getting ImageUrl from the reader";
				imageUrl = SqlAccessor.GetStringValue(reader, IMAGEURLFIELD);
				label = "Getting SequenceNo from the reader";
				sequenceNo = SqlAccessor.GetIntValue(reader, SEQUENCENOFIELD);
				label = "Getting SelectedImageUrl from the reader";
				selectedImageUrl = SqlAccessor.GetStringValue(reader, SELECTEDIMAGEURLFIELD);
			}
			catch(VaultException ve)
			{
				// Vault exceptions are handled and passed on; any other error is wrapped together
				// with the label of the step that failed.
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", label);
			}			
		}
		/// <summary>
		/// Resets the message fields, then runs the ref overload with a null connection and
		/// transaction. operationResult becomes false on any exception or on a nonzero
		/// messageNumber, for example 100 for invalid input, and that flag is handed to
		/// FinalizeTransaction.
		/// </summary>
		public virtual void SaveCustomerSettingValue()
		{
			SqlConnection conn=null;
			SqlTransaction trans=null;
			string label="";
			SqlAccessor _DAO=null;
			bool operationResult = true;

			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			try
			{
				// This accessor is only used in the finally block to finalize the connection and
				// transaction; the ref overload creates its own to run the procedure.
				_DAO = new SqlAccessor();
				label = "Saving SettingValue objects";
				SaveCustomerSettingValue(ref conn, ref trans);
				// Invalid input does not throw; it only shows up here as messageNumber 100.
				if(messageNumber != 0)
				{
					operationResult = false;
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				operationResult = false;
				throw ve;
			}
			catch(Exception ex)
			{
				operationResult = false;
				throw new VaultException(ex, "", label);
			}
			finally
			{
				// Finalizing runs only when the inner call left a transaction or connection
				// behind; if validation failed before any procedure ran, both may still be null
				// and nothing is finalized.
				if(trans != null)
				{
					_DAO.FinalizeTransaction(ref trans, operationResult);
				}
				if(conn != null)
				{
					_DAO.FinalizeConnection(ref conn); 
				}
				trans = null;
				conn = null;
				_DAO = null;
			}
		}

		/// <summary>
		/// Saves the given Customer Setting Value in database. 
		/// </summary>
		public virtual void SaveCustomerSettingValue(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string label="";
			SqlAccessor _DAO=null;
			ArrayList parameters = null;
			string[] temp;
			try
			{
                // Works inside the caller's connection and transaction and does not finalize them
                // itself, so the caller must finalize them afterwards.
                _DAO = new SqlAccessor(this.ConnectionStringKey);


				// Validation failure is reported through messageNumber 100 and the message code
				// rather than an exception, and no procedure runs.
				if(IsValidForSaveCustomerSettingValue())
				{
					label = "Creating instances of objects";
					parameters = new ArrayList();
					BuildParametersSaveCustomerSettingValue( ref parameters);
					label = "Creating Customer Setting Value within a transaction";
					// The number returned for @CustomerSettingValueID is stored as the
					// association's AssociationId, so the caller can read it from
					// CustomerAssociation after the save.
					customerAssociation.AssociationId = _DAO.RunSPReturnNumber(SP_SAVECUSTOMERSETTINGVALUE, "@CustomerSettingValueID", ref parameters, ref conn, ref trans);
					messageNumber = 0;
					messageText = String.Concat(temp = new String[] {"The Customer Setting Value was inserted successfully."});
					messageCode = "Business.Settings.SettingValue.SaveCustomerSettingValue.CustomerSettingValueSaveSuccessful";
				}
				else
				{
					messageNumber = 100;
					messageText = String.Concat(temp = new String[] {"The Customer Setting Value has invalid input data."});
					messageCode = "Business.Settings.SettingValue.SaveCustomerSettingValue.InvalidInputData";
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", label);
			}
			finally
			{
				parameters = null;
				_DAO = null;
			}
		}


        
		/// <summary>
		/// Same flow as the parameterless SaveCustomerSettingValue, but runs the life-style
		/// overload, which sends a list of setting value IDs instead of one association.
		/// </summary>
		public virtual void SaveCustomerLifeStyleSettingValue()
		{
			SqlConnection conn=null;
			SqlTransaction trans=null;
			string label="";
			SqlAccessor _DAO=null;
			bool operationResult = true;

			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			try
			{
				_DAO = new SqlAccessor();
				label = "Saving SettingValue objects";
				SaveCustomerLifeStyleSettingValue(ref conn, ref trans);
				if(messageNumber != 0)
				{
					operationResult = false;
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				operationResult = false;
				throw ve;
			}
			catch(Exception ex)
			{
				operationResult = false;
				throw new VaultException(ex, "", label);
			}
			finally
			{
				if(trans != null)
				{
					_DAO.FinalizeTransaction(ref trans, operationResult);
				}
				if(conn != null)
				{
					_DAO.FinalizeConnection(ref conn); 
				}
				trans = null;
				conn = null;
				_DAO = null;
			}
		}

		/// <summary>
		/// Saves the given Customer Setting Value in database. 
		/// </summary>
		public virtual void SaveCustomerLifeStyleSettingValue(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string label="";
			SqlAccessor _DAO=null;
			ArrayList parameters = null;
			string[] temp;
			try
			{
                _DAO = new SqlAccessor(this.ConnectionStringKey);


				// Only the customer ID and a non-null SelectedSettingValueIDs are checked; the
				// association's SettingValueID is not used on this path.
				if(IsValidForSaveCustomerLifeStyleSettingValue())
				{
					label = "Creating instances of objects";
					parameters = new ArrayList();
					BuildParametersSaveCustomerLifeStyleSettingValue(ref parameters);
					label = "Creating Customer Setting Value within a transaction";
					// RunSP returns nothing used here, so unlike the single-value save the
					// association's AssociationId is left unchanged.
					_DAO.RunSP(SP_SAVECUSTOMERLIFESTYLESETTINGVALUE ,ref parameters, ref conn, ref trans);
					messageNumber = 0;
					// The success and failure message codes reuse the SaveCustomerSettingValue
					// names, so callers see the same codes from both save paths.
					messageText = String.Concat(temp = new String[] {"The Customer Setting Value was inserted successfully."});
					messageCode = "Business.Settings.SettingValue.SaveCustomerSettingValue.CustomerSettingValueSaveSuccessful";
				}
				else
				{
					messageNumber = 100;
					messageText = String.Concat(temp = new String[] {"The Customer Setting Value has invalid input data."});
					messageCode = "Business.Settings.SettingValue.SaveCustomerSettingValue.InvalidInputData";
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", label);
			}
			finally
			{
				parameters = null;
				_DAO = null;
			}
		}
        #endregion
        #region protected Methods
		/// <summary>
		/// Builds the parameters given in an array list of parameters to be submitted to a SaveCustomerLifeStyleSettingValue.
		/// </summary>
		/// <param name="parameters">An array list containing parameters for the SaveCustomerLifeStyleSettingValue stored procedure.</param>
		protected virtual void BuildParametersSaveCustomerLifeStyleSettingValue( ref ArrayList parameters)
		{	
			string label="";
			try
			{
				// All three parameters are inputs; the trailing number is the size given to each
				// parameter, 8000 for the ID list string and 256 for ModifiedBy.
				SqlAccessor.ParamDirections param_type = SqlAccessor.ParamDirections.Input;
				SqlAccessor.DataTypes data_type_big_char = SqlAccessor.DataTypes.BigCharType;
				SqlAccessor.DataTypes DataTypesInt = SqlAccessor.DataTypes.IntType;
				// CustomerID comes from the association, while the ID list and ModifiedBy come
				// from this object, so both must be set before saving.
				parameters.Add(new SqlAccessor.Parameter("@CustomerID", DataTypesInt, param_type, customerAssociation.CustomerID, 50));
				parameters.Add(new SqlAccessor.Parameter("@SettingValueIDs", data_type_big_char, param_type, this.selectedSettingValueIDs, 8000));
				parameters.Add(new SqlAccessor.Parameter("@ModifiedBy", data_type_big_char , param_type, this.modifiedBy, 256));
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", label);
			}
		}
		/// <summary>
		/// Builds the parameters given in an array list of parameters to be submitted to a SaveCustomerSettingValue.
		/// </summary>
		/// <param name="parameters">An array list containing parameters for the SaveCustomerSettingValue stored procedure.</param>
		protected virtual void BuildParametersSaveCustomerSettingValue( ref ArrayList parameters)
		{	
			string label="";
			try
			{
				SqlAccessor.ParamDirections param_type = SqlAccessor.ParamDirections.Input;
				SqlAccessor.DataTypes data_type_big_char = SqlAccessor.DataTypes.BigCharType;
				SqlAccessor.DataTypes DataTypesInt = SqlAccessor.DataTypes.IntType;
				// Both IDs come from the association, not from this object's settingValueID field,
				// so the association must be filled before saving.
				parameters.Add(new SqlAccessor.Parameter("@CustomerID",  DataTypesInt, param_type , this.customerAssociation.CustomerID, 50));
				parameters.Add(new SqlAccessor.Parameter("@SettingValueID", DataTypesInt, param_type, this.customerAssociation.SettingValueID, 50));
				parameters.Add(new SqlAccessor.Parameter("@ModifiedBy", data_type_big_char , param_type, this.modifiedBy, 256));
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", label);
			}
		}
		/// <summary>
		/// Returns false when either association ID is zero or negative; for example CustomerID 5
		/// with SettingValueID 0 fails, and the save then reports messageNumber 100.
		/// </summary>
		protected virtual bool IsValidForSaveCustomerSettingValue()
		{	
			string label="";
			try
			{
				label = "Validating for Save";
				if(CustomerAssociation.CustomerID <= 0 || CustomerAssociation.SettingValueID <= 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", label);
			}
		}
		/// <summary>
		/// An empty SelectedSettingValueIDs passes, since only null is rejected; CustomerID must
		/// still be positive.
		/// </summary>
		protected virtual bool IsValidForSaveCustomerLifeStyleSettingValue()
		{	
			string label="";
			try
			{
				label = "Validating for Save";
				if(CustomerAssociation.CustomerID  <= 0 || SelectedSettingValueIDs==null)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", label);
			}
		}
		#endregion protected Methods
		#endregion methods
	}
}
