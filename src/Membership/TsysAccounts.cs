/*
 * Loads the account rows linked to one AccountID into a typed list. The constructor takes a
 * VaultFilter from the current factory and registers the AccountID parameter and the procedure it
 * maps to; callers set the filter value and call Load. Load clears the list and message state,
 * asks the filter for the procedure and parameters, runs it through SqlAccessor and passes the
 * reader to Fill. Fill creates each TsysAccount through the factory, lets it read its own columns,
 * and appends it. An invalid filter or no rows is reported through the message fields, and
 * unexpected errors are rethrown as VaultException.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class TsysAccounts : VaultCollectionBase, iVaultDataCollection
    {
        /// <summary>
        /// Name the procedure receives the account id under; BuildFilterParameters binds it to
        /// FilterOptions.AccountID as an Int of size 4.
        /// </summary>
        private const string ACCOUNTIDPARAM = "@AccountID";

        protected VaultFilter filter;
        public virtual VaultFilter Filter
        {
            get
            {
                return this.filter;
            }
        }
        public bool Loaded
        {
            get { return loaded; }
        }

        /// <summary>
        /// Schema-qualified procedure name. It is virtual, so a derived class's override is what
        /// BuildFilterCombinations registers.
        /// </summary>
        protected virtual string SP_GETTSYSACCOUNTLISTBYACCOUNTID
        {
            get
            {
                return "LoyaltyHQ.GetTsysAccountListByAccountId";
            }
        }
        /// <summary>
        /// False until Load finishes with at least one row and no row message; reset to false at
        /// the start of every Load.
        /// </summary>
        protected bool loaded = false;

        /// <summary>
        /// The builders are virtual and run from the constructor, so overrides in a derived class
        /// run before that class's own constructor body.
        /// </summary>
        public TsysAccounts()
        {
            filter = Factory.CurrentFactory.CreateTsysAccountsFilter();

            BuildFilterParameters();
            BuildFilterCombinations();
        }

        /// <summary>
        /// Returns the index from List.Add. A null argument fails while building the step text, so
        /// the wrapped VaultException then carries an empty Methodname.
        /// </summary>
        public virtual int Add( TsysAccount tsysAccount )
        {
            string Methodname = "";

            try
            {
                Methodname = "Adding TsysAccount: " + tsysAccount.TsysAccountId.ToString() + " to the list";
                return List.Add(tsysAccount);
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
        }

        /// <summary>
        /// Casting indexer over List with no bounds check of its own.
        /// </summary>
        public TsysAccount this[int index]
        {
            get
            {
                return (TsysAccount)List[index];
            }
        }

        public virtual void Load()
        {
            SqlAccessor sql = null;
            SqlDataReader rdr = null;
            ArrayList parms = null;
            string Methodname = "";

            try
            {
                // Every Load starts from a clean state: the flag, message fields and list are
                // reset even if the previous load succeeded.
                this.loaded = false;
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                Clear();

                Methodname = "Creating object instance";
                parms = new ArrayList();

                // parms is filled by ref and the procedure name is returned. When the filter
                // reports a message, the load stops without opening a connection, the list stays
                // empty and the filter's text is kept under FilterNotValid.
                string proc = this.Filter.GetProcedureParameters(ref parms);

                if (this.Filter.MessageNumber != 0)
                {
                    this.messageNumber = (int)Messages.FilterNotValid;
                    this.messageText = this.Filter.MessageText;
                    this.messageCode = this.Filter.MessageCode;
                    this.messageParams = this.Filter.MessageParams;
                    return;
                }

                // ConnectionStringKey comes from the base class and selects the connection
                // SqlAccessor opens.
                sql = new SqlAccessor(ConnectionStringKey);

                Methodname = "Getting the data reader for the current filter.";
                rdr = sql.RunSPReturnDataReader(proc, ref parms);

                Methodname = "Looping thru the DataReader object.";
                this.Fill(rdr);

                // A row-level message from Fill ends the load early; rows read before it remain in
                // the list but loaded stays false.
                if (this.messageNumber != 0) return;

                Methodname = "Checking the item count of the collection to determine if the collection is loaded.";

                // Zero rows is not an exception: it sets DataNotFound with a fixed text and code
                // and leaves loaded false.
                if (List.Count == 0)
                {
                    this.messageNumber = (int)Messages.DataNotFound;
                    this.messageText = "No customer matches the current selection.";
                    this.messageCode = "Business.Membership.TsysAccounts.Load.TsysAccountNotFound";
                }
                else
                {
                    this.loaded = true;
                }
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
            finally
            {
                // Closes the reader on every exit, including the early return after Fill.
                if (rdr != null)
                    rdr.Close();
                rdr = null;
            }
        }

        public virtual void Save()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads rows until the reader is exhausted or an item reports a message. Each TsysAccount
        /// reads its own columns through SetValues(reader). The first item with a non-zero
        /// MessageNumber has its message copied under FilterNotValid and is not added.
        /// </summary>
        protected virtual void Fill(SqlDataReader reader)
        {
            string Methodname = "";

            TsysAccount tsysAccount = null;

            //DataReader Iteration begins
            try
            {
                Methodname = "Filling TsysAccount objects.";

                while (reader.Read())
                {
                    //Create TsysAccount here
                    Methodname = "Creating Setting.";

                    tsysAccount = Factory.CurrentFactory.CreateTsysAccount();
                    Methodname = "Setting values for new TsysAccount.";
                    tsysAccount.SetValues(reader);

                    if (tsysAccount.MessageNumber != 0)
                    {
                        this.messageNumber = (int)Messages.FilterNotValid;
                        this.messageText = tsysAccount.MessageText;
                        this.messageCode = tsysAccount.MessageCode;
                        this.messageParams = tsysAccount.MessageParams;

                        break;
                    }

                    Methodname = "Adding TsysAccount to collection.";
                    this.Add(tsysAccount);
                }
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
            finally
            {
                tsysAccount = null;
            }
        }
        #region Filter

        protected virtual void BuildFilterParameters()
        {
  
            filter.Parameters.Add((int)FilterOptions.AccountID, 
                ACCOUNTIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
           
        }

        protected virtual void BuildFilterCombinations()
        {
            // Registers the procedure under the AccountID option, taking the name from the virtual
            // SP_GETTSYSACCOUNTLISTBYACCOUNTID property.
            filter.Combinations.Add(SP_GETTSYSACCOUNTLISTBYACCOUNTID, (int)FilterOptions.AccountID);
        }

        #endregion Filter
        
        #region IComparable Members

        /// <summary>
        /// Applies sortOptions in order and stops at the first non-zero result, so later options
        /// only break ties. For example, with StatementDtDesc then TsysAccountIdAsc, two rows with
        /// StatementDt 20 and 20 tie at 0; ids 5 and 9 then give -1, and x sorts first. All twelve
        /// SortOptions are handled; any other value leaves iresult at 0 and the loop continues.
        /// </summary>
        public override int Compare(Object x, Object y)
        {
            string Methodname = "";
            int iresult = 0;

            try
            {
                Methodname = "Looping through sort options";

                foreach (SortOptions so in sortOptions)
                {                   
                    switch (so)
                    {
                            case SortOptions.TsysAccountStatusAsc: iresult = ((TsysAccount)x).Status.CompareTo(((TsysAccount)y).Status); break;
                            case SortOptions.TsysAccountStatusDesc: iresult = ((TsysAccount)y).Status.CompareTo(((TsysAccount)x).Status); break;
                            case SortOptions.CardProductTypeAsc: iresult = ((TsysAccount)x).CardProductType.CompareTo(((TsysAccount)y).CardProductType); break;
                            case SortOptions.CardProductTypeDesc: iresult = ((TsysAccount)y).CardProductType.CompareTo(((TsysAccount)x).CardProductType); break;
                            case SortOptions.StatementDtAsc: iresult = ((TsysAccount)x).StatementDt.CompareTo(((TsysAccount)y).StatementDt); break;
                            case SortOptions.StatementDtDesc: iresult = ((TsysAccount)y).StatementDt.CompareTo(((TsysAccount)x).StatementDt); break;
                            case SortOptions.PreviousStatementDtAsc: iresult = ((TsysAccount)x).PreviousStatementDt.CompareTo(((TsysAccount)y).PreviousStatementDt); break;
                            case SortOptions.PreviousStatementDtDesc: iresult = ((TsysAccount)y).PreviousStatementDt.CompareTo(((TsysAccount)x).PreviousStatementDt); break;
                            case SortOptions.TsysAccountIdAsc: iresult = ((TsysAccount)x).TsysAccountId.CompareTo(((TsysAccount)y).TsysAccountId); break;
                            case SortOptions.TsysAccountIdDesc: iresult = ((TsysAccount)y).TsysAccountId.CompareTo(((TsysAccount)x).TsysAccountId); break;
                            // An OpenDt left at DateTime.MinValue sorts first ascending and last
                            // descending.
                            case SortOptions.OpenDtAsc: iresult = ((TsysAccount)x).OpenDt.CompareTo(((TsysAccount)y).OpenDt); break;
                            case SortOptions.OpenDtDesc: iresult = ((TsysAccount)y).OpenDt.CompareTo(((TsysAccount)x).OpenDt); break;
                    }

                    //Skip sorting for additional options if the current options returns any value
                    // other than ZERO.
                    if( iresult != 0 )
                        break;
                }

                return iresult;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
        }

        #endregion

        #region FilterOptions

        /// <summary>
        /// Extends the base option ids with AccountID = 1 and hides the base Names and GetName with
        /// the extended versions.
        /// </summary>
        public new class FilterOptions : VaultCollectionBase.FilterOptions
        {
            public const int AccountID = 1;

            private static Hashtable names;

            static FilterOptions()
            {
                // The base table is cloned before adding, so the base stays unchanged.
                // Hashtable.Add throws on a duplicate key, so the base must not already use 1.
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
                names.Add(AccountID, "AccountID");
            }

            public new static Hashtable Names
            {
                get { return names; }
            }

            /// <summary>
            /// Returns an empty string for an id not in the table.
            /// </summary>
            public new static string GetName(int option)
            {
                if (names.ContainsKey(option))
                    return (string)names[option];
                else return "";
            }
        }

        #endregion FilterOptions

        #region SortOptions

        /// <summary>
        /// Values Compare reads from sortOptions; each pair sorts one TsysAccount field ascending
        /// or descending.
        /// </summary>
        public enum SortOptions
        {
            TsysAccountStatusAsc = 1,
            TsysAccountStatusDesc = 2,
            CardProductTypeAsc = 3,
            CardProductTypeDesc = 4,
            PreviousStatementDtAsc = 5,
            PreviousStatementDtDesc = 6,
            StatementDtAsc = 7,
            StatementDtDesc = 8,
            TsysAccountIdAsc = 9,
            TsysAccountIdDesc = 10,
            OpenDtAsc = 11,
            OpenDtDesc = 12,
        }

        #endregion SortOptions
    }
}
