/*
 * Holds a list of ShoppingCartItemCustomAttribute objects and fills it through a factory-made
 * filter that maps the shopping-cart-item id to a stored procedure. The constructor registers that
 * parameter and procedure on the filter. Load asks the filter for the procedure and parameters,
 * and Fill turns each reader row into an object through SetValues. Persist replaces the stored
 * attributes of each shopping cart item in the list: it loads and deletes the rows now stored,
 * then inserts every held object as new. All of these calls share one connection and transaction,
 * which are finalized at the end.
 */
using System;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using System.Collections.Generic;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    public class ShoppingCartItemCustomAttributes : VaultCollectionBase, iVaultDataCollection
    {
        #region Constants

        private const string SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAM = "@ShoppingCartItemCustomAttributeID";
        private const string SHOPPINGCARTITEMIDPARAM = "@ShoppingCartItemId";

        #region Filter Option Values

        /// <summary>
        /// Filter options for the collection
        /// </summary>
        public class FilterOptions : VaultCollectionBase.FilterOptions
        {
            public const int ShoppingCartItemId = 1;
            

            public const int LoadByShoppingCartItem = 1;


            /// <summary>
            /// This maps option numbers to display names. It starts as a clone of the base class
            /// table, so entries added here leave the base table unchanged.
            /// </summary>
            private static Hashtable names;

            static FilterOptions()
            {
                // Clone parent collection's names
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
                // Hashtable.Add throws ArgumentException if the cloned base names already hold
                // this key, which would make the type initializer fail.
                names.Add(ShoppingCartItemId, "ShoppingCartItemId");

            }
            public static Hashtable Names
            {
                get { return names; }
            }

            /// <summary>
            /// Returns an empty string for an option that has no name, instead of throwing.
            /// </summary>
            public static string GetName(int option)
            {
                if (names.ContainsKey(option))
                {
                    return (string)names[option];
                }
                else
                {
                    return "";
                }
            }
        }

        #endregion

        #endregion

        #region Fields

        protected bool loaded;

        /// <summary>
        /// The filter is created by the factory in the constructor. Load asks it for the procedure
        /// and parameters that match the options that are set.
        /// </summary>
        protected VaultFilter filter;

        #endregion

        #region Properties

        protected virtual string SP_GETBYSHOPPINGCARTITEMID { get { return "Loyaltyhq.GetShoppingCartItemCustomAttributesByShoppingCartItem"; } }

        public virtual VaultFilter Filter
        {
            get
            {
                return this.filter;
            }
        }
        public virtual int ShoppingCartItemIdFilter
        {
            get
            {
                // An absent option reads as 0, so 0 means no item filter. The setter follows the
                // same rule: 0 removes the option and any other value adds it.
                Object option = this.filter[FilterOptions.ShoppingCartItemId];

                // Account for null filters
                if (option == null)
                    return 0;
                else
                    return (int)option;
            }
            set
            {
                // if value passed in is 0, then remove the filter.
                if (value == 0)
                {
                    this.filter.Remove(FilterOptions.ShoppingCartItemId);
                }
                else
                {
                    this.filter.Add(FilterOptions.ShoppingCartItemId, value);
                }
            }
        }

        public virtual bool Loaded { get { return this.loaded; } }
        #endregion

        #region Constructors

        public ShoppingCartItemCustomAttributes()
        {
            // The order matters here, because the filter must exist before the parameter and the
            // procedure combination are registered on it.
            this.filter = Factory.CurrentFactory.CreateShoppingCartItemCustomAttributesFilter();
            BuildFilterParameters();
            BuildFilterCombinations();
        }

        #endregion

        #region Methods

        protected virtual void BuildFilterParameters()
        {
            // Binds the ShoppingCartItemId option to the Int parameter @ShoppingCartItemId with
            // size 4, so a value set on that option is sent under that name.
            filter.Parameters.Add(FilterOptions.ShoppingCartItemId, SHOPPINGCARTITEMIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
        }

        protected virtual void BuildFilterCombinations()
        {
            // Registers the by-item procedure for the ShoppingCartItemId option.
            filter.Combinations.Add(this.SP_GETBYSHOPPINGCARTITEMID, FilterOptions.ShoppingCartItemId);
        }

        /// <summary>
        ///		Adds a ShoppingCartItemCustomAttribute object to the current collection.
        /// </summary>
        /// <param name="property">the ShoppingCartItemCustomAttribute object.</param>
        public virtual int Add(ShoppingCartItemCustomAttribute property)
        {
            string description = "";
            try
            {
                description = "Adding ShoppingCartItemCustomAttribute to collection";
                // Returns the index at which the object was placed in the list.
                return List.Add(property);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", description, true, false);
            }
        }

        /// <summary>
        /// Loads and fills the collection of shopping cart item custom attributes based on the filter.
        /// </summary>
        public virtual void Load()
        {
            SqlAccessor sql = null;
            SqlDataReader reader = null;
            ArrayList parameters = null;
            string description = "";

            try
            {
                // Loaded is cleared and the list is emptied first, so a failed or stopped reload
                // never leaves old rows marked as loaded.
                this.loaded = false;
                // Clear out the messages.
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                // Clear out the collection.
                this.Clear();

                description = "Creating object instance";
                parameters = new ArrayList();

                // Get the Store Procedure and parameters from the filter as per the options selected.
                String storeProcedure = filter.GetProcedureParameters(ref parameters);
                // A filter error is copied into this collection's messages with number 1000. The
                // method then returns before any database call is made.
                if (filter.MessageNumber != 0)
                {
                    this.messageNumber = 1000;
                    this.messageText = filter.MessageText;
                    this.messageCode = filter.MessageCode;
                    this.messageParams = filter.MessageParams;
                    return;
                }

                sql = new SqlAccessor(this.ConnectionStringKey);

                description = "Getting the data reader for the current filter.";
                reader = sql.RunSPReturnDataReader(storeProcedure, ref parameters);

                description = "Fill the collection from the reader.";
                Fill(reader);
                // Exit if errors or no records.
                if (this.messageNumber != 0)
                {
                    return;
                }
                this.loaded = true;

            }
            catch (VaultException vEx)
            {
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex1)
            {
                throw new VaultException(ex1, "", description, true, false);
            }
            finally
            {
                // The reader is closed here whether the load succeeded, returned early or threw.
                if (reader != null)
                {
                    reader.Close();
                }

                reader = null;
            }
        }

        /// <summary>
        ///		Removes all the object from the collection, and removes all details from the DataStore
        /// </summary>
        public virtual void RemoveAll()
        {
            // Deletes each row one at a time outside any transaction, then empties the list. If a
            // delete throws part of the way through, earlier rows are already deleted and the list
            // is left intact.
            foreach (ShoppingCartItemCustomAttribute shoppingCartItemCustomAttribute in InnerList)
            {
                shoppingCartItemCustomAttribute.Delete();
            }
            InnerList.Clear();
        }

        public virtual void Persist()
        {
            SqlAccessor sql = null;
            SqlConnection conn = null;
            SqlTransaction trans = null;
            bool finalized = true;
            string description = "Persisting Shopping Cart Item Custom Attributes";
            List<int> shoppingCartItemIds = new List<int>();
            ShoppingCartItemCustomAttribute newItemCustomAttribute;

            // first get al the shopping cart ids and remove all the custom attributes for each id.
            foreach(Object currentItemCustomAttribute in this.InnerList)
            {
                // This loop sits outside the try, so an element of another type throws an
                // unwrapped InvalidCastException before anything reaches the database.
                newItemCustomAttribute = (ShoppingCartItemCustomAttribute)currentItemCustomAttribute;
                // Each distinct item id is kept once, so an item with several attributes is
                // cleared only once. For example, attributes on items 7, 7 and 9 give the ids 7
                // and 9.
                if (!shoppingCartItemIds.Contains(newItemCustomAttribute.ShoppingCartItemId))
                {
                    shoppingCartItemIds.Add(newItemCustomAttribute.ShoppingCartItemId);
                }
            }

            try
            {
                sql = new SqlAccessor(this.ConnectionStringKey);

                // Remove all the old custom attributes first.
                foreach (int currentShoppingCartItemId in shoppingCartItemIds)
                {
                    // A fresh collection filtered on this item id loads what is stored now. Any
                    // load message aborts the whole persist through the catch below, so
                    // FinalizeTransaction receives false.
                    ShoppingCartItemCustomAttributes itemCustomAttributes = Factory.CurrentFactory.CreateShoppingCartItemCustomAttributes();
                    itemCustomAttributes.Filter.Add(ShoppingCartItemCustomAttributes.FilterOptions.ShoppingCartItemId, currentShoppingCartItemId);
                    itemCustomAttributes.Load();
                    if (itemCustomAttributes.messageNumber != 0)
                    {
                        throw new Exception(itemCustomAttributes.messageText);
                    }

                    foreach (Object currentItemCustomAttribute in itemCustomAttributes)
                    {
                        newItemCustomAttribute = (ShoppingCartItemCustomAttribute)currentItemCustomAttribute;
                        // The shared conn and trans start as null and are passed by ref, so
                        // whatever these calls set is carried into the later saves and the
                        // finalize step.
                        newItemCustomAttribute.Delete(ref conn, ref trans);
                    }

                }

                // Now save all the custom attributes
                foreach (Object currentItemCustomAttributes in this.InnerList)
                {
                    newItemCustomAttribute = (ShoppingCartItemCustomAttribute)currentItemCustomAttributes;
                    // Zeroing the id makes Save insert, so every held object becomes a new row
                    // even if it was loaded with an id. Its id is then replaced by the one the
                    // insert returns.
                    newItemCustomAttribute.ShoppingCartItemCustomAttributeId = 0;
                    newItemCustomAttribute.Save(ref conn, ref trans);
                }
            }
            catch (VaultException vEx)
            {
                // Setting finalized to false here means FinalizeTransaction is called with false
                // for any failure in the deletes or saves.
                finalized = false;
                vEx.Handle(vEx);
                throw vEx;
            }
            catch (Exception ex1)
            {
                finalized = false;
                throw new VaultException(ex1, "", description, true, false);
            }
            finally
            {
                // Only a transaction or connection that one of the calls actually set is
                // finalized. The transaction is finalized before its connection.
                if (trans != null)
                {
                    sql.FinalizeTransaction(ref trans, finalized);
                }
                if (conn != null)
                {
                    sql.FinalizeConnection(ref conn);
                }

                trans = null;
                conn = null;
                sql = null;

            }
        }

        protected virtual void Fill(SqlDataReader reader)
        {
            string description = "";
            ShoppingCartItemCustomAttribute obj = null;

            try
            {
                // Fill the Collection.
                while (reader.Read())
                {
                    description = "Creating Reward.";
                    obj = Factory.CurrentFactory.CreateShoppingCartItemCustomAttribute();
                    description = "Setting values for new Reward.";
                    obj.SetValues(reader);

                    // SetValues resets the message to zero, so a nonzero value here stops the fill
                    // and passes the object's message on with number 1000.
                    if (obj.MessageNumber != 0)
                    {
                        this.messageNumber = 1000;
                        this.messageText = obj.MessageText;
                        this.messageCode = obj.MessageCode;
                        this.messageParams = obj.MessageParams;
                        return;
                    }

                    description = "Adding Reward to collection.";
                    Add(obj);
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
                obj = null;
            }
        }

        public virtual void Save()
        {
            // Saving the collection as a whole always throws; Persist or each item's Save writes
            // the data instead.
            throw new System.NotSupportedException();
        }

        #endregion

        public override int Compare(object x, object y)
        {
            // Comparison always throws, so any sort that uses this comparer fails.
            throw new System.NotSupportedException();
        }
    }
}
