/*
 * Loads a filtered list of point bank account objects from a stored procedure, then offers
 * in-memory lookups and multi-key sorting over it. The constructor gets a filter from the factory,
 * registers three filter parameters and maps each accepted combination of option bits to a
 * procedure name. Load lets the filter pick the procedure and build its parameters, runs it, and
 * hands the reader to Fill, which builds one item per row through the factory. Problems that do
 * not throw are reported through the inherited message number, text, code and parameters. Loaded
 * is true only when Load finished with at least one row and no message.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class PointBankAccounts : VaultCollectionBase, iVaultDataCollection
    {
        /// <summary>
        /// Parameter names sent to the stored procedures; each is registered once in
        /// BuildFilterParameters against its filter option bit.
        /// </summary>
        private const string ACCOUNTIDPARAMETER = "@AccountID";
        private const string PRIMARYFLPARAMETER = "@PrimaryFl";
        private const string GIFTACCTIDPARAMETER = "@GiftPortalAccountID";
        /// <summary>
        /// Shared by BuildFilterParameters, BuildFilterCombinations and Load, and exposed through
        /// Filter; Load reads whatever option values it holds at call time.
        /// </summary>
        protected VaultFilter filter;
        /// <summary>
        /// Reset to false at the start of every Load and set to true only when Load ends with at
        /// least one item and no message.
        /// </summary>
        protected bool loaded;

        /// <summary>
        /// The procedure names are virtual properties so a derived collection can point the same
        /// filter combinations at other procedures; they are read when BuildFilterCombinations runs
        /// inside the constructor.
        /// </summary>
        protected virtual string SP_GETBYACCOUNTID
        {
            get { return "GetPointBankAccountListByAccountID"; }
        }

        protected virtual string SP_GETBYACCOUNTIDANDPRIMARYFL
        {
            get { return "GetPointBankAccountListByAccountIDAndPrimaryFl"; }
        }

        protected virtual string SP_GETBYGIFTPORTALACCOUNTID
        {
            get { return "GetPointBankAccountListByGiftPortalAccountID"; }
        }

        public virtual VaultFilter Filter
        {
            get { return filter; }
        }

        public bool Loaded
        {
            get { return loaded; }
        }

        /// <summary>
        /// Extends the base option set with bit values that can be OR-ed together; 1, 2 and 4 each
        /// occupy a distinct bit, so AccountID | PrimaryFl is 3 and cannot be mistaken for a single
        /// option.
        /// </summary>
        public class FilterOptions : Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions
        {
            #region Constants

            public const int AccountID = 1;
            public const int PrimaryFl = 2;
            public const int GiftPortalAccountID = 4;

            #endregion

            #region Implementation

            /// <summary>
            /// Display names keyed by option value, shared by all instances and built once by the
            /// static constructor.
            /// </summary>
            private static Hashtable names;

            static FilterOptions()
            {
                // Cloning leaves the base class's table unchanged while this copy gains the new
                // entries; Hashtable.Add throws on a duplicate key, so these option values must
                // not already be keys in the base table.
                names = (Hashtable) Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions.Names.Clone();
                names.Add(AccountID, "AccountID");
                names.Add(PrimaryFl, "PrimaryFl");
                names.Add(GiftPortalAccountID, "GiftPortalAccountID");
            }

            public static Hashtable Names
            {
                get{return names;}
            }

            /// <summary>
            /// Returns the display name for an option value, or an empty string instead of an
            /// exception when the value is not in the table.
            /// </summary>
            public static string GetName(int option)
            {
                if (names.ContainsKey(option))
                {
                    return (string) names[option];
                }
                else
                {
                    return "";
                }
            }

            #endregion
        }


        public enum SortOptions
        {
            PointBankAccountIDAsc = 1,
            PointBankAccountIDDesc = 2,
            AccountNumberAsc = 3,
            AccountNumberDesc = 4,
            ClientProductIDAsc = 5,
            ClientProductIDDesc = 6,
            ProductNumberAsc = 7,
            ProductNumberDesc = 8,
            SubClientNumberAsc = 9,
            SubClientNumberDesc = 10,
            ProductNameAsc = 11,
            ProductNameDesc = 12
        }

        /// <summary>
        /// The two build methods are virtual and are called from the constructor, so overrides in a
        /// derived class run before that class's own constructor body and cannot rely on fields set
        /// there.
        /// </summary>
        public PointBankAccounts()
        {
            filter = Factory.CurrentFactory.CreatePointBankAccountsFilter();
            BuildFilterParameters();
            BuildFilterCombinations();
        }

        /// <summary>
        /// Registers each option's SQL parameter name, type, direction and size; AccountID and
        /// GiftPortalAccountID are varchar of length 50 and PrimaryFl is a one-bit flag.
        /// </summary>
        protected virtual void BuildFilterParameters()
        {
            filter.Parameters.Add(FilterOptions.AccountID, ACCOUNTIDPARAMETER,
                                  Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.varchar,
                                  Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
                                  50);

            filter.Parameters.Add(FilterOptions.PrimaryFl, PRIMARYFLPARAMETER,
                                  Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.Bit,
                                  Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
                                  1);

            filter.Parameters.Add(FilterOptions.GiftPortalAccountID, GIFTACCTIDPARAMETER,
                                  Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.varchar,
                                  Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
                                  50);
        }

        // ReSharper disable once InconsistentNaming
        protected virtual void BuildFilterCombinations()
        {
            // Each entry ties one exact set of option bits to a procedure: AccountID alone (1)
            // selects the by-account procedure, AccountID with PrimaryFl (1 | 2 = 3) selects the
            // account-and-primary procedure, and GiftPortalAccountID alone (4) selects the gift
            // portal procedure.
            filter.Combinations.Add(SP_GETBYACCOUNTID, FilterOptions.AccountID);
            filter.Combinations.Add(SP_GETBYACCOUNTIDANDPRIMARYFL, FilterOptions.AccountID | FilterOptions.PrimaryFl);
            filter.Combinations.Add(SP_GETBYGIFTPORTALACCOUNTID, FilterOptions.GiftPortalAccountID);
        }

        /// <summary>
        /// Typed view over the inherited List; reads cast each stored item back to
        /// PointBankAccount.
        /// </summary>
        public PointBankAccount this[int pIndex]
        {
            get { return (PointBankAccount) List[pIndex]; }
            set { List[pIndex] = value; }
        }

        public virtual int Add(PointBankAccount pointBankAccount)
        {
            return List.Add(pointBankAccount);
        }

        /// <summary>
        /// Linear scan of the current items. The result is a new collection from the factory that
        /// holds every item whose ClientProductID equals the argument, and it is empty, not null,
        /// when none match.
        /// </summary>
        public PointBankAccounts GetPointBankAccountsByClientProductID(int clientProductID)
        {
            PointBankAccounts pointBankAccounts = Factory.CurrentFactory.CreatePointBankAccounts();

            foreach (PointBankAccount pointBankAccount in InnerList)
            {
                if (pointBankAccount.ClientProductID == clientProductID)
                {
                    pointBankAccounts.Add(pointBankAccount);
                }
            }

            return pointBankAccounts;
        }

        /// <summary>
        /// Same scan keyed on PrimaryFl, so calling it with true and then with false splits the
        /// loaded items into two collections that together hold every item.
        /// </summary>
        public PointBankAccounts GetPointBankAccountsByPrimaryFl(bool primaryFl)
        {
            PointBankAccounts pointBankAccounts = Factory.CurrentFactory.CreatePointBankAccounts();

            foreach (PointBankAccount pointBankAccount in InnerList)
            {
                if (pointBankAccount.PrimaryFl == primaryFl)
                {
                    pointBankAccounts.Add(pointBankAccount);
                }
            }

            return pointBankAccounts;
        }


        // ReSharper disable once InconsistentNaming
        public virtual PointBankAccount GetPointBankAccountByID(int pointBankAccountID)
        {
            // Returns the first item with a matching ID in list order, or null when nothing
            // matches, so callers must check for null.
            foreach (PointBankAccount pointBankAccount in InnerList)
            {
                if (pointBankAccount.PointBankAccountID == pointBankAccountID)
                {
                    return pointBankAccount;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the selected stored procedure and replaces the collection's contents with its rows.
        /// A filter error or a failing row returns early with message number 1000, and an empty row
        /// set returns with 1010. None of these throws and each leaves Loaded false, so callers
        /// must check MessageNumber as well as catch VaultException.
        /// </summary>
        public virtual void Load()
        {
            SqlAccessor accessor = null;
            SqlDataReader reader = null;
            ArrayList parameters = null;
            string methodName = "";

            try
            {
                loaded = false;

                // Sets the message values to empty/no message to default the system
                // before performing the business logic.
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                // Clearing before the query means a failed or empty load never leaves items from
                // an earlier load behind.
                Clear();

                // Create parameter list
                // Keep track of which method during the same transaction in case of error.
                methodName = "Creating object instance";
                parameters = new ArrayList();

                // Set up the stored procedure parameters based off the user defined fields
                // to produce a stored procedure which contains the filter(s) the user 
                // might of specified prior to the instantiation of this business object. 
                // If no filters were set then it will produce a stored procedure the will
                // return all the data.
                string procedureParameters = filter.GetProcedureParameters(ref parameters);

                // A filter that reports a problem through its own message number stops the load
                // before any connection is opened; its message details are copied and the number
                // is set to 1000.
                if (filter.MessageNumber != 0)
                {
                    messageNumber = 1000;
                    messageText = filter.MessageText;
                    messageCode = filter.MessageCode;
                    messageParams = filter.MessageParams;
                    return;
                }

                accessor = new SqlAccessor(ConnectionStringKey);

                methodName = "Getting the data reader for the current filter.";
                // The string the filter returned is passed as the procedure to run, together with
                // the parameter list the filter filled by reference.
                reader = accessor.RunSPReturnDataReader(procedureParameters, ref parameters);

                // Loop through the data reader and fill all the appropriate business objects.
                methodName = "Looping thru the DataReader object.";
                Fill(reader);

                // Fill sets a message when an item fails to read its row; rows added before that
                // item stay in the list, but Loaded stays false.
                if (messageNumber != 0)
                {
                    return;
                }

                methodName = "Checking the item count of the collection to determine if the collection is loaded.";

                // Zero rows is not an exception; it is reported as message 1010.
                if (List.Count == 0)
                {
                    messageNumber = 1010;
                    messageText = "No PointBankAccounts match the current selection.";
                    messageCode = "Business.Membership.PointBankAccounts.Load.PointBankAccountsNotFound";
                }
                else
                {
                    loaded = true;
                }
            }
            catch (VaultException vex)
            {
                // VaultExceptions from Fill or the accessor are handled here and rethrown as they
                // are; any other exception is wrapped with methodName, which names the last step
                // that started.
                vex.Handle(vex);
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, this, methodName);
            }
            finally
            {
                // Closing in finally releases the reader on every path, including the early
                // returns and exceptions; the reader is still null when the failure came before
                // the query ran.
                if (reader != null)
                {
                    reader.Close();
                }

                reader = null;
            }
        }

        /// <summary>
        /// Reads the reader to its end, creating one item per row through the factory and adding it
        /// once its SetValues succeeds. If an item reports a message, the collection takes that
        /// item's text, code and parameters with number 1000 and stops; that item is not added and
        /// the remaining rows are not read.
        /// </summary>
        protected virtual void Fill(SqlDataReader reader)
        {
            string methodName = "Filling PointBankAccount objects";
            PointBankAccount pointBankAccount = null;

            try
            {
                while (reader.Read())
                {
                    pointBankAccount = Factory.CurrentFactory.CreatePointBankAccount();
                    pointBankAccount.SetValues(reader);

                    if (pointBankAccount.MessageNumber != 0)
                    {
                        messageNumber = 1000;
                        messageText = pointBankAccount.MessageText;
                        messageCode = pointBankAccount.MessageCode;
                        messageParams = pointBankAccount.MessageParams;
                        return;
                    }

                    // methodName is not reset inside the loop, so after the first add any later
                    // failure, including one in Read or SetValues, is reported with this label.
                    methodName = "Adding point bank account to collection.";
                    List.Add(pointBankAccount);
                }
            }
            catch (VaultException vex)
            {
                vex.Handle(vex);
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, this, methodName);
            }
            finally
            {
                pointBankAccount = null;
            }
        }

        /// <summary>
        /// Saving is not supported for this collection; every call throws.
        /// </summary>
        public virtual void Save()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Marked obsolete as a warning only. It clears every filter value and then runs Load, so
        /// the result is whatever the filter chooses when no options are set.
        /// </summary>
        [Obsolete("Clear filter and call Load() instead", false)]
        protected virtual void LoadAll()
        {
            string methodName = "";

            try
            {
                methodName = "Obsolete method called, delegating the call to Load()";
                // Clearing first is what makes this an unfiltered load; without it, values set
                // earlier would still narrow the query.
                filter.Clear();
                Load();
            }
            catch (VaultException vex)
            {
                vex.Handle(vex);
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, this, methodName);
            }
        }

        /// <summary>
        /// Applies the inherited sortOptions in order as primary, secondary and later keys,
        /// stopping at the first key that tells the items apart; descending options swap x and y.
        /// With AccountNumberAsc then PointBankAccountIDDesc, two items with equal account numbers
        /// and IDs 5 and 9 give 0 on the first key, then 9.CompareTo(5) = 1, so the item with ID 9
        /// sorts first. With no sort options the result is 0.
        /// </summary>
        public override int Compare(object x, object y)
        {
            string methodName = "";
            int returnValue = 0;

            try
            {
                methodName = "Looping through sort options";
                foreach (SortOptions sortOption in sortOptions)
                {
                    switch (sortOption)
                    {
                        case SortOptions.AccountNumberAsc:
                            returnValue = ((PointBankAccount) x).AccountNumber.CompareTo(((PointBankAccount) y).AccountNumber);
                            break;
                        case SortOptions.AccountNumberDesc:
                            returnValue = ((PointBankAccount) y).AccountNumber.CompareTo(((PointBankAccount) x).AccountNumber);
                            break;
                        case SortOptions.ClientProductIDAsc:
                            returnValue = ((PointBankAccount) x).ClientProductID.CompareTo(((PointBankAccount) y).ClientProductID);
                            break;
                        case SortOptions.ClientProductIDDesc:
                            returnValue = ((PointBankAccount) y).ClientProductID.CompareTo(((PointBankAccount) x).ClientProductID);
                            break;
                        case SortOptions.PointBankAccountIDAsc:
                            returnValue = ((PointBankAccount) x).PointBankAccountID.CompareTo(((PointBankAccount) y).PointBankAccountID);
                            break;
                        case SortOptions.PointBankAccountIDDesc:
                            returnValue = ((PointBankAccount) y).PointBankAccountID.CompareTo(((PointBankAccount) x).PointBankAccountID);
                            break;
                        case SortOptions.ProductNameAsc:
                            returnValue = ((PointBankAccount) x).ProductName.CompareTo(((PointBankAccount) y).ProductName);
                            break;
                        case SortOptions.ProductNameDesc:
                            returnValue = ((PointBankAccount) y).ProductName.CompareTo(((PointBankAccount) x).ProductName);
                            break;
                        case SortOptions.ProductNumberAsc:
                            returnValue = ((PointBankAccount) x).ProductNumber.CompareTo(((PointBankAccount) y).ProductNumber);
                            break;
                        case SortOptions.ProductNumberDesc:
                            returnValue = ((PointBankAccount) y).ProductNumber.CompareTo(((PointBankAccount) x).ProductNumber);
                            break;
                        case SortOptions.SubClientNumberAsc:
                            returnValue = ((PointBankAccount) x).SubClientNumber.CompareTo(((PointBankAccount) y).SubClientNumber);
                            break;
                        case SortOptions.SubClientNumberDesc:
                            returnValue = ((PointBankAccount) y).SubClientNumber.CompareTo(((PointBankAccount) x).SubClientNumber);
                            break;
                    }

                    // A key that ties leaves returnValue at 0 and the loop moves on to the next
                    // key; an option value outside this enum matches no case and also leaves it at
                    // 0.
                    if (returnValue != 0)
                    {
                        break;
                    }
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                // A cast failure, such as an item that is not a PointBankAccount, or a null string
                // property on the item whose CompareTo is called, is rethrown here wrapped in a
                // VaultException.
                throw new VaultException(ex, this, methodName);
            }
        }
    }
}
