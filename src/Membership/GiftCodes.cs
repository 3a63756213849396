/*
 * Loads a customer's gift codes into a typed list through a stored procedure chosen by a
 * VaultFilter. The constructor gets the filter from the current factory and registers its
 * CustomerID parameter and the procedure it maps to. Callers then set the filter's values and call
 * Load. Load resets the message state, asks the filter for the procedure and parameters, runs it,
 * and hands the reader to Fill. Fill builds each GiftCode through the factory and appends it via
 * Add. Expected outcomes are reported through messageNumber, messageText and messageCode,
 * unexpected failures are rethrown as VaultException, and Compare orders items by the base class's
 * sortOptions list.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class GiftCodes : VaultCollectionBase, iMessageReporter, iVaultDataCollection
    {
        /// <summary>
        /// Name the stored procedure receives the customer id under; BuildFilterParameters binds it
        /// to FilterOptions.CustomerID.
        /// </summary>
        private const string CUSTOMERIDPARAM = "@CustomerID";

        protected VaultFilter filter;
        /// <summary>
        /// Set to true only by Load, and only when the procedure returned at least one row and no
        /// row reported a message.
        /// </summary>
        protected bool loaded = false;

        /// <summary>
        /// Both builders are virtual and run from the constructor, so an override in a derived
        /// class runs before that class's own constructor body has set its fields.
        /// </summary>
        public GiftCodes()
        {
            filter = Factory.CurrentFactory.CreateGiftCodesFilter();

            BuildFilterParameters();
            BuildFilterCombinations();
        }

        protected virtual void BuildFilterParameters()
        {
            filter.Parameters.Add((int)FilterOptions.CustomerID,
                CUSTOMERIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 50);
        }

        protected virtual void BuildFilterCombinations()
        {
            // Registers the procedure under the CustomerID option; the name comes from the virtual
            // SP_GETCUSTOMERGIFTCODESALL, so a derived class can change it.
            filter.Combinations.Add(SP_GETCUSTOMERGIFTCODESALL, (int)FilterOptions.CustomerID);
        }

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

        protected virtual string SP_GETCUSTOMERGIFTCODESALL
        {
            get { return "GetCustomerGiftCodesAll"; }
        }

        /// <summary>
        /// Returns the index List.Add gives the new item; any failure is rethrown as VaultException
        /// carrying the step text in Methodname.
        /// </summary>
        public virtual int Add(GiftCode giftCode)
        {
            string Methodname = "";

            try
            {
                Methodname = "Adding GiftCode object to collection";
                return List.Add(giftCode);
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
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
                this.loaded = false;
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                // The list is emptied before the filter is checked, so an invalid filter leaves
                // the collection empty rather than holding the previous results.
                Clear();

                Methodname = "Creating object instance";
                parms = new ArrayList();

                // GetProcedureParameters fills parms by ref and returns the procedure name. A
                // non-zero filter MessageNumber makes Load copy the filter's message under
                // FilterNotValid and return before any database call, with loaded still false.
                string proc = this.Filter.GetProcedureParameters(ref parms);

                if (this.Filter.MessageNumber != 0)
                {
                    this.messageNumber = (int)Messages.FilterNotValid;
                    this.messageText = this.Filter.MessageText;
                    this.messageCode = this.Filter.MessageCode;
                    this.messageParams = this.Filter.MessageParams;
                    return;
                }

                sql = new SqlAccessor(ConnectionStringKey);

                Methodname = "Getting the data reader for the current filter.";
                rdr = sql.RunSPReturnDataReader(proc, ref parms);

                Methodname = "Looping thru the DataReader object.";
                this.Fill(rdr);

                // Fill sets messageNumber when a row reports a problem; rows added before that row
                // stay in the list, but Load returns here with loaded false.
                if (this.messageNumber != 0) return;

                Methodname = "Checking the item count of the collection to determine if the collection is loaded.";

                // An empty result is reported as DataNotFound with a fixed text and code, not as
                // an exception.
                if (List.Count == 0)
                {
                    this.messageNumber = (int)Messages.DataNotFound;
                    this.messageText = "No GiftCodes match the current selection.";
                    this.messageCode = "Business.Membership.GiftCodes.Load.GiftCodesNotFound";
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
                // The reader is closed on every exit path, including the early return after Fill.
                if (rdr != null)
                    rdr.Close();
                rdr = null;
            }
        }

        protected virtual void Fill(SqlDataReader reader)
        {
            string Methodname = "";

            GiftCode giftCode = null;

            //DataReader Iteration begins
            try
            {
                Methodname = "Filling CustomerAccount objects.";

                while (reader.Read())
                {
                    //Create GiftCode here
                    Methodname = "Creating Setting.";

                    // Each row gets a new object from the current factory, and SetValues reads the
                    // reader's current row into it.
                    giftCode = Factory.CurrentFactory.CreateGiftCode();
                    Methodname = "Setting values for new GiftCode.";
                    giftCode.SetValues(reader);

                    // The first row whose GiftCode reports a message stops the loop; that message
                    // is copied to the collection under FilterNotValid and that item is not added.
                    if (giftCode.MessageNumber != 0)
                    {
                        this.messageNumber = (int)Messages.FilterNotValid;
                        this.messageText = giftCode.MessageText;
                        this.messageCode = giftCode.MessageCode;
                        this.messageParams = giftCode.MessageParams;

                        break;
                    }

                    Methodname = "Adding GiftCode to collection.";
                    this.Add(giftCode);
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
                giftCode = null;
            }
        }

        /// <summary>
        /// The collection is read-only: saving throws NotSupportedException.
        /// </summary>
        public virtual void Save()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Typed cast over List with no bounds check of its own, so an invalid index fails inside
        /// List.
        /// </summary>
        public GiftCode this[int index]
        {
            get
            {
                return (GiftCode)List[index];
            }
        }

        /// <summary>
        /// Walks sortOptions in order and returns the first non-zero comparison, so later options
        /// only break ties. For example, with StatusAsc then CodeAsc, two items of equal Status
        /// compare 0 on the first option, and the Code comparison then decides. An option not in
        /// the switch leaves iresult at 0 and moves on. If every option ties, the result is 0.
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
                        case SortOptions.CodeAsc: iresult = ((GiftCode)x).Code.CompareTo(((GiftCode)y).Code); break;
                        case SortOptions.CodeDesc: iresult = ((GiftCode)y).Code.CompareTo(((GiftCode)x).Code); break;
                        case SortOptions.StatusAsc: iresult = ((GiftCode)x).Status.CompareTo(((GiftCode)y).Status); break;
                        case SortOptions.StatusDesc: iresult = ((GiftCode)y).Status.CompareTo(((GiftCode)x).Status); break;
                        case SortOptions.GiftCodeIDAsc: iresult = ((GiftCode)x).GiftCodeID.CompareTo(((GiftCode)y).GiftCodeID); break;
                        case SortOptions.GiftCodeIDDesc: iresult = ((GiftCode)y).GiftCodeID.CompareTo(((GiftCode)x).GiftCodeID); break;
                    }

                    //Skip sorting for additional options if the current options returns any value
                    // other than ZERO.
                    if (iresult != 0)
                        break;
                }

                return iresult;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
        }

        /// <summary>
        /// Extends the base option ids with CustomerID = 1; new hides the base Names and GetName,
        /// so calls through this class see the extended table.
        /// </summary>
        public new class FilterOptions : VaultCollectionBase.FilterOptions
        {
            public const int CustomerID = 1;

            private static Hashtable names;

            static FilterOptions()
            {
                // The base table is cloned so adding CustomerID leaves the base class's table
                // unchanged. Hashtable.Add throws on a duplicate key, so the base table must not
                // already hold 1.
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
                names.Add(CustomerID, "CustomerID");
            }

            public new static Hashtable Names
            {
                get { return names; }
            }

            /// <summary>
            /// An id not in the table yields an empty string rather than an exception.
            /// </summary>
            public new static string GetName(int option)
            {
                if (names.ContainsKey(option))
                    return (string)names[option];
                else return "";
            }
        }

        /// <summary>
        /// Values Compare reads from sortOptions; each pair sorts one field ascending or
        /// descending, and Compare handles all six.
        /// </summary>
        public enum SortOptions
        {
            CodeAsc = 1,
            CodeDesc = 2,
            StatusAsc = 3,
            StatusDesc = 4,
            GiftCodeIDAsc = 5,
            GiftCodeIDDesc = 6
        }
    }
}
