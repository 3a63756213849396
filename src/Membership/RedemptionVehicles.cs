/*
 * Loads the redemption vehicles for an account through one filtered stored procedure, then offers
 * type-code lookup, removal and multi-key sorting over the loaded list. The constructor gets a
 * filter from the factory, registers the AccountID parameter and maps that single option to the
 * by-account procedure. Load asks the filter for the procedure and parameters, runs it and passes
 * the reader to Fill, which builds each item through the factory and the item's SetValues.
 * Problems that do not throw come back through the inherited message fields, and Loaded is true
 * only after a load that produced at least one item with no message.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class RedemptionVehicles : VaultCollectionBase, iVaultDataCollection
    {
        /// <summary>
        /// The only filter parameter; it is registered against FilterOptions.AccountID as varchar
        /// of length 50.
        /// </summary>
        private const string ACCOUNTIDPARAMETER = "@AccountID";
        protected VaultFilter filter;
        protected bool loaded;

        /// <summary>
        /// Virtual so a derived collection can supply another procedure name; it is read while the
        /// constructor runs BuildFilterCombinations.
        /// </summary>
        protected virtual string SP_GETBYACCOUNTID
        {
            get { return "GetRedemptionVehicleListByAccountID"; }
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
        /// Adds a single option with value 1 to the base option set and keeps a name table for it
        /// built from a clone of the base table.
        /// </summary>
        public class FilterOptions : Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions
        {
            #region Constants

            public const int AccountID = 1;

            #endregion

            #region Implementation

            private static Hashtable names;

            static FilterOptions()
            {
                // The clone leaves the base table untouched; Hashtable.Add throws if the cloned
                // table already holds key 1.
                names = (Hashtable) Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions.Names.Clone();
                names.Add(AccountID, "AccountID");
            }

            public static Hashtable Names
            {
                get{return names;}
            }

            /// <summary>
            /// An unknown option value gives an empty string instead of an exception.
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
            RedemptionVehicleIDAsc = 1,
            RedemptionVehicleIDDesc = 2,
            TypeCodeAsc = 3,
            TypeCodeDesc = 4,
            DisplayNameAsc = 5,
            DisplayNameDesc = 6
        }

        /// <summary>
        /// The build methods are virtual and run from the constructor, so derived overrides execute
        /// before the derived constructor body.
        /// </summary>
        public RedemptionVehicles()
        {
            filter = Factory.CurrentFactory.CreateRedemptionVehiclesFilter();
            BuildFilterParameters();
            BuildFilterCombinations();
        }

        protected virtual void BuildFilterParameters()
        {
            filter.Parameters.Add(FilterOptions.AccountID, ACCOUNTIDPARAMETER,
                Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.varchar,
                Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
                50);
        }

        // ReSharper disable once InconsistentNaming
        protected virtual void BuildFilterCombinations()
        {
            // Only the AccountID option on its own maps to a procedure here.
            filter.Combinations.Add(SP_GETBYACCOUNTID, FilterOptions.AccountID);
        }


        public virtual int Add(RedemptionVehicle redemptionVehicle)
        {
            return List.Add(redemptionVehicle);
        }

        public virtual void Remove(RedemptionVehicle redemptionVehicle)
        {
            List.Remove(redemptionVehicle);
        }

        /// <summary>
        /// Clears the list, lets the filter choose the procedure, runs it and fills the list from
        /// the reader. A filter problem or a failing item ends with message 1000, and no rows ends
        /// with 1010. In each of those cases Loaded stays false and no exception is thrown.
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

                // Clearing first ensures items from an earlier load never survive a failed or
                // empty one.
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

                // The filter's own error stops the load before any database call; its details are
                // copied and the number is set to 1000.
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
                // The string from the filter is run as the stored procedure, with the parameters
                // the filter filled by reference.
                reader = accessor.RunSPReturnDataReader(procedureParameters, ref parameters);

                // Loop through the data reader and fill all the appropriate business objects.
                methodName = "Looping thru the DataReader object.";
                Fill(reader);

                // A nonzero message here came from Fill; items added before the failing row remain
                // in the list.
                if (messageNumber != 0)
                {
                    return;
                }

                methodName = "Checking the item count of the collection to determine if the collection is loaded.";

                // An empty result is reported as message 1010, not as an exception.
                if (List.Count == 0)
                {
                    messageNumber = 1010;
                    messageText = "No RedemptionVehicles match the current selection.";
                    messageCode = "Business.Membership.RedemptionVehicles.Load.RedemptionVehiclesNotFound";
                }
                else
                {
                    loaded = true;
                }
            }
            catch (VaultException vex)
            {
                // VaultExceptions are handled and rethrown; other exceptions are wrapped with
                // methodName, which names the last step that started.
                vex.Handle(vex);
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, this, methodName);
            }
            finally
            {
                // Runs on every path, so the reader is closed after early returns and exceptions
                // alike.
                if (reader != null)
                {
                    reader.Close();
                }

                reader = null;
            }
        }

        /// <summary>
        /// Reads to the end of the reader, adding each item once its SetValues reports no message.
        /// The first item that reports one hands its message to the collection with number 1000 and
        /// ends the read without being added.
        /// </summary>
        protected virtual void Fill(SqlDataReader reader)
        {
            string methodName = "Filling RedemptionVehicle objects";
            RedemptionVehicle redemptionVehicle = null;

            try
            {
                while (reader.Read())
                {
                    redemptionVehicle = Factory.CurrentFactory.CreateRedemptionVehicle();
                    redemptionVehicle.SetValues(reader);

                    if (redemptionVehicle.MessageNumber != 0)
                    {
                        messageNumber = 1000;
                        messageText = redemptionVehicle.MessageText;
                        messageCode = redemptionVehicle.MessageCode;
                        messageParams = redemptionVehicle.MessageParams;
                        return;
                    }

                    // This label is not reset inside the loop, so failures on any later row are
                    // also reported as the adding step.
                    methodName = "Adding redemptionVehicle object to collection.";
                    List.Add(redemptionVehicle);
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
                redemptionVehicle = null;
            }
        }

        public RedemptionVehicle this[int pIndex]
        {
            get { return (RedemptionVehicle)List[pIndex]; }
            set { List[pIndex] = value; }
        }

        /// <summary>
        /// Saving is not supported; every call throws.
        /// </summary>
        public virtual void Save()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Obsolete as a warning only; clearing the filter before Load is what removes any
        /// AccountID value set earlier.
        /// </summary>
        [Obsolete("Clear filter and call Load() instead", false)]
        protected virtual void LoadAll()
        {
            string methodName = "";

            try
            {
                methodName = "Obsolete method called, delegating the call to Load()";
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
        /// Case-insensitive substring match that lowers both sides: "loyalty" matches "LoyaltyHQ"
        /// and an empty argument matches every item, while a null argument or a null TypeCode
        /// throws. The result is a new collection from the factory and is empty, not null, when
        /// nothing matches.
        /// </summary>
        public RedemptionVehicles GetRedemptionVehiclesByTypeCode(string typeCode)
        {
            RedemptionVehicles redemptionVehicles = Factory.CurrentFactory.CreateRedemptionVehicles();

            foreach (RedemptionVehicle redemptionVehicle in InnerList)
            {
                if (redemptionVehicle.TypeCode.ToLower().Contains(typeCode.ToLower()))
                {
                    redemptionVehicles.Add(redemptionVehicle);
                }
            }

            return redemptionVehicles;
        }

        /// <summary>
        /// Walks the sort options in order and returns the first nonzero result; descending options
        /// compare y to x. For two items with equal TypeCode and DisplayName "B" and "A" under
        /// TypeCodeAsc then DisplayNameAsc, the type code gives 0 and "B".CompareTo("A") is
        /// positive, so the "A" item sorts first. With no options the result is 0.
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
                        case SortOptions.RedemptionVehicleIDAsc:
                            returnValue = ((RedemptionVehicle)x).RedemptionVehicleID.CompareTo(((RedemptionVehicle)y).RedemptionVehicleID);
                            break;
                        case SortOptions.RedemptionVehicleIDDesc:
                            returnValue = ((RedemptionVehicle)y).RedemptionVehicleID.CompareTo(((RedemptionVehicle)x).RedemptionVehicleID);
                            break;
                        case SortOptions.TypeCodeAsc:
                            returnValue = ((RedemptionVehicle)x).TypeCode.CompareTo(((RedemptionVehicle)y).TypeCode);
                            break;
                        case SortOptions.TypeCodeDesc:
                            returnValue = ((RedemptionVehicle)y).TypeCode.CompareTo(((RedemptionVehicle)x).TypeCode);
                            break;
                        case SortOptions.DisplayNameAsc:
                            returnValue = ((RedemptionVehicle)x).DisplayName.CompareTo(((RedemptionVehicle)y).DisplayName);
                            break;
                        case SortOptions.DisplayNameDesc:
                            returnValue = ((RedemptionVehicle)y).DisplayName.CompareTo(((RedemptionVehicle)x).DisplayName);
                            break;
                    }

                    if (returnValue != 0)
                    {
                        break;
                    }
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                // Cast failures, or a null string on the side whose CompareTo is called, are
                // rethrown as a VaultException with the step name.
                throw new VaultException(ex, this, methodName);
            }
        }
    }
}
