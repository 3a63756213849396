using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business
{
    /// <summary>
    /// Contains the role/account history type association information.
    /// </summary>
    public class RoleAccountHistoryTypeAssociation : Toolkit.VaultAssociationBase
    {

        #region Database and parameter constant names/values.
       
        /// <summary>
        /// Database field name for the Role ID.
        /// </summary>
        protected override string FIRSTIDFIELD
        {
            // RoleId reads and writes firstId, so the role key fills the slot the base class
            // defines as its first id. The account history type key fills the second.
            get { return "RoleID"; }
        }

        /// <summary>
        /// Database field name for the Account History Type ID.
        /// </summary>
        protected override string SECONDIDFIELD
        {
            get { return "AccountHistoryTypeID"; }
        }

        /// <summary>
        /// Database field name for the association ID.
        /// </summary>
        protected override string ASSOCIATIONIDFIELD
        {
            get { return "AssociationID"; }
        }

        /// <summary>
        /// Database field name for the followup show flag.
        /// </summary>
        protected virtual string FOLLOWUPSHOWFLFIELD
        {
            // These five column names are looked up by name in both SetValues overloads, so each
            // must exist in every result set or row loaded into this class.
            get { return "FollowUpShowFL"; }
        }

        /// <summary>
        /// Database field name for the followupeventselectfl.
        /// </summary>
        protected virtual string FOLLOWUPEVENTSELECTFLFIELD
        {
            get { return "FollowUpEventSelectFl"; }
        }

        /// <summary>
        /// Database field name for the dispositionselectfl.
        /// </summary>
        protected virtual string DISPOSITIONSELECTFLFIELD
        {
            get { return "DispositionSelectFl"; }
        }

        /// <summary>
        /// Database field name for the accounthistoryshowfl.
        /// </summary>
        protected virtual string ACCOUNTHISTORYSHOWFLFIELD
        {
            get { return "AccountHistoryShowFl"; }
        }

        /// <summary>
        /// Database field name for the adjustmentselectfl.
        /// </summary>
        protected virtual string ADJUSTMENTSELECTFLFIELD
        {
            get { return "AdjustmentSelectFl"; }
        }

        /// <summary>
        /// Key parameter names given to the base class. The five flag parameters below are appended
        /// after whatever the base adds to the same list.
        /// </summary>
        protected override string FIRSTIDPARAM
        {
            get { return "@RoleID"; }
        }

        protected override string SECONDIDPARAM
        {
            get { return "@AccountHistoryTypeID"; }
        }

        protected override string ASSOCIATIONIDPARAMETER
        {
            get { return "@AssociationID"; }
        }

        /// <summary>
        /// Parameter name for the followupshowfl.
        /// </summary>
        protected virtual string FOLLOWUPSHOWFLPARAM
        {
            // Both save builders add the flag parameters under these names, so both stored
            // procedures must declare all five under the same names.
            get { return "@FollowUpShowFL"; }
        }

        /// <summary>
        /// Parameter name for the followupeventselectfl.
        /// </summary>
        protected virtual string FOLLOWUPEVENTSELECTFLPARAM
        {
            get { return "@FollowUpEventSelectFl"; }
        }

        /// <summary>
        /// Parameter name for the dispositionselectfl.
        /// </summary>
        protected virtual string DISPOSITIONSELECTFLPARAM
        {
            get { return "@DispositionSelectFl"; }
        }

        /// <summary>
        /// Parameter name for the accounthistoryshowfl.
        /// </summary>
        protected virtual string ACCOUNTHISTORYSHOWFLPARAM
        {
            get { return "@AccountHistoryShowFl"; }
        }

        /// <summary>
        /// Parameter name for the adjustmentselectfl.
        /// </summary>
        protected virtual string ADJUSTMENTSELECTFLPARAM
        {
            get { return "@AdjustmentSelectFl"; }
        }

        /// <summary>
        /// Name of the stored proc to use to save an existing record.
        /// </summary>
        protected override string SP_SAVEEXISTINGNAME
        {
            get { return "SaveExistingAccountHistoryTypeRoleAssociation"; }
        }

        /// <summary>
        /// Name of the stored proc to use to save a new record.
        /// </summary>
        protected override string SP_SAVENEWNAME
        {
            get { return "SaveNewAccountHistoryTypeRoleAssociation"; }
        }

        /// <summary>
        /// Name of the stored proc to use to delete a record.
        /// </summary>
        protected override string SP_DELETENAME
        {
            get { return ""; }
        }

        #endregion

        /// <summary>
        /// Variable containing the follow up show flag
        /// </summary>
        protected bool followUpShowFlag = false;

        /// <summary>
        /// Variable containing the account history show flag
        /// </summary>
        protected bool accountHistoryShowFlag = false;

        /// <summary>
        /// Variable containing the disposition select flag
        /// </summary>
        protected bool dispositionSelectFlag = false;

        /// <summary>
        /// Variable containing the adjustment select flag
        /// </summary>
        protected bool adjustmentSelectFlag = false;

        /// <summary>
        /// Variable containing the follow up event select flag
        /// </summary>
        protected bool followUpEventSelectFlag = false;

        /// <summary>
        /// Property defined to access the role ID
        /// </summary>
        public virtual int RoleId
        {
            // Maps straight onto the base class's firstId, so setting either one changes the
            // other.
            get { return firstId; }
            set { firstId = value; }
        }

        /// <summary>
        /// Property defined to access the role history type id
        /// </summary>
        public virtual int AccountHistoryTypeId
        {
            // Maps straight onto the base class's secondId, in the same way RoleId maps onto
            // firstId.
            get { return secondId; }
            set { secondId = value; }
        }

        /// <summary>
        /// Property defined to access the follow up show flag
        /// </summary>
        public virtual bool FollowUpShowFlag
        {
            // The flags start false and change only in memory. They reach the database only
            // through the save parameters built below, and either SetValues overwrites them.
            get { return followUpShowFlag; }
            set { followUpShowFlag = value; }
        }

        /// <summary>
        /// Property defined to access the account history show flag
        /// </summary>
        public virtual bool AccountHistoryShowFlag
        {
            get { return accountHistoryShowFlag; }
            set { accountHistoryShowFlag = value; }
        }

        /// <summary>
        /// Property defined to access the disposition select flag
        /// </summary>
        public virtual bool DispositionSelectFlag
        {
            get { return dispositionSelectFlag; }
            set { dispositionSelectFlag = value; }
        }

        /// <summary>
        /// Property defined to access the adjustment select flag flag
        /// </summary>
        public virtual bool AdjustmentSelectFlag
        {
            get { return adjustmentSelectFlag; }
            set { adjustmentSelectFlag = value; }
        }

        /// <summary>
        /// Property defined to access the followup event select flag
        /// </summary>
        public virtual bool FollowUpEventSelectFlag
        {
            get { return followUpEventSelectFlag; }
            set { followUpEventSelectFlag = value; }
        }

 
        /// <summary>
        /// This has to be overridden because it is abstract in the base class.
        /// NOTE: no action here because there are no deletes for this class.
        /// </summary>
        public override void Delete()
        {
            // This always throws, and so does BuildDeleteParameters. Generic code that deletes
            // associations through the base type must not call it on this class.
            throw new System.NotSupportedException();
        }


        /// <summary>
        /// This has to be overridden because it is abstract in the base class.
        /// Sets the properties to the values in the reader passed to the method.
        /// </summary>
        /// <param name="reader">the reader to pull infromation from.</param>
        public override void SetValues(SqlDataReader reader)
        {
            // curActivity names the step in progress, so the wrapping VaultException says which
            // column failed. For example, a result set without DispositionSelectFl gives "Getting
            // dispositionselectfl from the reader".
            string curActivity = "";

            try
            {
                // get the base values
                curActivity = "Getting base values from reader.";
                // Base values are read first. If a later read fails, the ids and any flags already
                // read keep their new values while the rest keep the old ones, so the object is
                // left partly updated.
                base.SetValues(reader);

                // get the value for the followupshowfl
                curActivity = "Getting followupshowfl from the reader";
                followUpShowFlag = SqlAccessor.GetBoolValue(reader, FOLLOWUPSHOWFLFIELD);

                // get the value for the followupeventselectfl
                curActivity = "Getting followupeventselectfl from the reader";
                followUpEventSelectFlag = SqlAccessor.GetBoolValue(reader, FOLLOWUPEVENTSELECTFLFIELD);

                // get the value for the dispositionselectfl
                curActivity = "Getting dispositionselectfl from the reader";
                dispositionSelectFlag = SqlAccessor.GetBoolValue(reader, DISPOSITIONSELECTFLFIELD);

                // get the value for the accounthistoryshowfl
                curActivity = "Getting accounthistoryshowfl from the reader";
                accountHistoryShowFlag = SqlAccessor.GetBoolValue(reader, ACCOUNTHISTORYSHOWFLFIELD);

                // get the value for the adjustmentselectfl
                curActivity = "Getting adjustmentselectfl from the reader";
                adjustmentSelectFlag = SqlAccessor.GetBoolValue(reader, ADJUSTMENTSELECTFLFIELD);
            }
            catch (VaultException vEx)
            {
                // A VaultException raised inside, for example by the base class, is handled again
                // and rethrown as is rather than wrapped a second time.
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch (System.Exception ex)
            {
                // Any other exception is wrapped together with the step that was running when it
                // occurred.
                throw new VaultException(ex, "", curActivity, true, false);
            }
        }

        /// <summary>
        /// This has to be overridden because it is abstract in the base class.
        /// Sets the properties to the values in the row passed to the method.
        /// </summary>
        /// <param name="row">the row to pull infromation from.</param>
        public override void SetValues(DataRowView row)
        {
            // Mirrors the reader overload column for column, so a new flag has to be read in both
            // overloads.
            string curActivity = "";

            try
            {
                // get the base values
                curActivity = "Getting base values from dataset.";
                base.SetValues(row);

                // get the value for the followupshowfl
                curActivity = "Getting followupshowfl from the dataset";
                followUpShowFlag = SqlAccessor.GetBoolValue(row, FOLLOWUPSHOWFLFIELD);

                // get the value for the followupeventselectfl
                curActivity = "Getting followupeventselectfl from the dataset";
                followUpEventSelectFlag = SqlAccessor.GetBoolValue(row, FOLLOWUPEVENTSELECTFLFIELD);

                // get the value for the dispositionselectfl
                curActivity = "Getting dispositionselectfl from the dataset";
                dispositionSelectFlag = SqlAccessor.GetBoolValue(row, DISPOSITIONSELECTFLFIELD);

                // get the value for the accounthistoryshowfl
                curActivity = "Getting accounthistoryshowfl from the dataset";
                accountHistoryShowFlag = SqlAccessor.GetBoolValue(row, ACCOUNTHISTORYSHOWFLFIELD);

                // get the value for the adjustmentselectfl
                curActivity = "Getting adjustmentselectfl from the dataset";
                adjustmentSelectFlag = SqlAccessor.GetBoolValue(row, ADJUSTMENTSELECTFLFIELD);
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", curActivity, true, false);
            }
        }

        protected override void BuildDeleteParameters(ref ArrayList parameters)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Builds the parameters array out for a save existing sp.
        /// </summary>
        /// <param name="parameters"></param>
        protected override void BuildSaveExistingParameters(ref ArrayList parameters)
        {
            // Unlike SetValues, this method has no separate VaultException catch, so a
            // VaultException from the base builder is wrapped again in a new one.
            string curActivity = "";

            try
            {
                // add the base parameters
                curActivity = "Building base save existing parameters.";
                // The list is shared by ref. The base parameters go in first, and the flags are
                // appended after them, each as a one-byte bit input.
                base.BuildSaveExistingParameters(ref parameters);

                // add the followupshowfl parameter
                curActivity = "Adding FollowUpShowFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   FOLLOWUPSHOWFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   followUpShowFlag,
                                   1));

                // add the followupeventselectfl parameter
                curActivity = "Adding FollowUpEventSelectFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   FOLLOWUPEVENTSELECTFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   followUpEventSelectFlag,
                                   1));

                // add the dispositionselectfl parameter
                curActivity = "Adding DispositionSelectFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   DISPOSITIONSELECTFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   dispositionSelectFlag,
                                   1));

                // add the accounthistoryshowfl parameter
                curActivity = "Adding AccountHistoryShowFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   ACCOUNTHISTORYSHOWFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   accountHistoryShowFlag,
                                   1));

                // add the adjustmentselectfl parameter
                curActivity = "Adding AdjustmentSelectFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   ADJUSTMENTSELECTFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   adjustmentSelectFlag,
                                   1));
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", curActivity, true, false);
            }
        }

        /// <summary>
        /// Builds the parameters array out for a save new sp.
        /// </summary>
        /// <param name="parameters"></param>
        protected override void BuildSaveNewParameters(ref ArrayList parameters)
        {
            // Builds the same five flag parameters as the save-existing builder. Adding a flag
            // therefore means changing the field names, the parameter names, both SetValues
            // overloads and both builders.
            string curActivity = "";

            try
            {
                // add the base parameters
                curActivity = "Building base save new parameters.";
                base.BuildSaveNewParameters(ref parameters);

                // add the followupshowfl parameter
                curActivity = "Adding FollowUpShowFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   FOLLOWUPSHOWFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   followUpShowFlag,
                                   1));

                // add the followupeventselectfl parameter
                curActivity = "Adding FollowUpEventSelectF parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   FOLLOWUPEVENTSELECTFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   followUpEventSelectFlag,
                                   1));

                // add the dispositionselectfl parameter
                curActivity = "Adding DispositionSelectFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   DISPOSITIONSELECTFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   dispositionSelectFlag,
                                   1));

                // add the accounthistoryshowfl parameter
                curActivity = "Adding AccountHistoryShowFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   ACCOUNTHISTORYSHOWFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   accountHistoryShowFlag,
                                   1));

                // add the adjustmentselectfl parameter
                curActivity = "Adding AdjustmentSelectFl parameter";
                parameters.Add(new SqlAccessor.Parameter(
                                   ADJUSTMENTSELECTFLPARAM,
                                   SqlAccessor.DataTypes.SQLBit,
                                   SqlAccessor.ParamDirections.Input,
                                   adjustmentSelectFlag,
                                   1));
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", curActivity, true, false);
            }
        }
    }
}
