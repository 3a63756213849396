/*
 * Represents one general ledger entry type row (ID, code, name and description) and moves it
 * between the object and the database through stored procedures called via SqlAccessor. Load
 * chooses a lookup by ID when the ID is nonzero, otherwise by a nonblank code, and copies the
 * first returned row in through SetValues. Save checks Loaded, which only tests for a nonzero ID,
 * to choose between an update and an insert. Both paths validate first, build parameters through a
 * shared builder and record the outcome in the inherited message fields. Validation trims and
 * normalizes the fields in place, and a failed check ends the save without an exception, leaving
 * only those message fields as the result.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Security;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
    ///	<summary>
    ///	GeneralLedgerEntryType is the object representing the General Ledger Entry Type business level object.
    ///	</summary>
    public class GeneralLedgerEntryType : VaultObjectBase, iVaultDataObject
    {
        #region Protected Constants

        /// <summary>
        /// Column names read from the result row by both SetValues overloads; SqlAccessor reads
        /// values by these names, so they have to match the columns the lookup procedures return.
        /// </summary>
        protected const string GENERALLEDGERENTRYTYPEIDFIELD = "GeneralLedgerEntryTypeID";
        protected const string CODEFIELD = "Code";
        protected const string NAMEFIELD = "Name";
        protected const string DESCRFIELD = "Descr";

        /// <summary>
        /// Stored procedure parameter names; GENERALLEDGERENTRYTYPEIDPARAM is also passed to
        /// RunSPReturnNumber when inserting.
        /// </summary>
        protected const string GENERALLEDGERENTRYTYPEIDPARAM = "@GeneralLedgerEntryTypeID";
        protected const string CODEPARAM = "@Code";
        protected const string NAMEPARAM = "@Name";
        protected const string DESCRPARAM = "@Descr";

        #endregion

        #region Protected Read-only Properties

        /// <summary>
        /// Procedure names are virtual properties rather than constants, so a derived class can
        /// route the same save and load logic to other procedures.
        /// </summary>
        protected virtual string SP_SAVEEXISTINGNAME
        {
            get { return "SaveExistingGeneralLedgerEntryType"; }
        }
        protected virtual string SP_SAVENEWNAME
        {
            get { return "SaveNewGeneralLedgerEntryType"; }
        }
        protected virtual string SP_GETBYIDNAME
        {
            get { return "GetGeneralLedgerEntryType"; }
        }
        /// <summary>
        /// Used by Load only when the ID is zero and the code is nonblank.
        /// </summary>
        protected virtual string SP_GETBYCODENAME
        {
            get { return "GetGeneralLedgerEntryTypeByCode"; }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Zero means no ID yet; Loaded, Save, Load and IsValidGeneralLedgerEntryTypeID all branch
        /// on this value.
        /// </summary>
        protected int generalLedgerEntryTypeID = 0;
        /// <summary>
        /// Starts as an empty string; a null assigned through a property is turned back into an
        /// empty string by the validators.
        /// </summary>
        protected string code = "";
        protected string name = "";
        protected string description = "";

        #endregion

        #region Public Constants
        /// <summary>
        /// Public string constants not referenced anywhere in this class; FARE differs in casing
        /// from the other three.
        /// </summary>
        public const string BASEFARE = "BASEFARE";
        public const string FEE = "FEE";
        public const string TAX = "TAX";
        public const string FARE = "Fare";
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default, so Loaded is false and Save inserts.
        /// </summary>
        public GeneralLedgerEntryType()
            : base()
        {
        }

        /// <summary>
        /// Only records the ID and reads nothing from the database, so Loaded is already true and a
        /// later Save runs an update for that ID; call Load() to fill the other fields.
        /// </summary>
        public GeneralLedgerEntryType(int generalLedgerEntryTypeID)
            : this()
        {
            this.generalLedgerEntryTypeID = generalLedgerEntryTypeID;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True for any nonzero ID, including negative ones and IDs set by hand, so it reports that
        /// an ID is present, not that a row was read.
        /// </summary>
        public virtual bool Loaded
        {
            get { return this.generalLedgerEntryTypeID != 0; }
        }
        public virtual int GeneralLedgerEntryTypeID
        {
            get { return this.generalLedgerEntryTypeID; }
            set { this.generalLedgerEntryTypeID = value; }
        }
        public virtual string Code
        {
            get { return this.code; }
            set { this.code = value; }
        }
        public virtual string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public virtual string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds the three columns shared by insert and update, with sizes 24, 50 and 255 matching
        /// the limits enforced by IsValidCode, IsValidName and IsValidDescription. The save methods
        /// run validation before calling this, which is what makes code, name and description
        /// non-null and trimmed here.
        /// </summary>
        protected virtual void BuildParametersSave(ref ArrayList parameters)
        {
            // Updated before each step so a wrapped exception names the parameter being added.
            string messagePoint = "";
            try
            {
                messagePoint = "Adding parameter for field Code";
                parameters.Add(
                    new Parameter(CODEPARAM, DataTypes.VarChar, ParamDirections.Input, this.code, 24)
                );
                messagePoint = "Adding parameter for field Name";
                parameters.Add(
                    new Parameter(NAMEPARAM, DataTypes.VarChar, ParamDirections.Input, this.name, 50)
                );
                messagePoint = "Adding parameter for field Description";
                // A blank description is stored as database NULL instead of an empty string; for
                // example, a description of three spaces is trimmed to empty by IsValidDescription
                // and then sent as DBNull.Value.
                if ((this.description == null) || (this.description == String.Empty))
                {
                    parameters.Add(
                        new Parameter(DESCRPARAM, DataTypes.VarChar, ParamDirections.Input, DBNull.Value, 255)
                    );
                }
                else
                {
                    parameters.Add(
                        new Parameter(DESCRPARAM, DataTypes.VarChar, ParamDirections.Input, this.description, 255)
                    );
                }

            }
            catch(Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }

        /// <summary>
        /// Insert parameters are exactly the shared set; no ID parameter is added here, and the new
        /// ID comes back from RunSPReturnNumber in SaveNew.
        /// </summary>
        protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
        {
            string messagePoint = "";
            try
            {
                messagePoint = "Building new parameters for save new in GeneralLedgerEntryType.";
                BuildParametersSave(ref parameters);
            }
            catch(VaultException e)
            {
                // A VaultException is handled and rethrown as it is, so it is not wrapped a second
                // time; any other exception is wrapped with the step recorded in messagePoint. The
                // same pattern is used by every public and save method here.
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }

        /// <summary>
        /// Adds the ID parameter first, then the shared fields, so the update procedure receives
        /// the key together with the new values.
        /// </summary>
        protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
        {
            string messagePoint = "";
            try
            {
                messagePoint = "Adding parameter for field GeneralLedgerEntryTypeID";
                parameters.Add(
                    new Parameter(GENERALLEDGERENTRYTYPEIDPARAM, DataTypes.Int, ParamDirections.Input, this.generalLedgerEntryTypeID, 4)
                );

                messagePoint = "Building new parameters for save existing in GeneralLedgerEntryType.";
                BuildParametersSave(ref parameters);
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }

        /// <summary>
        /// Updates the row for the current ID without a caller transaction. If validation fails it
        /// returns without touching the database and without throwing; the failing check has
        /// already set messageNumber 100 and its text and code.
        /// </summary>
        protected virtual void SaveExisting()
        {
            string messagePoint = "";
            SqlAccessor dataAccess = null;
            ArrayList parameters = null;

            try
            {
                // Validation runs before the accessor is created, so a rejected update creates no
                // accessor and no parameter list.
                if (!this.IsValidForSaveExisting())
                {
                    return;
                }
                messagePoint = "Creating instances of objects";
                dataAccess = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();

                BuildParametersSaveExisting(ref parameters);
                
                messagePoint = "Saving existing GeneralLedgerEntryType Record";
                // No result is read back; the object's fields already hold the values that were
                // saved.
                dataAccess.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

                // Success message fields are set only after the procedure call returns, so an
                // exception leaves them as they were before the call.
                this.messageNumber = 0;
                this.messageText = string.Format("GeneralLedgerEntryType Record: {0} was updated successfully.", this.generalLedgerEntryTypeID);
                this.messageCode = "Business.Accounting.GeneralLedgerEntryType.SaveExisting.GeneralLedgerEntryTypeUpdateSuccessful";
                // The ID is added as a substitution parameter under a marker key, alongside the
                // ready-formatted messageText.
                this.messageParams.Add( "#m#GeneralLedgerEntryTypeId#m#", this.generalLedgerEntryTypeID );
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
            finally
            {
                dataAccess = null;
                parameters = null;
            }
        }

        /// <summary>
        /// Same as SaveExisting() except the update runs on the caller's connection and
        /// transaction, so it commits or rolls back together with the caller's other work; the
        /// accessor is still created from ConnectionStringKey.
        /// </summary>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string messagePoint = "";
            SqlAccessor dataAccess = null;
            ArrayList parameters = null;

            try
            {
                if (!this.IsValidForSaveExisting())
                {
                    return;
                }
                messagePoint = "Creating instances of objects";
                dataAccess = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();

                BuildParametersSaveExisting(ref parameters);
                
                messagePoint = "Saving existing GeneralLedgerEntryType Record";
                dataAccess.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                this.messageNumber = 0;
                this.messageText = string.Format("GeneralLedgerEntryType Record: {0} was updated successfully.", this.generalLedgerEntryTypeID);
                this.messageCode = "Business.Accounting.GeneralLedgerEntryType.SaveExisting.GeneralLedgerEntryTypeUpdateSuccessful";
                this.messageParams.Add( "#m#GeneralLedgerEntryTypeId#m#", this.generalLedgerEntryTypeID );
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
            finally
            {
                dataAccess = null;
                parameters = null;
            }
        }

        /// <summary>
        /// Inserts a new row and stores the number returned by RunSPReturnNumber as the ID. When
        /// that number is nonzero, Loaded becomes true, so a second Save on the same object updates
        /// instead of inserting again. A validation failure returns silently, as in SaveExisting.
        /// </summary>
        protected virtual void SaveNew()
        {
            string messagePoint = "";
            SqlAccessor dataAccess = null;
            ArrayList parameters = null;

            try
            {
                if (!this.IsValidForSaveNew())
                {
                    return;
                }
                messagePoint = "Creating instances of objects";
                dataAccess = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();

                messagePoint = "Building parameters to Save a new GeneralLedgerEntryType.";
                BuildParametersSaveNew(ref parameters);
                
                messagePoint = "Saving new GeneralLedgerEntryType Record";
                // The procedure name, the ID parameter name and the built parameters go to
                // RunSPReturnNumber; its result replaces the zero ID.
                this.generalLedgerEntryTypeID = dataAccess.RunSPReturnNumber(SP_SAVENEWNAME, GENERALLEDGERENTRYTYPEIDPARAM, ref parameters);

                this.messageNumber = 0;
                this.messageText = string.Format("GeneralLedgerEntryType Record: {0} was inserted successfully.", this.generalLedgerEntryTypeID);
                this.messageCode = "Business.Accounting.GeneralLedgerEntryType.SaveNew.GeneralLedgerEntryTypeInsertSuccessful";
                this.messageParams.Add( "#m#GeneralLedgerEntryTypeId#m#", this.generalLedgerEntryTypeID );
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
            finally
            {
                dataAccess = null;
                parameters = null;
            }
        }

        /// <summary>
        /// Transactional insert; the returned ID is stored on the object at once, before the caller
        /// commits, and stays there even if the caller later rolls the transaction back.
        /// </summary>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string messagePoint = "";
            SqlAccessor dataAccess = null;
            ArrayList parameters = null;

            try
            {
                if (!this.IsValidForSaveNew())
                {
                    return;
                }
                messagePoint = "Creating instances of objects";
                dataAccess = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();

                messagePoint = "Building parameters to Save a new GeneralLedgerEntryType.";
                BuildParametersSaveNew(ref parameters);
                
                messagePoint = "Saving new GeneralLedgerEntryType Record";
                this.generalLedgerEntryTypeID = dataAccess.RunSPReturnNumber(SP_SAVENEWNAME, GENERALLEDGERENTRYTYPEIDPARAM, ref parameters, ref conn, ref trans);

                this.messageNumber = 0;
                this.messageText = string.Format("GeneralLedgerEntryType Record: {0} was inserted successfully.", this.generalLedgerEntryTypeID);
                this.messageCode = "Business.Accounting.GeneralLedgerEntryType.SaveNew.GeneralLedgerEntryTypeInsertSuccessful";
                this.messageParams.Add( "#m#GeneralLedgerEntryTypeId#m#", this.generalLedgerEntryTypeID );
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
            finally
            {
                dataAccess = null;
                parameters = null;
            }
        }

        #endregion

        #region IsValid...() methods

        /// <summary>
        /// Checks code, name and description in that order and stops at the first failure, so the
        /// message fields describe only the first bad field. Each check trims its field in place,
        /// so validation also changes the values that are later saved and read back through the
        /// properties.
        /// </summary>
        protected virtual bool IsValidForSave()
        {
            string message = "";
            try
            {
                message = "Validating Code.";
                if (!IsValidCode())
                {
                    return false;
                }
                message = "Validating Name.";
                if (!IsValidName())
                {
                    return false;
                }
                message = "Validating Description.";
                if (!IsValidDescription())
                {
                    return false;
                }
                return true;
            }
            catch(Exception e)
            {
                throw new VaultException(e, "", message);
            }
        }

        /// <summary>
        /// An insert needs no ID, so only the field checks apply.
        /// </summary>
        protected virtual bool IsValidForSaveNew()
        {
            string message = "";
            try
            {
            message = "Validating GeneralLedgerEntryType object for save.";
            return this.IsValidForSave();
            }
            catch(Exception e)
            {
                throw new VaultException(e, "", message);
            }
        }

        /// <summary>
        /// An update also requires a nonzero ID, checked before the fields; with ID 0 the fields
        /// are not examined at all.
        /// </summary>
        protected virtual bool IsValidForSaveExisting()
        {
            string message = "";
            try
            {

                message = "Validating GeneralLedgerEntryTypeID.";
                if (!IsValidGeneralLedgerEntryTypeID())
                {
                    return false;
                }
                message = "Validating GeneralLedgerEntryType object for save.";
                if (!IsValidForSave())
                {
                    return false;
                }
                return true;
            }
            catch(Exception e)
            {
                throw new VaultException(e, "", message);
            }
        }

        /// <summary>
        /// Rejects only zero, so negative IDs pass. Load calls this as a branch test, so its
        /// message fields are also set when Load falls through to a code lookup.
        /// </summary>
        protected virtual bool IsValidGeneralLedgerEntryTypeID()
        {
            string message = "";
            try
            {
                message = "Checking GeneralLedgerEntryTypeID";
                if (this.generalLedgerEntryTypeID.Equals(0))
                {
                    this.messageNumber = 100;
                    this.messageText = "GeneralLedgerEntryTypeID not specified.";
                    this.messageCode = "Business.Accounting.GeneralLedgerEntryType.IsValidGeneralLedgerEntryTypeID.GeneralLedgerEntryTypeIdNotSpecified";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", message);
            }
        }

        /// <summary>
        /// Turns null into an empty string and trims before measuring, so '  AB  ' is stored back
        /// as 'AB' and passes, while a code of only spaces becomes empty and fails as not
        /// specified. A nonblank code longer than the 24 limit checked by IsValidVarChar fails as
        /// too long.
        /// </summary>
        protected virtual bool IsValidCode()
        {
            string message = "";
            try
            {
                message = "Checking Code";
                if (this.code == null)
                {
                    this.code = "";
                }
                this.code = this.code.Trim();
                if (this.code.Length == 0)
                {
                    this.messageNumber = 100;
                    this.messageText = "Code not specified.";
                    this.messageCode = "Business.Accounting.GeneralLedgerEntryType.IsValidCode.CodeNotSpecified";
                    return false;
                }
                if (!SqlAccessor.IsValidVarChar(this.code, 24))
                {
                    this.messageNumber = 100;
                    this.messageText = "Code is too long.";
                    this.messageCode = "Business.Accounting.GeneralLedgerEntryType.IsValidCode.CodeTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", message);
            }
        }
        
        /// <summary>
        /// Same pattern as IsValidCode with a limit of 50: null becomes empty, the value is trimmed
        /// in place, and an empty result fails as not specified.
        /// </summary>
        protected virtual bool IsValidName()
        {
            string message = "";
            try
            {
                message = "Checking Name";
                if (this.name == null)
                {
                    this.name = "";
                }
                this.name = this.name.Trim();
                if (this.name.Length == 0)
                {
                    this.messageNumber = 100;
                    this.messageText = "Name not specified.";
                    this.messageCode = "Business.Accounting.GeneralLedgerEntryType.IsValidName.NameNotSpecified";
                    return false;
                }
                if (!SqlAccessor.IsValidVarChar(this.name, 50))
                {
                    this.messageNumber = 100;
                    this.messageText = "Name is too long.";
                    this.messageCode = "Business.Accounting.GeneralLedgerEntryType.IsValidName.NameTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", message);
            }
        }

        /// <summary>
        /// Description is optional: unlike Code and Name, an empty value passes and only the 255
        /// limit is checked; an empty result is later sent as NULL by BuildParametersSave.
        /// </summary>
        protected virtual bool IsValidDescription()
        {
            string message = "";
            try
            {
                message = "Checking Description";
                if (this.description == null)
                {
                    this.description = "";
                }
                this.description = this.description.Trim();
                if (!SqlAccessor.IsValidVarChar(this.description, 255))
                {
                    this.messageNumber = 100;
                    this.messageText = "Description is too long.";
                    this.messageCode = "Business.Accounting.GeneralLedgerEntryType.IsValidDescription.DescriptionTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", message);
            }
        }
        #endregion

        #region SetValues methods

        /// <summary>
        /// Copies one row from a DataRowView into the fields after clearing the message state, so a
        /// freshly filled object carries no earlier messages. Values are read by the column-name
        /// constants through SqlAccessor helpers, and messagePoint names the column being read if
        /// one fails.
        /// </summary>
        public virtual void SetValues(DataRowView row)
        {
            string messagePoint = "";
            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                messagePoint = "Getting GeneralLedgerEntryTypeID from the dataset.";
                generalLedgerEntryTypeID = SqlAccessor.GetIntValue(row,  GENERALLEDGERENTRYTYPEIDFIELD);
                messagePoint = "Getting Code from the dataset.";
                code = SqlAccessor.GetStringValue(row, CODEFIELD);
                messagePoint = "Getting Name from the dataset.";
                name = SqlAccessor.GetStringValue(row, NAMEFIELD);
                messagePoint = "Getting Description from the dataset.";
                description = SqlAccessor.GetStringValue(row, DESCRFIELD);
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }

       /// <summary>
       /// Reads the reader's current row, so the caller has to advance it with Read first, as Load
       /// does; the message state is cleared the same way as in the DataRowView overload.
       /// </summary>
       public virtual void SetValues(SqlDataReader reader)
        {
            string messagePoint = "";
            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                messagePoint = "Getting GeneralLedgerEntryTypeID from the datareader.";
                generalLedgerEntryTypeID = SqlAccessor.GetIntValue(reader,  GENERALLEDGERENTRYTYPEIDFIELD);
                messagePoint = "Getting Code from the datareader.";
                code = SqlAccessor.GetStringValue(reader, CODEFIELD);
                messagePoint = "Getting Name from the datareader.";
                name = SqlAccessor.GetStringValue(reader, NAMEFIELD);
                messagePoint = "Getting Description from the datareader.";
                description = SqlAccessor.GetStringValue(reader, DESCRFIELD);
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }
        #endregion

        #region Load methods

        /// <summary>
        /// Sets the ID and blanks the code before calling Load(), so the lookup goes by ID. With ID
        /// 0 the blank code makes Load() return without querying, leaving messageNumber 100 and the
        /// 'Code not specified.' text from the last check.
        /// </summary>
        public virtual void Load(int generalLedgerEntryTypeID)
        {
            string messagePoint = "";
            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                messagePoint = string.Format("Loading for GeneralLedgerEntryTypeID: {0}", generalLedgerEntryTypeID);
                this.generalLedgerEntryTypeID = generalLedgerEntryTypeID;
                code = "";
                Load();
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }

        /// <summary>
        /// Chooses the lookup from the current fields: a nonzero ID wins, otherwise a nonblank
        /// code, otherwise it returns without querying. Only the first row read is used. A found
        /// row passes through SetValues, which clears any message left by the ID check during a
        /// code lookup. A miss sets messageNumber 1000 with both the ID and the code, so callers
        /// detect not-found through messageNumber rather than an exception.
        /// </summary>
        public virtual void Load()
        {
            string messagePoint = "";
            SqlAccessor dataAccess = null;
            ArrayList parameters = null;
            SqlDataReader reader = null;

            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                messagePoint = "Creating instances of objects";
                dataAccess = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();

                messagePoint = "Loading GeneralLedgerEntryType record.";
                if(IsValidGeneralLedgerEntryTypeID())
                {
                    messagePoint = "Adding parameters for Load by GeneralLedgerEntryTypeID.";

                    parameters.Add(
                        new Parameter(GENERALLEDGERENTRYTYPEIDPARAM, DataTypes.Int, ParamDirections.Input, generalLedgerEntryTypeID, 4)
                        );

                    messagePoint = string.Format("running stored procedure {0}", SP_GETBYIDNAME);
                    reader = dataAccess.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
                }
                else if(IsValidCode())
                {
                    // IsValidCode has already trimmed the code in place, so the trimmed value is
                    // what the procedure receives.
                    messagePoint = "Adding Code parameter";
                    parameters.Add(
                        new Parameter(CODEPARAM, DataTypes.VarChar, ParamDirections.Input, code, 24)
                        );

                    messagePoint = string.Format("running stored procedure {0}", SP_GETBYCODENAME);
                    reader = dataAccess.RunSPReturnDataReader(SP_GETBYCODENAME, ref parameters);
                }
                else
                {
                    return;
                }

                if(reader.Read())
                {
                    this.SetValues(reader);
                    this.messageNumber = 0;
                }
                else
                {
                    // The not-found text includes both keys; after a code lookup the ID shown is
                    // 0.
                    this.messageText = string.Format("GeneralLedgerEntryType '{0}' '{1}' not found.", this.generalLedgerEntryTypeID, this.code);
                    this.messageNumber = 1000;
                    this.messageCode = "Business.Accounting.GeneralLedgerEntryType.Load.GeneralLedgerEntryTypeNotFound";
                    this.messageParams.Add( "#m#GeneralLedgerEntryTypeId#m#", this.generalLedgerEntryTypeID );
                    this.messageParams.Add( "#m#GeneralLedgerEntryTypeCode#m#", this.code );
                }
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
            finally
            {
                dataAccess = null;
                parameters = null;
                // The reader is null when neither key was usable, so it is closed only if a query
                // ran; closing it in finally also covers an exception thrown by SetValues.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// Sets the code and zeroes the ID so Load() takes the code branch even if the object held
        /// an ID before.
        /// </summary>
        public virtual void Load(string code)
        {
            string messagePoint = "";
            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                messagePoint = string.Format("Loading for code: {0}", code);
                this.code = code;
                generalLedgerEntryTypeID = 0;
                Load();
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }
        #endregion

        #region Save methods

        /// <summary>
        /// Clears the message state, then updates when Loaded and inserts otherwise. A save
        /// rejected by validation returns normally, so callers read messageNumber to tell the
        /// outcome: 0 after success, 100 after a failed check.
        /// </summary>
        public virtual void Save()
        {
            string messagePoint = "";
            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

            if(this.Loaded)
            {
                messagePoint = string.Format("Saving existing GeneralLedgerEntryType: {0}", this.generalLedgerEntryTypeID);
                SaveExisting();
            }else{
                messagePoint = "Saving new GeneralLedgerEntryType record";
                SaveNew();
            }
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }

        /// <summary>
        /// Transactional form of Save; passes the caller's connection and transaction on to
        /// SaveExisting or SaveNew, neither of which commits, so the commit or rollback stays with
        /// the caller.
        /// </summary>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string messagePoint = "";
            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

            if(this.Loaded)
            {
                messagePoint = string.Format("Saving existing GeneralLedgerEntryType: {0}", this.generalLedgerEntryTypeID);
                SaveExisting(ref conn, ref trans);
            }else{
                messagePoint = "Saving new GeneralLedgerEntryType record";
                SaveNew(ref conn, ref trans);
            }
            }
            catch(VaultException e)
            {
                e.Handle(e);
                throw e;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", messagePoint);
            }
        }
        #endregion
    }
}
