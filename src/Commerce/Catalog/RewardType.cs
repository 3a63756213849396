/*
 * Reads one reward type row through stored procedures, by numeric id or else by a short code,
 * copies its columns into fields, and writes those fields back with an insert or an update.
 * Outcomes travel through the message fields inherited from the base class (messageNumber,
 * messageText, messageCode, messageParams) rather than return values. Failed validation leaves a
 * message and returns quietly, while database and other errors are raised as VaultException
 * carrying a step description. Save inserts while Loaded is false and stores the returned id, so
 * the next Save updates that row. Each load and save path has an overload that runs on a
 * caller-supplied connection and transaction.
 */
#region Namespaces

using System;
using System.Collections;

using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

#endregion

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// This class is used to retrieve the reward type table.
	/// </summary>
    public class RewardType : Toolkit.VaultObjectBase, Toolkit.iVaultDataObject
    {
        #region Constants

        /// <summary>
        /// Column names read by both SetValues overloads. The step text set before each read names
        /// the field, so a failure while reading a column is reported with that name.
        /// </summary>
        private const string AWARDTYPEIDFIELD = "AwardTypeID";
        private const string AWARDTYPENAMEFIELD = "AwardTypeName";
        private const string ORDERSTATUSCODEFIELD = "OrderStatusCode";
        private const string REISSUECOUNTFIELD = "ReissueCount";
        private const string REISSUEDAYSFIELD = "ReissueDays";
        private const string CODEFIELD = "Code";

        #endregion

        #region Members
        /// <summary>
        /// Identifies the type of reward.
        /// </summary>
        protected int rewardTypeId = 0;

        /// <summary>
        /// Name of the reward type.
        /// </summary>
        protected string rewardTypeName = "";

        /// <summary>
        /// Order status code to be loaded with newly created orders.
        /// </summary>
        protected string orderStatusCode = "";

        /// <summary>
        /// Maximum number of reissues allowed.
        /// </summary>
        protected int reissueCount = 0;

        /// <summary>
        /// Reissue period in days.
        /// </summary>
        protected int reissueDays = 0;

        /// <summary>
        /// Code for storing unique values for this item.
        /// </summary>
        protected string code = "";

        #endregion

        #region Construction
        /// <summary>
        /// Default Constructor
        /// </summary>
        public RewardType()
            : base()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// The stored procedure names are virtual properties. A subclass that overrides one sends
        /// Load, SaveNew or SaveExisting to another procedure without changing those methods. This
        /// one is run by both SaveExisting overloads.
        /// </summary>
        protected virtual string SP_SAVEEXISTINGNAME
        {
            get { return "SaveExistingAwardType"; }
        }

        protected virtual string SP_SAVENEWNAME
        {
            get { return "SaveNewAwardType"; }
        }

        protected virtual string SP_GETBYIDNAME
        {
            get { return "GetAwardType"; }
        }

        protected virtual string SP_GETBYCODENAME
        {
            get { return "GetAwardTypeByCode"; }
        }

        /// <summary>
        /// Reads and writes the same field as RewardTypeId, so setting either one changes the key
        /// that Load and Save use.
        /// </summary>
        [Obsolete("Please use the RewardTypeId property.")]
        public virtual int AwardTypeId
        {
            get { return rewardTypeId; }
            set { rewardTypeId = value; }
        }

        /// <summary>
        /// A nonzero value makes Load look up by id and ignore Code. A value above zero makes Save
        /// update rather than insert.
        /// </summary>
        public virtual int RewardTypeId
        {
            get { return rewardTypeId; }
            set { rewardTypeId = value; }
        }

        public virtual string RewardTypeName
        {
            get { return rewardTypeName; }
            set { rewardTypeName = value; }
        }

        /// <summary>
        /// Both accessors throw NotImplementedException. The status value is held in
        /// OrderStatusCode.
        /// </summary>
        [Obsolete("Please use the OrderStatusCode property.")]
        public virtual int OrderStatusId
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Optional. Null or blank passes validation and is written as DBNull. Any other value is
        /// limited to 24 characters by IsValidOrderStatusCode.
        /// </summary>
        public virtual string OrderStatusCode
        {
            get { return orderStatusCode; }
            set { orderStatusCode = value; }
        }

        /// <summary>
        /// Both accessors throw NotImplementedException, and no column or parameter in this class
        /// maps to this value.
        /// </summary>
        [Obsolete("This property has been deprecated because this field was removed from the database. The SetValues method and supporting stored procedures have also been changed.")]
        public virtual int ReissueShippingMethodId
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Must be zero or more for a save to run. IsValidReissueCount rejects negatives.
        /// </summary>
        public virtual int ReissueCount
        {
            get { return reissueCount; }
            set { reissueCount = value; }
        }

        /// <summary>
        /// Follows the same rule as ReissueCount: zero is accepted and a negative value blocks the
        /// save.
        /// </summary>
        public virtual int ReissueDays
        {
            get { return reissueDays; }
            set { reissueDays = value; }
        }


        /// <summary>
        /// Alternate key. Load falls back to it when the id is zero, and a save requires it to be
        /// nonblank and to pass the 24-character check.
        /// </summary>
        public virtual string Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// The only switch between insert and update in Save. Example: a new object with id 0
        /// reports false, so Save inserts. Once SaveNew stores a returned id of 12, it reports true
        /// and the next Save updates row 12. A negative id also reports false.
        /// </summary>
        public virtual bool Loaded
        {
            get { return rewardTypeId > 0; }
        }
        #endregion

        #region Methods

        #region Data CRUD
        /// <summary>
        /// Loads the RewardType based on a RewardTypeID
        /// </summary>
        public virtual void Load()
        {
            // Clears the message fields, then picks a lookup: by id when rewardTypeId is nonzero,
            // otherwise by code when Code is valid, otherwise it returns without reading anything.
            // A miss does not throw, so callers check messageNumber. It is 0 after a row is found,
            // 1000 when no row comes back, or the 100 left by IsValidCode when neither key can be
            // used. The step string records the current stage for the wrapping VaultException.
            string step = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            SqlDataReader reader = null;

            // Reset first so that a message from an earlier call is not taken for this call's
            // outcome.
            messageNumber = 0;
            messageText = "";
            messageCode = "";
            messageParams.Clear();

            try
            {
                step = "Creating instances of objects";
                sql = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();

                // The id lookup wins whenever rewardTypeId is nonzero, even when Code is also set.
                // When the id is zero, this check still writes its message-100 text. That text is
                // later replaced by SetValues on success, by the not-found message, or by
                // IsValidCode's own message.
                if (IsValidRewardTypeId())
                {
                    step = "Adding parameters";
                    // Size 4 matches a SQL int.
                    parameters.Add(new SqlAccessor.Parameter("@AwardTypeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardTypeId, 4));

                    step = "Retrieving data";
                    reader = sql.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
                }
                else if (IsValidCode())
                {
                    // The 24-character size matches the limit that IsValidCode checks before this
                    // branch is reached.
                    step = "Adding parameters";
                    parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.code, 24));

                    step = "Retrieving data";
                    reader = sql.RunSPReturnDataReader(SP_GETBYCODENAME, ref parameters);
                }
                else
                {
                    // Not valid either way
                    return;
                }


                // Only the first row is read, and any further rows the procedure returns are
                // ignored.
                if (reader.Read())
                {
                    // SetValues overwrites every field with the stored values, including
                    // rewardTypeId and code, and resets messageNumber to 0.
                    SetValues(reader);
                }
                else
                {
                    // 1000 marks a lookup that ran but matched nothing. The fields keep the values
                    // they had before the call, including the key that was searched.
                    messageNumber = 1000;
                    messageText = "No records were found.";
                    messageCode = "Business.Commerce.Catalog.RewardType.Load.RewardTypeNotFound";
                }

            }
            catch (Toolkit.VaultException ex)
            {
                // A VaultException is handed to its own Handle method and rethrown rather than
                // wrapped a second time.
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped with the step text, so the error shows which
                // stage of the load failed.
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
            finally
            {
                sql = null;
                parameters = null;

                // The reader is still null when the key checks returned early or when running the
                // procedure threw. Otherwise it is closed here on every exit path, including after
                // an exception. The sql and parameters references are only dropped.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// Loads the RewardType based on the specified RewardTypeID.
        /// </summary>
        /// <param name="rewardTypeId">Unique database key.</param>
        public virtual void Load(int rewardTypeId)
        {
            string step = "";

            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                // The step text includes the requested id, so a wrapped error names the id that
                // was being loaded.
                step = "Loading reward type: " + rewardTypeId.ToString();

                // Load record with specified id
                this.rewardTypeId = rewardTypeId;
                // Clearing the code stops Load from falling back to a leftover key. Example: after
                // loading by code "A", a call to Load(0) would otherwise search for "A" again.
                // With the code blank, it returns with the IsValidCode message.
                this.code = ""; // Clear out the alternate key

                Load();
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
        }
        /// <summary>
        /// Loads the RewardType based on the specified RewardTypeCode.
        /// </summary>
        /// <param name="code">Unique code of the reward type.</param>
        public virtual void Load(string code)
        {
            string step = "";

            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                step = "Loading reward type: " + code;

                // Load record with specified code
                this.rewardTypeId = 0; // Clear out the primary key
                // Zeroing the id first is required because Load tries the id before the code. With
                // a leftover id of 7 from an earlier load, the given code would be ignored and row
                // 7 reloaded.
                this.code = code;

                Load();
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Sets object variables from a sql data reader object
        /// </summary>
        /// <param name="reader">The sql reader object that contains the RewardType records.</param>
        public virtual void SetValues(SqlDataReader reader)
        {
            // Expects the reader to be positioned on a row already, as it is in Load after Read
            // returns true. It copies six columns into the fields, replacing the key values too,
            // and resets the message fields.
            string step = "";

            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                step = "Getting RewardTypeID from the reader";
                // A positive stored id also makes Loaded true, so a later Save on this object
                // updates this row instead of inserting.
                this.rewardTypeId = SqlAccessor.GetIntValue(reader, AWARDTYPEIDFIELD);

                step = "Getting RewardTypeName from the reader";
                this.rewardTypeName = SqlAccessor.GetStringValue(reader, AWARDTYPENAMEFIELD);

                step = "Getting OrderStatusCode from the reader";
                this.orderStatusCode = SqlAccessor.GetStringValue(reader, ORDERSTATUSCODEFIELD);

                step = "Getting ReissueCount from the reader";
                this.reissueCount = SqlAccessor.GetIntValue(reader, REISSUECOUNTFIELD);

                step = "Getting ReissueDays from the reader";
                this.reissueDays = SqlAccessor.GetIntValue(reader, REISSUEDAYSFIELD);

                step = "Getting Code from the reader";
                this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Sets object variables from a data row view object
        /// </summary>
        /// <param name="row">A datarow object that contains the RewardType records.</param>
        public virtual void SetValues(DataRowView row)
        {
            // Applies the same mapping as the reader overload to a row taken from a DataView. An
            // object can then be filled from a list that was already fetched, without another
            // query. Field order and the message reset match the reader version, and the two need
            // to change together when a column is added.
            string step = "";
            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                step = "Getting RewardTypeID from the DataSet";
                this.rewardTypeId = SqlAccessor.GetIntValue(row, AWARDTYPEIDFIELD);

                step = "Getting RewardTypeName from the DataSet";
                this.rewardTypeName = SqlAccessor.GetStringValue(row, AWARDTYPENAMEFIELD);

                step = "Getting OrderStatusCode from the DataSet";
                this.orderStatusCode = SqlAccessor.GetStringValue(row, ORDERSTATUSCODEFIELD);

                step = "Getting ReissueCount from the DataSet";
                this.reissueCount = SqlAccessor.GetIntValue(row, REISSUECOUNTFIELD);

                step = "Getting ReissueDays from the DataSet";
                this.reissueDays = SqlAccessor.GetIntValue(row, REISSUEDAYSFIELD);

                step = "Getting Code from the DataSet";
                this.code = SqlAccessor.GetStringValue(row, CODEFIELD);
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Saves a RewardType object. Will create a new record if Loaded is false, otherwise will update the existing record.
        /// </summary>
        public virtual void Save()
        {
            // Chooses insert or update from Loaded alone. Neither branch throws on failed
            // validation. The helper leaves the failing rule's message in messageNumber,
            // messageText and messageCode and returns, so callers must check messageNumber, which
            // is 0 after a successful write.
            string step = "";
            try
            {
                // The reset also empties messageParams, which the save helpers add the id to on
                // success.
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                if (!Loaded)
                {
                    step = "Calling RewardType.SaveNew";
                    SaveNew();
                }
                else
                {
                    step = "Calling RewardType.SaveExisting";
                    SaveExisting();
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }
        /// <summary>
        /// Saves a RewardType object. Will create a new record if Loaded is false, otherwise will update the existing record.
        /// </summary>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            // Makes the same choice as Save, but both paths run their procedure on the caller's
            // connection and transaction, passed by reference. No commit or rollback happens in
            // this class, so that decision stays with the caller.
            string step = "";
            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                if (!Loaded)
                {
                    step = "Calling RewardType.SaveNew";
                    SaveNew(ref conn, ref trans);
                }
                else
                {
                    step = "Calling RewardType.SaveExisting";
                    SaveExisting(ref conn, ref trans);
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }
        #endregion Data CRUD

        #region Validation
        /// <summary>
        /// Validates the RewardTypeID property, for use when dealing with an existing record.
        /// </summary>
        protected virtual bool IsValidRewardTypeId()
        {
            // Only zero fails. A negative id such as -3 passes here, although Loaded reports false
            // for it. Because Load calls this first, every load by code passes through this
            // failure branch and writes its message before that message is replaced.
            string step = "";
            try
            {
                if (rewardTypeId == 0)
                {
                    messageNumber = 100;
                    messageText = "Please assign the RewardTypeId property.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidRewardTypeID.RewardTypeIDNotSpecified";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Validates the AwardTypeId property, for use when dealing with an existing record.
        /// </summary>
        [Obsolete("Please use the IsValidRewardTypeId method.")]
        protected virtual bool IsValidAwardTypeId()
        {
            // Performs the same check as IsValidRewardTypeId, and only the messageCode text
            // differs.
            string step = "";
            try
            {
                if (rewardTypeId == 0)
                {
                    messageNumber = 100;
                    messageText = "Please assign the RewardTypeId property.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidAwardTypeID.RewardTypeIDNotSpecified";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }
        /// <summary>
        /// Ensures the Code property is right.
        /// </summary>
        protected virtual bool IsValidCode()
        {
            // Checks two rules in order. First the code must have non-space content, then it must
            // pass IsValidVarChar with a limit of 24. Example: "   " fails the first rule with
            // CodeNotSpecified. A value that IsValidVarChar rejects is reported as CodeTooLong.
            // The length test uses the untrimmed value, so surrounding spaces count.
            string step = "";
            try
            {
                if (code == null || code.Trim().Length.Equals(0))
                {
                    messageNumber = 100;
                    messageText = "Please assign the Code property.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidCode.CodeNotSpecified";
                    return false;
                }

                if (!SqlAccessor.IsValidVarChar(this.code, 24))
                {
                    messageNumber = 100;
                    messageText = "The Code property exceeds the allowable length of the field.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidCode.CodeTooLong";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }
        /// <summary>
        /// Validates the AwardTypeName property.
        /// </summary>
        [Obsolete("Please use the IsValidRewardTypeName method.")]
        protected virtual bool IsValidAwardTypeName()
        {
            // Applies the same rules as IsValidRewardTypeName and differs only in messageCode.
            string step = "";
            try
            {
                if (rewardTypeName == null || rewardTypeName.Trim().Length.Equals(0))
                {
                    messageNumber = 100;
                    messageText = "Please assign the RewardTypeName property.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidAwardTypeName.RewardTypeNameNotSpecified";
                    return false;
                }

                if (!SqlAccessor.IsValidVarChar(this.rewardTypeName, 50))
                {
                    messageNumber = 100;
                    messageText = "The RewardTypeName property exceeds the allowable length of the field.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidAwardTypeName.RewardTypeNameTooLong";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Validates the RewardTypeName property.
        /// </summary>
        protected virtual bool IsValidRewardTypeName()
        {
            // The name is required, so null, empty or whitespace-only fails. The limit passed to
            // IsValidVarChar is 50, the same size BuildParametersSave gives @AwardTypeName.
            string step = "";
            try
            {
                if (rewardTypeName == null || rewardTypeName.Trim().Length.Equals(0))
                {
                    messageNumber = 100;
                    messageText = "Please assign the RewardTypeName property.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidRewardTypeName.RewardTypeNameNotSpecified";
                    return false;
                }

                if (!SqlAccessor.IsValidVarChar(this.rewardTypeName, 50))
                {
                    messageNumber = 100;
                    messageText = "The RewardTypeName property exceeds the allowable length of the field.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidRewardTypeName.RewardTypeNameTooLong";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Unlike Code, this value is optional. Null or blank returns true and sets no message, and
        /// BuildParametersSave then sends DBNull. Only a nonblank value is held to the 24 limit.
        /// </summary>
        protected virtual bool IsValidOrderStatusCode()
        {
            string step = "";
            try
            {
                if (orderStatusCode == null || orderStatusCode.Trim().Length.Equals(0))
                {
                    return true;
                }

                if (!SqlAccessor.IsValidVarChar(this.orderStatusCode, 24))
                {
                    messageNumber = 100;
                    messageText = "The OrderStatusCode property exceeds the allowable length of the field.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidOrderStatusCode.OrderStatusCodeTooLong";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Zero passes and only negatives fail. A failure sets message 100 with
        /// ReissueCountNotValid.
        /// </summary>
        protected virtual bool IsValidReissueCount()
        {
            string step = "";
            try
            {
                if (reissueCount < 0)
                {
                    messageNumber = 100;
                    messageText = "ReissueCount must be zero or positive.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidReissueCount.ReissueCountNotValid";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Applies the same rule as IsValidReissueCount, to the reissue period.
        /// </summary>
        protected virtual bool IsValidReissueDays()
        {
            string step = "";
            try
            {
                if (reissueDays < 0)
                {
                    messageNumber = 100;
                    messageText = "ReissueDays must be zero or positive.";
                    messageCode = "Business.Commerce.Catalog.RewardType.IsValidReissueDays.ReissueDaysNotValid";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }
        
        #region Save Validation
        /// <summary>
        ///  This function validates that the object is ready for saving. 
        /// </summary>
        protected virtual bool IsValidForSave()
        {
            // Runs the field rules in a fixed order and stops at the first failure, so only that
            // rule's message survives. Example: an object with a blank name and a blank code
            // reports the name error, not the code error. The id is not checked, which lets
            // SaveNew accept a new object whose id is 0.
            string step = "";
            try
            {
                step = "Validating for save.";

                if (!IsValidRewardTypeName()) return false;
                if (!IsValidCode()) return false;
                if (!IsValidReissueCount()) return false;
                if (!IsValidReissueDays()) return false;
                if (!IsValidOrderStatusCode()) return false;

                return true;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", step, true, false);
            }
        }

        /// <summary>
        /// Validates the RewardType object for save.
        /// </summary>
        protected virtual bool IsValidForSaveExisting()
        {
            // Adds the id check after the field checks. The && skips it once a field rule has
            // failed, so the field message is kept. When reached through Save, the id is already
            // above zero, because Save calls SaveExisting only when Loaded is true.
            string step = "";
            try
            {
                step = "Validating RewardType object for save";

                if (IsValidForSave()
                    && IsValidRewardTypeId()
                    ) return true;

                return false;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }

        /// <summary>
        /// Validates the RewardType object for save.
        /// </summary>
        protected virtual bool IsValidForSaveNew()
        {
            // Returns the same result as IsValidForSave. Both SaveNew overloads call
            // IsValidForSave directly, so overriding this method does not change their checks.
            string step = "";
            try
            {
                step = "Validating RewardType object for save";

                return IsValidForSave();
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "",
                    step, true, false);
            }
        }
        #endregion

        #endregion Validation

        #region Save Helper methods
        /// <summary>
        /// This function saves an existing record to the database.
        /// </summary>
        protected virtual void SaveExisting()
        {
            // Validates, builds the shared parameters plus @AwardTypeID, runs the update
            // procedure, and records a success message with the id in messageParams. When
            // validation fails, no procedure runs and the failure message remains for the caller.
            string step = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                // The accessor is created before validation, so step is still empty if creating it
                // fails.
                sql = new SqlAccessor(ConnectionStringKey);

                if (IsValidForSaveExisting())
                {
                    step = "Creating instances of objects";
                    
                    parameters = new ArrayList();

                    BuildParametersSaveExisting(ref parameters);

                    // Update database
                    step = "Updating Reward Type Record";
                    // Runs on a connection the accessor manages from ConnectionStringKey, outside
                    // any caller transaction.
                    sql.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

                    messageNumber = 0;
                    // The success text embeds the id, for example "Reward Type Record: 12 was
                    // updated successfully."
                    messageText = "Reward Type Record: " + rewardTypeId.ToString() + " was updated successfully.";
                    messageCode = "Business.Commerce.Catalog.RewardType.SaveExisting.RewardTypeUpdateSuccessful";
                    messageParams.Add("#m#RewardTypeId#m#", rewardTypeId);
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
            finally
            {
                parameters = null;
                sql = null;
            }
        }

        /// <summary>
        /// This function saves an existing record to the database.
        /// </summary>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            // Follows the same steps as the other SaveExisting overload, but the update runs on
            // the caller's connection and transaction.
            string step = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                sql = new SqlAccessor(ConnectionStringKey);

                if (IsValidForSaveExisting())
                {
                    step = "Creating instances of objects";
                    parameters = new ArrayList();

                    BuildParametersSaveExisting(ref parameters);

                    // Update database
                    step = "Updating Reward Type Record";
                    // Because the update runs inside the caller's transaction, it becomes
                    // permanent only when the caller commits.
                    sql.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                    messageNumber = 0;
                    messageText = "Reward Type Record: " + rewardTypeId.ToString() + " was updated successfully.";
                    messageCode = "Business.Commerce.Catalog.RewardType.SaveExisting.RewardTypeUpdateSuccessful";
                    messageParams.Add("#m#RewardTypeId#m#", rewardTypeId);
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
            finally
            {
                parameters = null;
                sql = null;
            }
        }

        /// <summary>
        /// Calls one of the RewardTypeSaveNew stored procedures.
        /// </summary>
        protected virtual void SaveNew()
        {
            // Validates with IsValidForSave and builds the shared parameters without an id. It
            // then runs the insert procedure and stores in rewardTypeId the number returned for
            // @AwardTypeID. With a positive result Loaded turns true, so calling Save again
            // updates the new row instead of inserting a second one.
            string step = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                if (IsValidForSave())
                {
                    step = "Creating instances of objects";
                    sql = new SqlAccessor(ConnectionStringKey);
                    parameters = new ArrayList();

                    BuildParametersSaveNew(ref parameters);

                    // Run the insert
                    step = "Creating Reward Type Record";
                    // Example: if the procedure returns 15, rewardTypeId becomes 15 and the
                    // success text reads "Reward Type Record: 15 was inserted successfully."
                    this.rewardTypeId = sql.RunSPReturnNumber(SP_SAVENEWNAME, "@AwardTypeID", ref parameters);

                    messageNumber = 0;
                    messageText = "Reward Type Record: " + rewardTypeId.ToString() + " was inserted successfully.";
                    messageCode = "Business.Commerce.Catalog.RewardType.SaveNew.RewardTypeInsertSuccessful";
                    messageParams.Add("#m#RewardTypeId#m#", rewardTypeId);
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
            finally
            {
                sql = null;
                parameters = null;
            }
        }

        /// <summary>
        /// Calls one of the RewardTypeSaveNew stored procedures.
        /// </summary>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            // Follows the same steps as the other SaveNew overload, on the caller's connection and
            // transaction. The returned id is stored on the object as soon as the procedure
            // returns, before the caller commits.
            string step = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                if (IsValidForSave())
                {
                    step = "Creating instances of objects";
                    sql = new SqlAccessor(ConnectionStringKey);
                    parameters = new ArrayList();

                    BuildParametersSaveNew(ref parameters);

                    // Run the insert
                    step = "Creating Reward Type Record";
                    rewardTypeId = sql.RunSPReturnNumber(SP_SAVENEWNAME, "@AwardTypeID", ref parameters, ref conn, ref trans);

                    messageNumber = 0;
                    messageText = "Reward Type Record: " + rewardTypeId.ToString() + " was inserted successfully.";
                    messageCode = "Business.Commerce.Catalog.RewardType.SaveNew.RewardTypeInsertSuccessful";
                    messageParams.Add("#m#RewardTypeId#m#", rewardTypeId);
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
            finally
            {
                sql = null;
                parameters = null;
            }
        }

        /// <summary>
        /// Builds the parameter list used when calling the various Save and SaveNew methods. For use with stored procs.
        /// </summary>
        /// <param name="parameters">The parameter list to build.</param>
        protected virtual void BuildParametersSave(ref ArrayList parameters)
        {
            // Appends five parameters to the list it is given: name, order status, reissue days,
            // reissue count and code. The list must already exist. Sizes line up with the
            // validation limits: 50 for the name, 24 for code and status, 4 for the ints. It does
            // no validation of its own and relies on IsValidForSave having passed.
            string step = "";
            try
            {
                // Add AwardTypeName
                step = "Building RewardTypeName parameter.";
                parameters.Add(new SqlAccessor.Parameter("@AwardTypeName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.rewardTypeName, 50));

                // Add OrderStatusCode
                step = "Building OrderStatusCode parameter.";
                // A null, empty or whitespace-only status becomes DBNull rather than a string. For
                // example "  " is stored as NULL, while a nonblank status is sent untrimmed.
                if (orderStatusCode == null || orderStatusCode.Trim().Length == 0)
                {
                    parameters.Add(new SqlAccessor.Parameter("@OrderStatusCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, System.DBNull.Value, 24));
                }
                else
                {
                    parameters.Add(new SqlAccessor.Parameter("@OrderStatusCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.orderStatusCode, 24));
                }

                // Add ReissueDays
                step = "Building ReissueDays parameter.";
                parameters.Add(new SqlAccessor.Parameter("@ReissueDays", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.reissueDays, 4));

                // Add ReissueCount
                step = "Building ReissueCount parameter.";
                parameters.Add(new SqlAccessor.Parameter("@ReissueCount", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.reissueCount, 4));

                // Add Code
                step = "Building Code parameter.";
                // The code is sent exactly as held, without trimming, under the same 24 size used
                // by Load's code lookup.
                parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.code, 24));
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
        }
        /// <summary>
        /// Builds the parameter list used when calling the SaveExisting methods. For use with stored procs.
        /// </summary>
        /// <param name="parameters">The parameter list to build.</param>
        protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
        {
            // The shared parameters come first and @AwardTypeID is appended last. A VaultException
            // thrown by BuildParametersSave is caught by the general handler below and wrapped
            // again, with an empty step.
            string step = "";
            try
            {
                // Add rest of params
                BuildParametersSave(ref parameters);

                // Add RewardTypeID
                step = "Building RewardTypeID parameter.";
                // The id is passed as an input that selects the row the update procedure changes.
                parameters.Add(new SqlAccessor.Parameter("@AwardTypeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardTypeId, 4));
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
        }
        /// <summary>
        /// Builds the parameter list used when calling the SaveNew methods. For use with stored procs.
        /// </summary>
        /// <param name="parameters">The parameter list to build.</param>
        protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
        {
            // No id parameter is added here. SaveNew instead asks RunSPReturnNumber for the value
            // of @AwardTypeID by name when it runs the insert.
            string step = "";
            try
            {
                // Add rest of params
                BuildParametersSave(ref parameters);
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "",
                    step, true, false);
            }
        }
        #endregion Save Helper methods

        #endregion
    }
}
