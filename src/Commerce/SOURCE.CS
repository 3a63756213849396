using System;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    #region class Source
    public class Source : VaultObjectBase, iVaultDataObject
    {
        #region constants
        private const string SOURCEIDFIELD = "SourceID";
        private const string NAMEFIELD = "Name";
        private const string CODEFIELD = "Code";
        private const string DESCRIPTIONFIELD = "Descr";
        #endregion

        #region attributes
        protected int sourceId = 0;
        protected string name = "";
        protected string code = "";
        protected string descr = "";
        #endregion
        
        /// <summary>
        /// Returns an instance of the Source class.
        /// </summary>
        public Source() { }

        #region stored proc names
        protected virtual string SP_SAVEEXISTINGNAME
        {
            get { return "SaveExistingSource"; }
        }

        protected virtual string SP_SAVENEWNAME
        {
            get { return "SaveNewSource"; }
        }

        protected virtual string SP_GETBYIDNAME
        {
            get { return "GetSource"; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Property containing the SourceId.
        /// </summary>
        public virtual int SourceId
        {
            get { return sourceId; }
            set { sourceId = value; }
        }

        /// <summary>
        /// Property containing the Name.
        /// </summary>
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Property containing the Code.
        /// </summary>
        public virtual string Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// Property containing the Description.
        /// </summary>
        public virtual string Description
        {
            get { return descr; }
            set { descr = value; }
        }

        /// <summary>
        /// Returns true if the instance has been loaded from the database.
        /// </summary>
        public virtual bool Loaded
        {
            get { return IsValidSourceId(); }
        }
        #endregion

        #region methods

        #region Load, Save

        /// <summary>
        /// Retrieves the source based on information in the current instance.
        /// </summary>
        public virtual void Load()
        {
            messageText = "";
            messageNumber = 0;
            messageCode = "";
            messageParams.Clear();
			
			string methodName = "";
			SqlAccessor sqlAccessor = null;
            System.Collections.ArrayList parameter = null;
            SqlDataReader reader = null;
            try
            {
                methodName = "Creating instances of objects";					
                sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
                parameter = new System.Collections.ArrayList();

                if (IsValidSourceId())
                {
                    methodName = "Adding parameters";
                    parameter.Add(new SqlAccessor.Parameter("@SourceID", SqlAccessor.DataTypes.Type_Int, SqlAccessor.ParamDirections.Input, this.sourceId));

                    methodName = "Retrieving data";
                    reader = sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameter);
                    if (reader.Read())
                        SetValues(reader);
                    else
                    {
                        messageNumber = 1000;
                        messageText = "The L_Source record: " + sourceId.ToString() + " could not be found.";
                        messageCode = "Business.Commerce.Source.Load.SourceNotFound";
                        messageParams.Add("#m#SourceId#m#", this.sourceId);
                    }
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {                
                throw new VaultException(ex, "", methodName);
            }
            finally
            {
                sqlAccessor = null;
                parameter = null;
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }                
            }
        }

        /// <summary>
        /// Assigns values to the instance from a DataReader object.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string methodName = "";
            try
            {
                methodName = "Getting SourceId from the reader";
                sourceId = SqlAccessor.GetIntValue(reader, SOURCEIDFIELD);

                methodName = "Getting Name from the reader";
                name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

                methodName = "Getting Code from the reader";
                code = SqlAccessor.GetStringValue(reader, CODEFIELD);

                methodName = "Getting Description from the reader";
                descr = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Saves the source, either by an insert or update, depending on if it is a new or
        /// existing record.
        /// </summary>
        public virtual void Save()
        {
            string methodName = "";
            messageText = "";
            messageNumber = 0;
            messageCode = "";
            messageParams.Clear();
            try
            {
                if (!this.Loaded)
                {
                    methodName = "Calling SaveNew";
                    this.SaveNew();
                }
                else
                {
                    methodName = "Calling SaveExisting";
                    this.SaveExisting();
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string methodName = "";
            messageText = "";
            messageNumber = 0;
            messageCode = "";
            messageParams.Clear();
            try
            {
                if (!this.Loaded)
                {
                    methodName = "Calling SaveNew";
                    this.SaveNew(ref conn, ref trans);
                }
                else
                {
                    methodName = "Calling SaveExisting";
                    this.SaveExisting(ref conn, ref trans);
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Assigns values to the instance from a DataRow object.
        /// </summary>
        public virtual void SetValues(DataRowView row)
        {
            string methodName = "";
            try
            {
                methodName = "Getting sourceId from the DataSet";
                sourceId = SqlAccessor.GetIntValue(row, SOURCEIDFIELD);

                methodName = "Getting Name from the DataSet";
                name = SqlAccessor.GetStringValue(row, NAMEFIELD);

                methodName = "Getting Code from the DataSet";
                code = SqlAccessor.GetStringValue(row, CODEFIELD);

                methodName = "Getting Description from the DataSet";
                descr = SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }
        #endregion

        #region protected methods

        #region helper methods
        
        /// <summary>
        /// Builds an array list of parameters.
        /// </summary>
        /// <param name="parameters">The array list to store the parameters.</param>
        protected virtual void BuildSaveParameters(ref System.Collections.ArrayList parameters)
        {
            string methodName = "";
            try
            {
                methodName = "Adding Name parameter";
                parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.Type_NVarChar, SqlAccessor.ParamDirections.Input, this.name, 50));

                methodName = "Adding Code parameter";
                parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.Type_NVarChar, SqlAccessor.ParamDirections.Input, this.code, 1));

                methodName = "Adding Description parameter";
                parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.Type_NVarChar, SqlAccessor.ParamDirections.Input, this.descr, 255));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Used when saving a new instance is inserted into the database.
        /// </summary>
        /// <param name="parameters">The array list containing the parameters to be used as input parameters for the stored proc.</param>
        protected virtual  void BuildSaveNewParameters(ref System.Collections.ArrayList parameters)
        {
            string methodName = "";
            try
            {
                methodName = "Adding parameters for insert";
                this.BuildSaveParameters(ref parameters);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Used when an existing instance is updated in the database.
        /// </summary>
        /// <param name="parameters">The array list containing the parameters to be used as input parameters for the stored proc.</param>
        protected virtual void BuildSaveExistingParameters(ref System.Collections.ArrayList parameters)
        {
            string methodName = "";
            try
            {
                methodName = "Adding parameters for update";
                parameters.Add(new SqlAccessor.Parameter("@SourceID", SqlAccessor.DataTypes.Type_Int, SqlAccessor.ParamDirections.Input, this.sourceId, 4));
                this.BuildSaveParameters(ref parameters);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        #endregion

        #region validation methods

        /// <summary>
        /// Checks the validity of the SourceId.
        /// </summary>
        /// <returns>Returns true if the SourceId is valid.</returns>
        protected virtual bool IsValidSourceId()
        {
            string methodName = "";
            try
            {
                if (this.sourceId == 0)
                {
                    messageNumber = 100;
                    messageText = "Please assign the SourceId property.";
                    messageCode = "Business.Commerce.Source.IsValidSourceId.SourceIdNotSpecified";
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Checks the validity of the Name property.
        /// </summary>
        /// <returns>Returns true if the Name property is valid.</returns>
        protected virtual bool IsValidName()
        {
            string methodName = "";
            try
            {
                methodName = "Validating name";
                if (this.name == null)
                    this.name = "";
                this.name = this.name.Trim();

                if (this.name.Length == 0)
                {
                    messageNumber = 100;
                    messageText = "Please assign the Name property.";
                    messageCode = "Business.Commerce.Source.IsValidName.NameNotSpecified";
                    return false;
                }
                else if (!SqlAccessor.IsValidVarChar(this.name, 50))
                {
                    messageNumber = 100;
                    messageText = "The Name property exceeds the allowable length of the field.";
                    messageCode = "Business.Commerce.Source.IsValidName.NameTooLong";
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Checks the validity of the Code property.
        /// </summary>
        /// <returns>Returns true if the Code property is valid.</returns>
        protected virtual bool IsValidCode()
        {
            string methodName = "";
            try
            {
                methodName = "Validating code";
                if (this.code == null)
                    this.code = "";
                this.code = this.code.Trim();

                if (this.code.Length == 0)
                {
                    messageNumber = 100;
                    messageText = "Please assign the Code property.";
                    messageCode = "Business.Commerce.Source.IsValidCode.CodeNotSpecified";
                    return false;
                }
                else if (!SqlAccessor.IsValidVarChar(this.code, 1))
                {
                    messageNumber = 100;
                    messageText = "The Code property exceeds the allowable length of the field.";
                    messageCode = "Business.Commerce.Source.IsValidCode.CodeTooLong";
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Checks the validity of the Description property.
        /// </summary>
        /// <returns>Returns true if the Description is valid.</returns>
        protected virtual bool IsValidDescription()
        {
            string methodName = "";
            try
            {
                methodName = "Checking description";
                if (this.descr == null)
                    this.descr = "";
                this.descr = this.descr.Trim();

                if (this.descr.Length == 0)
                {
                    messageNumber = 100;
                    messageText = "Please assign the Description property.";
                    messageCode = "Business.Commerce.Source.IsValidDescription.DescriptionNotSpecified";
                    return false;
                }
                else if (!SqlAccessor.IsValidVarChar(this.descr, 255))
                {
                    messageNumber = 100;
                    messageText = "The Description property exceeds the allowable length of the field.";
                    messageCode = "Business.Commerce.Source.IsValidDescription.DescriptionTooLong";
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Checks for the validity of saving the instance.
        /// </summary>
        /// <returns>Returns true if the instance is valid.</returns>
        protected virtual bool IsValidForSave()
        {
            string methodName = "";
            try
            {
                if (!this.IsValidName()) return false;
                if (!this.IsValidCode()) return false;
                if (!this.IsValidDescription()) return false;
                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Checks for the validity of saving the instance to an existing database record.
        /// </summary>
        /// <returns>Returns true if the instance is valid.</returns>
        protected virtual bool IsValidForSaveExisting()
        {
            string methodName = "";
            try
            {
                methodName = "Checking validity for saving an existing record.";
                return this.IsValidForSave() && this.IsValidSourceId();
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Checks for the validity of saving the instance as a new record to the database.
        /// </summary>
        /// <returns>Returns true if the instance is valid.</returns>
        protected virtual bool IsValidForSaveNew()
        {
            string methodName = "";
            try
            {
                methodName = "Checking validity for saving a new record.";
                return this.IsValidForSave();
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }
        #endregion

        protected virtual void SaveExisting()
        {
            string methodName = "";
            SqlAccessor sqlAccessor = null;
            System.Collections.ArrayList parameter = null;
            messageNumber = 0;
            messageText = "";
            try
            {
                sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

                if (this.IsValidForSaveExisting())
                {
                    methodName = "Creating instances of objects";
                    parameter = new System.Collections.ArrayList();
                    this.BuildSaveExistingParameters(ref parameter);

                    methodName = "Updating Source record.";
                    sqlAccessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameter);
                    messageNumber = 0;
                    messageText = "Source record: " + this.SourceId.ToString() + " was updated successfully.";
                    messageCode = "Business.Commerce.Source.SaveExisting.SourceUpdateSuccessful";
                    messageParams.Add("#m#SourceId#m#", this.sourceId);
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
            finally
            {
                parameter = null;
                sqlAccessor = null;
            }
        }

        /// <summary>
        /// Saves the source to an existing database record.
        /// </summary>
        
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string methodName = "";
            SqlAccessor sqlAccessor = null;
            System.Collections.ArrayList parameter = null;
            messageNumber = 0;
            messageText = "";
            try
            {
                sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

                if (this.IsValidForSaveExisting())
                {
                    methodName = "Creating instances of objects";
                    parameter = new System.Collections.ArrayList();
                    this.BuildSaveExistingParameters(ref parameter);

                    methodName = "Updating Source record.";
                    sqlAccessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameter, ref conn, ref trans);
                    messageNumber = 0;
                    messageText = "Source record: " + this.SourceId.ToString() + " was updated successfully.";
                    messageCode = "Business.Commerce.Source.SaveExisting.SourceUpdateSuccessful";
                    messageParams.Add("#m#SourceId#m#", this.sourceId);
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
            finally
            {
                parameter = null;
                sqlAccessor = null;
            }
        }

        /// <summary>
        /// Saves the source as a new record in the database. If successful, assigns the new
        /// source ID to the current instance.
        /// </summary>
        
        protected virtual void SaveNew()
        {
            string methodName = "";
            SqlAccessor sqlAccessor = null;
            System.Collections.ArrayList parameter = null;
            messageNumber = 0;
            messageText = "";
            try
            {
                if (this.IsValidForSaveNew())
                {
                    methodName = "Creating instances of objects";
                    sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
                    parameter = new System.Collections.ArrayList();
                    this.BuildSaveNewParameters(ref parameter);

                    methodName = "Creating Source record.";
                    this.SourceId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@SourceID", ref parameter);
                    messageNumber = 0;
                    messageText = "Source record: " + this.SourceId.ToString() + " was created successfully.";
                    messageCode = "Business.Commerce.Source.SaveNew.SourceInsertSuccessful";
                    messageParams.Add("#m#SourceId#m#", this.sourceId);
                }                
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
            finally
            {
                parameter = null;
                sqlAccessor = null;
            }
        }

        /// <summary>
        /// Saves the source as a new record in the database. If successful, assigns the new
        /// source ID to the current instance.
        /// </summary>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string methodName = "";
            SqlAccessor sqlAccessor = null;
            System.Collections.ArrayList parameter = null;
            messageNumber = 0;
            messageText = "";
            try
            {
                if (this.IsValidForSaveNew())
                {
                    methodName = "Creating instances of objects";
                    sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
                    parameter = new System.Collections.ArrayList();
                    this.BuildSaveNewParameters(ref parameter);

                    methodName = "Creating source record.";
                    this.SourceId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@SourceID", ref parameter, ref conn, ref trans);
                    messageNumber = 0;
                    messageText = "Source record: " + this.SourceId.ToString() + " was created successfully.";
                    messageCode = "Business.Commerce.Source.SaveNew.SourceInsertSuccessful";
                    messageParams.Add("#m#SourceId#m#", sourceId);
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
            finally
            {
                parameter = null;
                sqlAccessor = null;
            }
        }
        #endregion		

        #endregion
    }
    #endregion
}
