using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings
{
    /// <summary>
    /// Data object for a single setting record.
    ///  
    /// The fields are populated through the SetValues() method from either a SqlDataReader object or a DataRowView object.
    /// </summary>
    public class Setting: VaultObjectBase, iVaultDataObject 
    {
        #region Enums

        public enum SettingCode
        {
            CommunicationSettings = 1,
            LifeStyleSettings = 2
        }
        #endregion Enums

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Setting() {}
        #endregion Constructors
        #region Fields
        /// <summary>
        /// Constant for field SettingID
        /// </summary>
        private const string SETTINGIDFIELD = "SettingID";
        /// <summary>
        /// Constant for field Name
        /// </summary>
        private const string NAMEFIELD = "Name";
        /// <summary>
        /// Constant for field Code
        /// </summary>
        private const string CODEFIELD = "Code";
        /// <summary>
        /// Constant for field Description
        /// </summary>
        private const string DESCRIPTIONFIELD = "Descr";
        
        /// <summary>
        /// Private variable that is exposed through the SettingID Property
        /// Refer to the SettingID Property for a description of this field.
        /// </summary>
        protected int settingID = 0;
        /// <summary>
        /// Private variable that is exposed through the Name Property
        /// Refer to the Name Property for a description of this field.
        /// </summary>
        protected string name = "";
        /// <summary>
        /// Private variable that is exposed through the Code Property
        /// Refer to the Code Property for a description of this field.
        /// </summary>
        protected string code = "";
        /// <summary>
        /// Private variable that is exposed through the Description Property
        /// Refer to the Description Property for a description of this field.
        /// </summary>
        protected string descr = "";
        #endregion Fields

        #region Stored Procedures
        /// <summary>
        /// SaveExistingField
        /// </summary>
        protected virtual string SP_SAVEEXISTINGNAME 
        {  
            get 
            {
                // Subclasses override these procedure names to reuse Load and Save against other
                // procedures. The parameter lists built further down must still match whatever
                // procedure is named.
                return "SaveExistingSetting";
            }
        }
        /// <summary>
        /// SaveNewField
        /// </summary>
        protected virtual string SP_SAVENEWNAME
        {  
            get 
            {
                return "SaveNewSetting";
            }
        }
        /// <summary>
        /// GetByIDField
        /// </summary>
        protected virtual string SP_GETBYIDNAME
        {  
            get 
            {
                return "GetSetting";
            }
        }
        #endregion Procedures

        #region Properties
        /// <summary>
        /// The setting identifier, read from the database field: SettingID.
        /// </summary>
        public virtual int SettingID 
        {
            get 
            {
                return settingID;
            }
            set 
            {
                settingID = value;
            }
        }
        /// <summary>
        /// The setting name, read from the database field: Name.
        /// The protected variable field can be directly accessed instead.
        /// </summary>
        public virtual string Name 
        {
            get 
            {
                return name;
            }
            set 
            {
                name = value;
            }
        }
        /// <summary>
        /// The setting code, read from the database field: Code.
        /// The protected variable field can be directly accessed instead.
        /// </summary>
        public virtual string Code 
        {
            get 
            {
                return code;
            }
            set 
            {
                code = value;
            }
        }
        /// <summary>
        /// The setting description, read from the database field: Descr.
        /// The protected variable field can be directly accessed instead.
        /// </summary>
        public virtual string Description 
        {
            get 
            {
                return descr;
            }
            set 
            {
                descr = value;
            }
        }
        /// <summary>
        /// Gets whether an object of this type is already loaded or not.
        /// </summary>
        public virtual bool Loaded 
        {
            get 
            {
                // A nonzero SettingID counts as loaded and makes Save run an update. Reading this
                // on an object whose SettingID is 0 also sets messageNumber 100 and the "Please
                // assign the SettingID property" text as a side effect.
                return  IsValidSettingID();
            }
        }
        #endregion Properties

        #region Public Methods
		/// <summary>
        /// Executes the procedures and sets the property values
        /// </summary>
        public virtual void Load() 
        {
            // Load starts out assuming success. Only the not-found branch overwrites these values.
            this.messageText = "Succeeded";
            this.messageNumber = 0;
            this.messageCode = "Business.Settings.Setting.Load.LoadSuccessful";
            this.MessageParams.Clear();

            string section = "";
            SqlAccessor dAccess = null;
            ArrayList parameters = null;
            SqlDataReader reader = null;

            try
            {
                section = "Creating instances of objects";
                dAccess = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                // SettingID 0 means unset. The exception thrown in the else branch is wrapped into
                // a VaultException by the general catch below.
                if (settingID != 0)
                {
                    // Adding input parameter
                    section = "Adding parameters";
                    parameters.Add(new SqlAccessor.Parameter("@SettingID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.settingID.ToString(), 4));
               
                    // Getting reader for data row
                    section = "Retrieving data";
                    reader = dAccess.RunSPReturnDataReader(this.SP_GETBYIDNAME, ref parameters);
               
                    // Only the first row returned by the procedure is read. Any further rows are
                    // ignored.
                    if (reader.Read())
                        this.SetValues(reader);
                    else
                    {
                        // A missing record is reported through messageNumber 1000 rather than an
                        // exception, so callers must check MessageNumber. The properties keep
                        // whatever values they held before the call.
                        this.messageNumber = 1000;
                        this.messageText = "The Setting record: " + this.settingID.ToString() + " could not be found.";
                        this.messageCode = "Business.Setting.Setting.Load.SettingNotFound";
                        this.MessageParams.Add("#m#SettingID#m#", this.settingID);
                    }
                }
                else
                    throw new Exception("The SettingID property must be populated before calling this method");
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", section, true);
            }
            finally
            {
                dAccess = null;
                parameters = null;

                // The reader is closed on every path, including when SetValues throws part way
                // through.
                if (reader != null )
                {
                    reader.Close();
                    reader = null;
                }
            }
        }
		/// <summary>
        /// Sets the property values from a SqlDataReader object
        /// </summary>
        /// <param name="reader">SqlDataReader</param>
        public virtual void SetValues(SqlDataReader reader) 
        {
            string section = "";

            try 
            {
                // This method can be called from the outside in which case the messageCode can have left over content which needs to be cleared out.
                this.messageCode = "";
                this.MessageParams.Clear();

                section = "Getting SettingID from the reader";
                // Columns are read in this order. The section text names the current column so
                // that a wrapped exception shows which read failed.
                this.settingID = SqlAccessor.GetIntValue(reader, SETTINGIDFIELD);

                section = "Getting Name from the reader";
                this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

                section = "Getting Code from the reader";
                this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);

                section = "Getting Description from the reader";
                this.descr = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", section, true);
            }
        }
		/// <summary>
        /// Saves the object
        /// </summary>
        public virtual void Save() 
        {
            string section = "";
            this.MessageParams.Clear();

            try 
            {
                // SettingID 0 inserts and any other value updates. After a successful insert the
                // new identifier is stored, so calling Save again on the same object updates it.
                if (!this.Loaded)
                {
                    section = "Calling SaveNew";
                    this.SaveNew();
                }
                else
                {
                    section = "Calling SaveExisting";
                    this.SaveExisting();
                }
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex; 
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
		/// <summary>
        /// Saves the object
        /// </summary>
		/// <param name="conn">SqlConnection</param>
		/// <param name="trans">SqlTransaction</param>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans) 
        {
            string section = "";
            this.MessageParams.Clear();

            try 
            {
                // The caller's connection and transaction are passed through to the save methods.
                // Nothing here commits or rolls back, which stays with whoever owns trans.
                if (!this.Loaded)
                {
                    section = "Calling SaveNew";
                    this.SaveNew(ref conn, ref trans);
                }
                else
                {
                    section = "Calling SaveExisting";
                    this.SaveExisting(ref conn, ref trans);
                }
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex; 
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        #endregion Public Methods

        #region Protected Methods
        #region "Update Methods"
        /// <summary>
        /// Executes the update existing stored procedure and sets the message with the
        /// appropriate values.
        /// </summary>
        protected virtual void SaveExisting() 
        {
            string section = "";
            SqlAccessor dAccess = null;
            ArrayList parameters = null;
            
            try 
            {
                dAccess = new SqlAccessor(this.ConnectionStringKey);

                // If validation fails, no procedure runs and no exception is thrown. The message
                // left by the failing check is the only result.
                if (this.IsValidForSaveExisting())
                {
                    section = "Creating instances of objects";
                    parameters = new ArrayList();

                    this.BuildSaveExistingParameters(ref parameters);
		
                    section = "Updating Setting record.";
                    dAccess.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters);

                    this.messageNumber = 0;
                    this.messageText = "Setting record: " + this.SettingID.ToString() + " was updated successfully.";
                    this.messageCode = "Business.Settings.Setting.SaveExisting.SettingUpdateSuccessful";
                    this.MessageParams.Add("#m#SettingID#m#", this.settingID);
                }
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex; 
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
            finally 
            {
                parameters = null;
                dAccess = null;
            }
        }
        /// <summary>
        /// Executes the update existing stored procedure with the connection and the transaction and sets the message with the
        /// appropriate values.
        /// </summary>
        /// <param name="conn">SqlConnection</param>
        /// <param name="trans">SqlTransaction</param>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans) 
        {
            string section = "";
            SqlAccessor dAccess = null;
            ArrayList parameters = null;
            
            try 
            {
                dAccess = new SqlAccessor(this.ConnectionStringKey);

                // Same rule as the non-transactional overload: failed validation returns silently
                // with the validator's message.
                if (this.IsValidForSaveExisting())
                {
                    section = "Creating instances of objects";
                    parameters = new ArrayList();

                    this.BuildSaveExistingParameters(ref parameters);
		
                    section = "Updating Setting record.";
                    dAccess.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                    this.messageNumber = 0;
                    this.messageText = "Setting record: " + this.SettingID.ToString() + " was updated successfully.";
                    this.messageCode = "Business.Settings.Setting.SaveExisting.SettingUpdateSuccessful";
                    this.MessageParams.Add("#m#SettingID#m#", this.settingID);
                }
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex; 
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
            finally 
            {
                parameters = null;
                dAccess = null;
            }
        }
        #endregion "Update Methods"
        #region "Insert Methods"
        /// <summary>
        /// Executes the Insert new stored procedure and sets the message with the
        /// appropriate values.
        /// </summary>
        protected virtual void SaveNew() 
        {
            string section = "";
            SqlAccessor dAccess = null;
            ArrayList parameters = null;
            
            try 
            {
                // Validation failure skips the insert without throwing, and SettingID stays 0.
                if (this.IsValidForSaveNew())
                {
                    section = "Creating instances of objects";
                    dAccess = new SqlAccessor(this.ConnectionStringKey);
                    parameters = new ArrayList();

                    this.BuildSaveNewParameters(ref parameters);
		
                    section = "Creating Setting record.";
                    // SettingID is replaced by the value returned in the @SettingID parameter.
                    // From then on Loaded is true and Save takes the update path.
                    this.SettingID = dAccess.RunSPReturnNumber(this.SP_SAVENEWNAME, "@SettingID", ref parameters);

                    this.messageNumber = 0;
                    this.messageText = "Setting record: " + this.SettingID.ToString() + " was created successfully.";
                    this.messageCode = "Business.Settings.Setting.SaveNew.InsertSuccessful";                    
                    this.MessageParams.Add("#m#SettingID#m#", this.settingID);
                }
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex; 
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
            finally 
            {
                parameters = null;
                dAccess = null;
            }
        }
        /// <summary>
        /// Executes the Insert new stored procedure with the connection and the transaction and sets the message with the
        /// appropriate values.
        /// </summary>
		/// <param name="conn">SqlConnection</param>
		/// <param name="trans">SqlTransaction</param>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans) 
        {
            string section = "";
            SqlAccessor dAccess = null;
            ArrayList parameters = null;
            
            try 
            {
                if (this.IsValidForSaveNew())
                {
                    section = "Creating instances of objects";
                    dAccess = new SqlAccessor(this.ConnectionStringKey);
                    parameters = new ArrayList();

                    this.BuildSaveNewParameters(ref parameters);
		
                    section = "Creating Setting record.";
                    // SettingID is assigned as soon as the procedure returns. It stays set even if
                    // the caller later rolls back trans, so a following Save would take the update
                    // path.
                    this.SettingID = dAccess.RunSPReturnNumber(this.SP_SAVENEWNAME, "@SettingID", ref parameters, ref conn, ref trans);

                    this.messageNumber = 0;
                    this.messageText = "Setting record: " + this.SettingID.ToString() + " was created successfully.";
                    this.messageCode = "Business.Settings.Setting.SaveNew.InsertSuccessful";                    
                    this.MessageParams.Add("#m#SettingID#m#", this.settingID);
                }
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex; 
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
            finally 
            {
                parameters = null;
                dAccess = null;
            }
        }
        #endregion "Insert Methods"
        /// <summary>
        /// Sets the property values from a DataRowView object
        /// </summary>
        /// <param name="row">DataRowView</param>
        public virtual void SetValues(DataRowView row) 
        {
            string section = "";

            try 
            {
                // This method can be called from the outside in which case the messageCode can have left over content which needs to be cleared out.
                this.messageCode = "";
                this.MessageParams.Clear();

                section = "Getting SettingID from the DataSet";
                this.settingID = SqlAccessor.GetIntValue(row, SETTINGIDFIELD);

                section = "Getting Name from the DataSet";
                this.name = SqlAccessor.GetStringValue(row, NAMEFIELD);

                section = "Getting Code from the DataSet";
                this.code = SqlAccessor.GetStringValue(row, CODEFIELD);

                section = "Getting Description from the DataSet";
                this.descr = SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", section, true);
            }
        }

        /// <summary>
        /// Sets the parameters needed by the Update SP.
        /// </summary>
        /// <param name="parameters">ArrayList which is a collection of parameters</param>
        protected virtual void BuildSaveExistingParameters(ref ArrayList parameters) 
        {
            string section = "";

            try 
            {
                // The setting identifier filter parameter will be added
                section = "Adding SettingID parameter";
                // @SettingID is added first and the shared field parameters follow. An override of
                // BuildSaveNewParameters therefore changes the parameter list of both procedures.
                parameters.Add(new SqlAccessor.Parameter("@SettingID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.settingID, 4));

                // Get the remaining specific save parameters or build the common save parameters
                this.BuildSaveNewParameters(ref parameters);
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        /// <summary>
        /// Sets the parameters needed by the Insert SP.
        /// </summary>
        /// <param name="parameters">Collection of parameters</param>
        protected virtual void BuildSaveNewParameters(ref ArrayList parameters) 
        {
            string section = "";

            try 
            {
                section = "Adding Name parameter";
                parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.name, 100));

                section = "Adding Code parameter";
                parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.code, 100));

                section = "Adding Description parameter";
                parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.descr, 256));
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        /// <summary>
        /// Returns true is the SettingID is valid for the current command.
        /// </summary>
        /// <returns>bool</returns>
        protected virtual bool IsValidSettingID() 
        {
            string section = "";

            try 
            {
                // Only exactly zero fails. Any other value, negative ones included, is accepted.
                if (this.settingID.ToString() == "0") 
                {
                    // Validation failures all use messageNumber 100, so callers tell them apart by
                    // messageCode.
                    this.messageNumber = 100;
                    this.messageText = "Please assign the SettingID property.";
                    this.messageCode = "Business.Settings.Setting.IsValidSettingID.SettingIDNotSpecified";
                    return false;
                }
                else 
                    return true;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        /// <summary>
        /// Returns true is the Name is valid for the current command.
        /// </summary>
        /// <returns>bool</returns>
        protected virtual bool IsValidName() 
        {
            string section = "";

            try 
            {
                // Name is normalised in place: null becomes empty and the value is trimmed and
                // written back. After validation the property holds the trimmed text that gets
                // saved.
                if (this.name == null)
                    this.name = "";
                    
                this.name = this.name.Trim();

                if (this.name.Length == 0) 
                {
                    this.messageNumber = 100;
                    this.messageText = "Please assign the Name property.";
                    this.messageCode = "Business.Settings.Setting.IsValidName.NameNotSpecified";
                    return false;
                }
                else if (!SqlAccessor.IsValidVarChar(this.name, 100)) 
                {
                    this.messageNumber = 100;
                    this.messageText = "The Name property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Settings.Setting.IsValidName.NameTooLong";
                    return false;
                }
                else 
                    return true;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        /// <summary>
        /// Returns true is the Code is valid for the current command.
        /// </summary>
        /// <returns>bool</returns>
        protected virtual bool IsValidCode() 
        {
            string section = "";

            try 
            {
                // Unlike Name and Description, Code is neither trimmed nor written back. A
                // whitespace-only code is rejected, but leading and trailing spaces on a valid
                // code are saved as they are.
                if (this.code == null || this.code.Trim().Length.Equals(0)) 
                {
                    this.messageNumber = 100;
                    this.messageText = "Please assign the Code property.";
                    this.messageCode = "Business.Settings.Setting.IsValidCode.CodeNotSpecified";
                    return false;
                }
                else if (!SqlAccessor.IsValidVarChar(this.code, 100)) 
                {
                    this.messageNumber = 100;
                    this.messageText = "The Code property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Settings.Setting.IsValidCode.CodeTooLong";
                    return false;
                }
                else 
                    return true;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        /// <summary>
        /// Returns true is the Description is valid for the current command.
        /// </summary>
        /// <returns>bool</returns>
        protected virtual bool IsValidDescription() 
        {
            string section = "";

            try 
            {
                section = "Checking description";
                
                // Description is normalised in place like Name: null becomes empty and the trimmed
                // value replaces the field.
                if (this.descr == null)
                    this.descr = "";

                this.descr = this.descr.Trim();

                if (this.descr.Length == 0) 
                {
                    this.messageNumber = 100;
                    this.messageText = "Please assign the Description property.";
                    this.messageCode = "Business.Settings.Setting.IsValidDescription.DescriptionNotSpecified";
                    return false;
                }
                else if (!SqlAccessor.IsValidVarChar(this.descr, 256)) 
                {
                    this.messageNumber = 100;
                    this.messageText = "The Description property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Settings.Setting.IsValidDescription.DescriptionTooLong";
                    return false;
                }
                else 
                    return true;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }

        /// <summary>
        /// Returns true if all the information required to save the item is available 
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsValidForSave()
        {
                // The && operator stops at the first failing check, so the message always
                // describes the first bad field in the order Name, Code, Description. Fields after
                // it are not normalised.
                if (this.IsValidName() && this.IsValidCode() && this.IsValidDescription() )
                    return true;
                else
                    return false;
        }

        /// <summary>
        /// Returns true if the object is valid for the selected action
        /// </summary>
        /// <returns>bool</returns>
        protected virtual bool IsValidForSaveExisting() 
        {
            string section = "";
        
            try 
            {
                section = "Checking validity for saving an existing record.";
            
                // Field checks run before the identifier check. With a zero SettingID and an empty
                // Name, the message reports the Name.
                if (!this.IsValidForSave()) 
                    return false;
                            	
                return this.IsValidSettingID();
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        /// <summary>
        /// Returns true if the object is valid for the selected action
        /// </summary>
        /// <returns>bool</returns>
        protected virtual bool IsValidForSaveNew() 
        {
            string section = "";
        
            try 
            {
                section = "Checking validity for saving a new record.";
                
                // An insert needs only valid fields. SettingID is not checked because the
                // procedure supplies it.
                if (!this.IsValidForSave())
                    return false;

                return true;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        #endregion Protected Methods
    }
}
