/*
 * Maps one shopping-cart-item custom attribute row to an object and moves it to and from the
 * database through named stored procedures. SetValues copies the four columns from a DataRowView
 * or a SqlDataReader, and Load sends the id to the get procedure and passes the first row to
 * SetValues. Save inserts or updates depending on whether the id is above zero. Both save paths
 * share BuildSaveParameters, and the update path adds the id in front. Each save and delete has a
 * twin that takes a connection and transaction by ref, so many rows can share one transaction.
 * Outcomes are reported through the inherited message fields, and failures reach callers as
 * VaultException with a step description.
 */
using System;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using System.Data.SqlClient;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    /// <summary>
    /// Status goes into the messageNumber, messageText, messageCode and messageParams fields rather
    /// than into return values, so callers must read MessageNumber after Load or an update. The
    /// ConnectionStringKey passed to SqlAccessor is also used here but not declared here.
    /// </summary>
    public class ShoppingCartItemCustomAttribute : VaultObjectBase, iVaultDataObject
    {
        #region Constants

        // Table Fields

        private string SHOPPINGCARTITEMCUSTOMATTRIBUTEIDFIELD = "ShoppingCartItemCustomAttributeId";
        /// <summary>
        /// These are the column names SetValues reads from each result row; they must match the
        /// columns returned by the get and by-item procedures.
        /// </summary>
        private string SHOPPINGCARTITEMIDFIELD = "ShoppingCartItemId";
        private string REWARDCUSTOMATTRIBUTEIDFIELD = "RewardCustomAttributeId";
        private string CUSTOMATTRIBUTEVALUEFIELD = "CustomAttributevalue";

        // SP Parameters

        private string SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAMETER = "@ShoppingCartItemCustomAttributeId";
        /// <summary>
        /// These are the stored procedure parameter names. The id parameter name is also passed to
        /// RunSPReturnNumber in SaveNew, which stores the number it returns as the new id.
        /// </summary>
        private string SHOPPINGCARTITEMIDPARAMETER = "@ShoppingCartItemId";
        private string REWARDCUSTOMATTRIBUTEIDPARAMETER = "@RewardCustomAttributeId";
        private string CUSTOMATTRIBUTEVALUEPARAMETER = "@CustomAttributevalue";

        
        #endregion

        #region Fields

        /// <summary>
        /// This is the row's key. Zero or less means the row is not yet stored, which makes Save
        /// insert and Loaded report false.
        /// </summary>
        private int shoppingCartItemCustomAttributeId;
        private int shoppingCartItemId;
        private int rewardCustomAttributeId;
        private string customAttributevalue;
  
        private bool loaded = false;

        #endregion

        #region Properties

        /// <summary>
        /// The procedure names are virtual properties, so a subclass can point the same mapping and
        /// parameters at other procedures.
        /// </summary>
        protected virtual string SP_SAVEEXISTINGNAME { get { return "Loyaltyhq.SaveExistingShoppingCartItemCustomAttribute"; } }
        protected virtual string SP_SAVENEWNAME { get { return "Loyaltyhq.SaveNewShoppingCartItemCustomAttribute"; } }
        protected virtual string SP_GETBYIDNAME { get { return "Loyaltyhq.GetShoppingCartItemCustomAttribute"; } }
        protected virtual string SP_DELETE { get { return "Loyaltyhq.DeleteShoppingCartCustomAttribute"; } }
        public int ShoppingCartItemCustomAttributeId
        {
            get { return shoppingCartItemCustomAttributeId; }
            set { shoppingCartItemCustomAttributeId = value; }
        }
        public int ShoppingCartItemId
        {
            get { return shoppingCartItemId; }
            set { shoppingCartItemId = value; }
        }
        public int RewardCustomAttributeId
        {
            get { return rewardCustomAttributeId; }
            set { rewardCustomAttributeId = value; }
        }
        public string CustomAttributevalue
        {
            get { return customAttributevalue; }
            set { customAttributevalue = value; }
        } 
        public virtual bool Loaded  
        { 
            get 
            {
                // Loaded depends only on the id. For example, setting
                // ShoppingCartItemCustomAttributeId to 5 by hand makes this true before any Load
                // has run.
                if (ShoppingCartItemCustomAttributeId > 0)
                    return true;
                else
                    return false;
            } 
        }

        #endregion

        #region Methods

        /// <summary>
        /// This overload copies the row from a DataRowView. It first clears the message state, so a
        /// caller sees messageNumber 0 after a successful copy.
        /// </summary>
        public virtual void SetValues(System.Data.DataRowView row)
        {
            string description = "";

            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                // The description names the step that is reported in the wrapped exception if any
                // column read fails.
                description = "Getting the property values from the dataset";
                shoppingCartItemCustomAttributeId = SqlAccessor.GetIntValue(row, SHOPPINGCARTITEMCUSTOMATTRIBUTEIDFIELD);
                shoppingCartItemId = SqlAccessor.GetIntValue(row, SHOPPINGCARTITEMIDFIELD);
                rewardCustomAttributeId = SqlAccessor.GetIntValue(row, REWARDCUSTOMATTRIBUTEIDFIELD);
                customAttributevalue = SqlAccessor.GetStringValue(row, CUSTOMATTRIBUTEVALUEFIELD);

                this.loaded = true;
            }
            catch (VaultException vEx)
            {
                // An error already raised as a VaultException goes to Handle and is rethrown as it
                // is, so the general catch below does not wrap it again.
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped with the current step description, so callers
                // only ever receive VaultException.
                throw new VaultException(ex, "", description, true, false);
            }
        }

        /// <summary>
        /// This reader overload is used by Load and by the collection's Fill. The caller must
        /// already have called Read, because only the current row is copied.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string description = "";

            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                description = "Getting the property values from the dataset";
                shoppingCartItemCustomAttributeId = SqlAccessor.GetIntValue(reader, SHOPPINGCARTITEMCUSTOMATTRIBUTEIDFIELD);
                shoppingCartItemId = SqlAccessor.GetIntValue(reader, SHOPPINGCARTITEMIDFIELD);
                rewardCustomAttributeId = SqlAccessor.GetIntValue(reader, REWARDCUSTOMATTRIBUTEIDFIELD);
                customAttributevalue = SqlAccessor.GetStringValue(reader, CUSTOMATTRIBUTEVALUEFIELD);

                this.loaded = true;
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
        {
            string description = "";

            try
            {
                description = "Building parameters for update";
                // The id goes in first, so the update procedure receives four inputs: the id, the
                // item id, the reward attribute id and the value.
                parameters.Add(new SqlAccessor.Parameter(SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.shoppingCartItemCustomAttributeId, 4));
                BuildSaveParameters(ref parameters);
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
        {
            string description = "";

            try
            {
                description = "Building parameters for insert";
                // The insert takes only the three shared value parameters. The id is not sent,
                // because SaveNew gets it back from the procedure.
                BuildSaveParameters(ref parameters);
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        protected virtual void BuildSaveParameters(ref ArrayList parameters)
        {
            string description = "";

            try
            {
                description = "Building parameters for save";
                // The two ints are sent as Int with size 4, and the value as VarChar with length
                // 255. The same three parameters are used by both insert and update.
                parameters.Add(new SqlAccessor.Parameter(SHOPPINGCARTITEMIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.shoppingCartItemId, 4));
                parameters.Add(new SqlAccessor.Parameter(REWARDCUSTOMATTRIBUTEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardCustomAttributeId, 4));
                parameters.Add(new SqlAccessor.Parameter(CUSTOMATTRIBUTEVALUEPARAMETER, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.customAttributevalue, 255));
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        #region Save/Update

        public virtual void Save()
        {
            string description = "";

            try
            {
                description = "Saving the record";
                // An id above zero means the row exists, so it is updated; zero or a negative id
                // inserts. For example, a fresh object with id 0 goes to SaveNew and comes back
                // holding the generated id, so a second Save on it updates instead.
                if (this.shoppingCartItemCustomAttributeId > 0)
                {
                    description = "Saving existing ShoppingCartItemCustomAttribute";
                    SaveExisting();
                }
                else
                {
                    description = "Saving new ShoppingCartItemCustomAttribute";
                    SaveNew();
                }
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        /// <summary>
        /// Deletes by id alone, using its own SqlAccessor outside any transaction, and no other
        /// field is sent. The id is left unchanged afterwards, so Loaded still reports true.
        /// </summary>
        public virtual void Delete()
        {
            string description = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                description = "Deleting ShoppingCartItemCustomAttribute.";
                sql = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();
                parameters.Add(new SqlAccessor.Parameter(SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, shoppingCartItemCustomAttributeId, 4));

                sql.RunSP(this.SP_DELETE, ref parameters);

                this.messageNumber = 0;
                this.messageText = "ShoppingCartItemCustomAttribute " + this.shoppingCartItemCustomAttributeId.ToString() + " was updated successfully.";
                this.messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateSuccessful";
                this.messageParams["#m#ShoppingCartItemCustomAttributeId#m#"] = this.shoppingCartItemCustomAttributeId;
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        /// <summary>
        /// This is the same delete run with the caller's connection and transaction. Both are
        /// passed by ref, so any connection or transaction the call sets is visible to the caller.
        /// Persist relies on this to finalize all of its deletes and inserts together.
        /// </summary>
        public virtual void Delete(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string description = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                description = "Deleting ShoppingCartItemCustomAttribute.";
                sql = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();
                parameters.Add(new SqlAccessor.Parameter(SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, shoppingCartItemCustomAttributeId, 4));

                sql.RunSP(this.SP_DELETE, ref parameters, ref conn, ref trans);

                this.messageNumber = 0;
                this.messageText = "ShoppingCartItemCustomAttribute " + this.shoppingCartItemCustomAttributeId.ToString() + " was updated successfully.";
                this.messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateSuccessful";
                this.messageParams["#m#ShoppingCartItemCustomAttributeId#m#"] = this.shoppingCartItemCustomAttributeId;
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string description = "";

            try
            {
                description = "Saving the record";
                // This uses the same id test as Save, but forwards the caller's connection and
                // transaction to the transactional insert or update.
                if (this.shoppingCartItemCustomAttributeId > 0)
                {
                    description = "Saving existing ShoppingCartItemCustomAttribute";
                    SaveExisting(ref conn, ref trans);
                }
                else
                {
                    description = "Saving new ShoppingCartItemCustomAttribute";
                    SaveNew(ref conn, ref trans);
                }
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        /// <summary>
        /// Builds the insert parameters and runs the insert procedure. The number it returns under
        /// the id parameter name becomes the object's id, and a success message carrying that id is
        /// then recorded.
        /// </summary>
        protected virtual void SaveNew()
        {
            string description = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                description = "Creating instances of objects";
                sql = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                BuildSaveNewParameters(ref parameters);

                description = "Creating ShoppingCartItemCustomAttribute Record";
                // The id is zeroed before the call, so if the insert throws, the object is left
                // with id 0 and a later Save tries to insert again.
                this.shoppingCartItemCustomAttributeId = 0;
                this.shoppingCartItemCustomAttributeId = sql.RunSPReturnNumber(this.SP_SAVENEWNAME, SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAMETER, ref parameters);
                this.messageNumber = 0;
                this.messageText = "ShoppingCartItemCustomAttribute " + this.shoppingCartItemCustomAttributeId.ToString() + " was inserted successfully.";
                this.messageCode = "Business.Membership.Address.SaveNew.AddressInsertSuccessful";
                this.messageParams["#m#ShoppingCartItemCustomAttribute#m#"] = this.shoppingCartItemCustomAttributeId;
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
            finally
            {
                // This only drops the local references; nothing is closed or disposed here.
                parameters = null;
                sql = null;
            }
        }

        /// <summary>
        /// This is the insert inside the caller's transaction. Unlike SaveNew it does not zero the
        /// id first, so a failed call leaves the previous id in place.
        /// </summary>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string description = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                description = "Creating instances of objects";
                sql = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                BuildSaveNewParameters(ref parameters);

                description = "Creating ShoppingCartItemCustomAttribute Record within a transaction";
                this.shoppingCartItemCustomAttributeId = sql.RunSPReturnNumber(this.SP_SAVENEWNAME, SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAMETER, ref parameters, ref conn, ref trans);
                this.messageNumber = 0;
                this.messageText = "ShoppingCartItemCustomAttribute " + this.shoppingCartItemCustomAttributeId.ToString() + " was inserted successfully.";
                this.messageCode = "Business.Membership.Address.SaveNew.AddressInsertSuccessful";
                this.messageParams["#m#ShoppingCartItemCustomAttribuiteId#m#"] = this.shoppingCartItemCustomAttributeId;
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
            finally
            {
                parameters = null;
                sql = null;
            }
        }

        protected virtual void SaveExisting()
        {
            string description = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;
            int number = 0;

            try
            {
                description = "Creating instances of objects";
                sql = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                BuildSaveExistingParameters(ref parameters);

                description = "Updating ShoppingCartItemCustomAttribute Record";
                number = sql.RunSPReturnNumber(this.SP_SAVEEXISTINGNAME, "@RowCount", ref parameters);

                // A count of zero means no row matched the id, and this is reported with
                // messageNumber 1000 instead of an exception. For example, id 42 with no stored
                // row gives 0, so the caller must check MessageNumber to learn that nothing
                // changed.
                if (number == 0)
                {
                    this.messageNumber = 1000;
                    this.messageText = "This ShoppingCartItemCustomAttribute record was not updated.";
                    this.messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateFailed";
                }
                else
                {
                    this.messageNumber = 0;
                    this.messageText = "ShoppingCartItemCustomAttribute " + this.shoppingCartItemCustomAttributeId.ToString() + " was updated successfully.";
                    this.messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateSuccessful";
                    this.messageParams["#m#ShoppingCartItemCustomAttributeId#m#"] = this.shoppingCartItemCustomAttributeId;
                }
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
            finally
            {
                parameters = null;
                sql = null;
            }

        }

        /// <summary>
        /// This is the transactional twin of SaveExisting, with the same zero-count check and the
        /// same messages.
        /// </summary>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string description = "";
            SqlAccessor sql = null;
            ArrayList parameters = null;
            int number = 0;

            try
            {
                description = "Creating instances of objects";
                sql = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                BuildSaveExistingParameters(ref parameters);

                description = "Updating ShoppingCartItemCustomAttribute Record";
                number = sql.RunSPReturnNumber(this.SP_SAVEEXISTINGNAME, "@RowCount", ref parameters, ref conn, ref trans);

                if (number == 0)
                {
                    this.messageNumber = 1000;
                    this.messageText = "This ShoppingCartItemCustomAttribute record was not updated.";
                    this.messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateFailed";
                }
                else
                {
                    this.messageNumber = 0;
                    this.messageText = "ShoppingCartItemCustomAttribute " + this.shoppingCartItemCustomAttributeId.ToString() + " was updated successfully.";
                    this.messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateSuccessful";
                    this.messageParams["#m#ShoppingCartItemCustomAttributeId#m#"] = this.shoppingCartItemCustomAttributeId;
                }
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
            finally
            {
                parameters = null;
                sql = null;
            }

        }

        #endregion

        #region Load

        /// <summary>
        /// Loads by the id already on the object; Load(int) sets that id and then calls this
        /// method. Only the first row of the result is read.
        /// </summary>
        public virtual void Load()
        {
            string description = "";
            SqlDataReader reader = null;
            SqlAccessor sql = null;
            ArrayList parameters = null;

            try
            {
                description = "Creating instances of objects";
                sql = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                description = "Retrieving data";
                parameters.Add(new SqlAccessor.Parameter(SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.shoppingCartItemCustomAttributeId, 4));

                reader = sql.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);

                // When no row is returned, the fields are left as they were and messageNumber 1000
                // is set instead of throwing. On success, SetValues clears the messages before the
                // success message is written.
                if (reader.Read())
                {
                    this.SetValues(reader);
                    this.messageNumber = 0;
                    this.messageText = "ShoppingCartItemCustomAttribute Loaded Succesfully";
                    this.messageCode = "Business.Membership.Address.Load.AddressLoadSuccessful";
                }
                else
                {
                    this.messageNumber = 1000;
                    this.messageText = "No ShoppingCartItemCustomAttribute record was found for the id: " + this.shoppingCartItemCustomAttributeId.ToString();
                    this.messageCode = "Business.Membership.Address.Load.AddressNotFound";
                    this.messageParams["#m#ShoppingCartItemCustomAttributeId#m#"] = this.shoppingCartItemCustomAttributeId;
                }
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
            finally
            {
                parameters = null;
                sql = null;

                // The reader is opened inside the try, so it is closed here on success and on
                // failure alike.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// The id is overwritten before loading. If no row is found, the object keeps the new id
        /// with its old field values, and Loaded reports true for any positive id, so MessageNumber
        /// is the reliable check.
        /// </summary>
        public virtual void Load(int shoppingCartItemCustomAttributeId)
        {
            string description = "";

            try
            {
                description = "Loading for ShoppingCartItemCustomAttributeId: " + shoppingCartItemCustomAttributeId.ToString();
                this.shoppingCartItemCustomAttributeId = shoppingCartItemCustomAttributeId;

                this.Load();
            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }

        }

        #endregion

        #endregion
    }
}
