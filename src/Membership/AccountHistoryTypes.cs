using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    /// <summary>
    ///	Filter: Code, UserId, ClientCode, RoleId
    ///	Filter Combinations:
    ///		DEFAULT -		Searches for all types.
    ///		CODE -			Search for a specific type by applicaion code.
    ///		ROLE -			Search for all types by role
    ///		USER -			Search for all types by a user id.
    /// </summary>
    public class AccountHistoryTypes : VaultCollectionBase, iVaultDataCollection
    {
        #region private member variables

        /// <summary>
        /// Option values are distinct powers of two so they can be ORed into the masks registered
        /// in BuildFilterCombinations.
        /// </summary>
        public class FilterOptions : VaultCollectionBase.FilterOptions
        {
            /// <summary>
            /// Search by user id
            /// </summary>
            public const int UserId = 1;
            /// <summary>
            /// Search by code
            /// </summary>
            public const int Code = 2;
            /// <summary>
            /// Search by client code
            /// </summary>
            public const int ClientCode = 4;
            /// <summary>
            /// Search by role id
            /// </summary>
            public const int RoleId = 8;

            /// <summary>
            /// These flags are further powers of two so they can be ORed with UserId into a single
            /// combination key without overlapping it or each other.
            /// </summary>
            public const int AccountHistoryShowFlag = 16;
            public const int AdjustmentSelectFlag = 32;
            public const int DispositionSelectFlag = 64;
            public const int FollowUpEventSelectFlag = 128;
            public const int FollowUpShowFlag = 256;

            /// <summary>
            /// A hashtable of the option values as keys and the name of the options
            /// </summary>
            private static Hashtable names;

            static FilterOptions()
            {
                // The base table is cloned so the adds below do not change the shared base names.
                // Hashtable.Add throws on a duplicate key, so these values must not reuse a key
                // already present in the base names, or the type initializer fails.
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();

                names.Add(UserId, "UserId");
                names.Add(Code, "Code");
                names.Add(ClientCode, "ClientCode");
                names.Add(RoleId, "RoleId");

                names.Add(AccountHistoryShowFlag, "AccountHistoryShowFlag");
                names.Add(AdjustmentSelectFlag, "AdjustmentSelectFlag");
                names.Add(DispositionSelectFlag, "DispositionSelectFlag");
                names.Add(FollowUpEventSelectFlag, "FollowUpEventSelectFlag");
                names.Add(FollowUpShowFlag, "FollowUpShowFlag");
            }

            /// <summary>
            /// Provides access to the hashtable of option values as keys and the name of the options.
            /// </summary>
            public static Hashtable Names
            {
                get { return names; }
            }

            /// <summary>
            /// Returns a friendly name given an option value from this class
            /// </summary>
            /// <param name="option">Any constant from FilterOptions</param>
            /// <returns>String readilly availiable to be displayed in an error message</returns>
            public static string GetName ( int option )
            {
                // Only single option values are keys, so a combined mask such as 3 (UserId | Code)
                // returns an empty string.
                if ( names.ContainsKey(option) )
                {
                    return (string)names[option];
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// These names are bound to the stored procedure parameters by name. The sizes are 4 for
        /// the int parameters and 24 for the varchar ones.
        /// </summary>
        private const string USERIDPARAM = "@UserId";
        private const string CODEPARAM = "@Code";
        private const string CLIENTCODEPARAM = "@ClientCode";
        private const string ROLEIDPARAM = "@RoleID";

        /// <summary>
        /// Houses all filter settings to be passed to the stored procedure call.
        /// </summary>
        protected VaultFilter filter;

        /// <summary>
        /// Indicates if the current collection is loaded or not.
        /// </summary>
        protected bool loaded = false;

        /// <summary>
        /// Values start at 1, matching the order of the comparisons in Compare.
        /// </summary>
        public enum SortOptions
        {
            NameAsc = 1,
            NameDesc,
            DescriptionAsc,
            DescriptionDesc
        }

        #endregion // End of Member Variables

        #region Constructors

        /// <summary>
        ///	Default Constructor.
        /// </summary>
        public AccountHistoryTypes()
        {
            // The filter must exist before the two build calls, because both write into it. Both
            // are virtual, so an override runs before the subclass constructor body has run.
            filter = Vault.Core.Business.Membership.Factory.CurrentFactory.CreateAccountHistoryTypesFilter();
            BuildFilterParameters();
            BuildFilterCombinations();
        }

        /// <summary>
        ///	Constructor allowing collection autoload option
        /// </summary>
        [Obsolete("Create the object and call Load instead", false)]
        public AccountHistoryTypes ( bool loadItems )
            : this()
        {
            // This runs after this() has built the filter, so with nothing set yet the load uses
            // the all-types procedure.
            if ( loadItems )
            {
                Load();
            }
        }

        #endregion // End of Constructors

        #region Private and Protected Methods

        /// <summary>
        /// Creates all filter parameters for the associated data layer procedure calls
        /// that this collection class will utilize.
        /// </summary>
        protected virtual void BuildFilterParameters()
        {
            // Only these four options get a procedure parameter. The select and show flags have
            // none, so they only choose which procedure runs and pass no value of their own.
            filter.Parameters.Add(FilterOptions.UserId, USERIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
            filter.Parameters.Add(FilterOptions.Code, CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, 24);
            filter.Parameters.Add(FilterOptions.ClientCode, CLIENTCODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, 24);
            filter.Parameters.Add(FilterOptions.RoleId, ROLEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
        }

        /// <summary>
        /// Builds all the procedure names and filter combinations that this class will utilize.
        /// </summary>
        protected virtual void BuildFilterCombinations()
        {
            // Mask 0 is the combination used when no filter is set, so an empty filter loads every
            // type through the list procedure.
            filter.Combinations.Add(SP_GETALLNAME, 0);
            // The code search needs both ClientCode and Code, a mask of 4 | 2 = 6; setting only
            // one of them does not make up this combination.
            filter.Combinations.Add(SP_GETBYCODENAME, ( FilterOptions.ClientCode | FilterOptions.Code ));
            filter.Combinations.Add(SP_GETBYROLENAME, FilterOptions.RoleId);
            // Each user search pairs UserId with exactly one flag, for example 1 | 16 = 17 here
            // and 1 | 256 = 257 for the follow-up show flag. Setting two flags at once gives a
            // mask that no combination here lists.
            filter.Combinations.Add(SP_GETBYUSERSHOWFLAGNAME, ( FilterOptions.UserId | FilterOptions.AccountHistoryShowFlag ));
            filter.Combinations.Add(SP_GETBYUSERADJUSTMENTFLAGNAME, ( FilterOptions.UserId | FilterOptions.AdjustmentSelectFlag ));
            filter.Combinations.Add(SP_GETBYUSERDISPOSITIONSELECTFLAGNAME, ( FilterOptions.UserId | FilterOptions.DispositionSelectFlag ));
            filter.Combinations.Add(SP_GETBYUSERFOLLOWUPEVENTFLAGNAME, ( FilterOptions.UserId | FilterOptions.FollowUpEventSelectFlag ));
            filter.Combinations.Add(SP_GETBYUSERFOLLOWUPSHOWFLAGNAME, ( FilterOptions.UserId | FilterOptions.FollowUpShowFlag ));
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve all account history types.
        /// </summary>
        protected virtual string SP_GETALLNAME
        {
            get { return "GetAccountHistoryTypeList"; }
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve account history types for
        ///		the user and account history show flag search.
        /// </summary>
        protected virtual string SP_GETBYUSERSHOWFLAGNAME
        {
            get { return "GetAccountHistoryTypeListByUserAccountHistoryShowFlag"; }
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve account history types for
        ///		the user and adjustment select flag search.
        /// </summary>
        protected virtual string SP_GETBYUSERADJUSTMENTFLAGNAME
        {
            get { return "GetAccountHistoryTypeListByUserAdjustmentSelectFlag"; }
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve account history types for
        ///		the user and disposition select flag search.
        /// </summary>
        protected virtual string SP_GETBYUSERDISPOSITIONSELECTFLAGNAME
        {
            get { return "GetAccountHistoryTypeListByUserDispositionSelectFlag"; }
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve account history types for
        ///		the user and follow up event select flag search.
        /// </summary>
        protected virtual string SP_GETBYUSERFOLLOWUPEVENTFLAGNAME
        {
            get { return "GetAccountHistoryTypeListByUserFollowUpEventSelectFlag"; }
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve account history types for
        ///		the user and follow up show flag search.
        /// </summary>
        protected virtual string SP_GETBYUSERFOLLOWUPSHOWFLAGNAME
        {
            get { return "GetAccountHistoryTypeListByUserFollowUpShowFlag"; }
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve account history types for
        ///		the code search.
        /// </summary>
        protected virtual string SP_GETBYCODENAME
        {
            get { return "GetAccountHistoryTypeListByCode"; }
        }

        /// <summary>
        ///		Get the stored procedure name to retrieve account history types for
        ///		the role search.
        /// </summary>
        protected virtual string SP_GETBYROLENAME
        {
            get { return "GetAccountHistoryTypeListByRole"; }
        }

        #endregion // End of Private and Protected Methods

        #region Public Methods and Properties

        /// <summary>
        ///		Used to set the individual filter properties that include any ids,
        ///		codes, or flags.
        /// </summary>
        public virtual VaultFilter Filter
        {
            get { return filter; }
        }

        /// <summary>
        /// This is true only after Load has read at least one row with no message raised.
        /// </summary>
        public virtual bool Loaded
        {
            get { return loaded; }
        }

        /// <summary>
        ///		Sets the user id to search for.
        /// </summary>
        [Obsolete("Use Filter property instead.", false)]
        public virtual int UserId
        {
            get
            {
                object workingValue = filter[FilterOptions.UserId];
                if ( workingValue == null )
                {
                    return 0;
                }
                else
                {
                    return (int)workingValue;
                }
            }
            set
            {
                // Zero clears the filter instead of storing it, so an id of 0 can never be
                // searched for. The getter likewise returns 0 when the filter is unset.
                if ( value == 0 )
                {
                    filter.Remove(FilterOptions.UserId);
                }
                else
                {
                    filter.Add(FilterOptions.UserId, value);
                }
            }
        }

        /// <summary>
        ///		Sets the code to search for.
        /// </summary>
        [Obsolete("Use Filter property instead.", false)]
        public virtual string CodeFilter
        {
            get
            {
                object workingValue = filter[FilterOptions.Code];
                if ( workingValue == null )
                {
                    return "";
                }
                else
                {
                    return (string)workingValue;
                }
            }
            set
            {
                // Null and empty both clear the code filter, and the getter returns an empty
                // string when it is unset, so the two cannot be told apart afterwards.
                if ( value == null || value.Length == 0 )
                {
                    filter.Remove(FilterOptions.Code);
                }
                else
                {
                    filter.Add(FilterOptions.Code, value);
                }
            }
        }

        /// <summary>
        ///		Sets the client code to search for.
        /// </summary>
        [Obsolete("Use Filter property instead.", false)]
        public virtual string ClientCodeFilter
        {
            get
            {
                object workingValue = filter[FilterOptions.ClientCode];
                if ( workingValue == null )
                {
                    return "";
                }
                else
                {
                    return (string)workingValue;
                }
            }
            set
            {
                if ( value == null || value.Length == 0 )
                {
                    filter.Remove(FilterOptions.ClientCode);
                }
                else
                {
                    filter.Add(FilterOptions.ClientCode, value);
                }
            }
        }


        /// <summary>
        ///		Sets the role id to search for.
        /// </summary>
        [Obsolete("Use Filter property instead.", false)]
        public virtual int RoleIdFilter
        {
            get
            {
                object workingValue = filter[FilterOptions.RoleId];
                if ( workingValue == null )
                {
                    return 0;
                }
                else
                {
                    return (int)workingValue;
                }
            }
            set
            {
                // As with UserId, 0 removes the role filter and is what the getter returns when it
                // is unset.
                if ( value == 0 )
                {
                    filter.Remove(FilterOptions.RoleId);
                }
                else
                {
                    filter.Add(FilterOptions.RoleId, value);
                }
            }
        }

        /// <summary>
        ///		Checks if the user id is valid.
        /// </summary>
        /// <returns>True if valid, false otherwise.</returns>
        [Obsolete("Check if User Filter IsSet instead.", false)]
        protected virtual bool IsValidUserID()
        {
            // This follows the UserId getter, so an unset user filter and a user id of 0 are both
            // invalid.
            return ( UserId == 0 ? false : true );
        }

        /// <summary>
        ///		<para>Will load all account history types.</para>
        /// </summary>
        [Obsolete("Instead clear Filter then Load()", false)]
        protected virtual void LoadAll()
        {
            string stage = "";

            try
            {
                // Clearing the filter makes Load pick the mask-0 combination, so this always loads
                // every type whatever was set before.
                stage = "Obsolete method called, delegating the call to Load()";
                filter.Clear();
                Load();
            }
            catch ( VaultException vEx )
            {
                // A VaultException passes through after Handle. Any other exception is wrapped
                // with the current stage.
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }

        [Obsolete("Instead call Load()", false)]
        protected virtual void LoadByFilter()
        {
            string stage = "";

            try
            {
                stage = "Obsolete method called, delegating the call to Load()";
                Load();
            }
            catch ( VaultException vEx )
            {
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }
        /// <summary>
        ///		Will load collection by code
        /// </summary>
        [Obsolete("Instead call Load()", false)]
        protected virtual void LoadByCode()
        {
            string stage = "";

            try
            {
                stage = "Obsolete method called, delegating the call to Load()";
                Load();
            }
            catch ( VaultException vEx )
            {
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }
        /// <summary>
        ///		Will load collection by role.
        /// </summary>
        [Obsolete("Instead call Load()", false)]
        protected virtual void LoadByRole()
        {
            string stage = "";

            try
            {
                stage = "Obsolete method called, delegating the call to Load()";
                Load();
            }
            catch ( VaultException vEx )
            {
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }

        protected virtual void Fill ( SqlDataReader reader )
        {
            string stage = "";
            AccountHistoryType workingObject = null;

            try
            {
                stage = "Filling AccountHistoryType objects.";

                while ( reader.Read() )
                {
                    // The stage is updated before each step, so a wrapped exception names the step
                    // and row operation that failed.
                    stage = "Creating AccountHistoryType.";
                    workingObject = Vault.Core.Business.Membership.Factory.CurrentFactory.CreateAccountHistoryType();
                    stage = "Setting values for new AccountHistoryType.";
                    workingObject.SetValues(reader);

                    stage = "Setting role association fields";
                    // RoleAssociation is only filled when the RoleId filter is set, which is the
                    // option that selects the role procedure. Other loads read no role association
                    // columns.
                    if ( filter.IsSet(FilterOptions.RoleId) )
                        workingObject.RoleAssociation.SetValues(reader);

                    stage = "Adding AccountHistoryType to collection.";
                    Add(workingObject);
                }
            }
            catch ( VaultException vEx )
            {
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
            finally
            {
                workingObject = null;
            }
        }

        /// <summary>
        ///		Find a single account history type by the id.
        /// </summary>
        public virtual AccountHistoryType FindById ( int eventId )
        {
            string stage = "";

            try
            {
                stage = "Searching for event Id: " + eventId;

                // This is a linear scan that returns the first match, or null when no loaded item
                // has the id.
                foreach ( AccountHistoryType accountType in InnerList )
                    if ( accountType.AccountHistoryTypeId == eventId )
                        return accountType;

                return null;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }

        /// <summary>
        ///		Find a single account history type by the code.
        /// </summary>
        public virtual AccountHistoryType FindByCode ( string code )
        {
            string stage = "";

            try
            {
                stage = "Searching for event Code: " + code;

                // The string equality operator is ordinal and case-sensitive. A null code matches
                // an item whose Code is null.
                foreach ( AccountHistoryType accountType in InnerList )
                    if ( accountType.Code == code )
                        return accountType;

                return null;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }

        /// <summary>
        ///		Determines how to load the items in the collection
        /// </summary>
        public virtual void Load ()
        {
            SqlAccessor		workingData		= null;
            SqlDataReader	reader			= null;
            ArrayList		parameters		= null;
            string			stage			= "";

            try
            {
                // State is reset first, so a failed, refused or empty load never leaves items or
                // messages from an earlier load behind.
                loaded = false;
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();
                Clear();

                stage = "Creating object instance";
                parameters = new ArrayList();
                // The filter returns the procedure name and fills parameters through the ref list;
                // that list is then passed unchanged to the reader call.
                string procedureName = filter.GetProcedureParameters(ref parameters);

                // When the filter cannot make a procedure from the set options it reports this
                // through its message. Load then returns with 1000 and the filter's message, never
                // touches the database, and leaves the collection empty with loaded false.
                if ( filter.MessageNumber != 0 )
                {
                    this.messageNumber = 1000;
                    this.messageText = ((VaultObjectBase)filter).MessageText;
                    this.messageCode = ((VaultObjectBase)filter).MessageCode;
                    this.messageParams = ((VaultObjectBase)filter).MessageParams;
                    return;
                }

                workingData = new SqlAccessor(this.ConnectionStringKey);

                stage = "Getting the data reader for the current filter.";
                reader = workingData.RunSPReturnDataReader(procedureName, ref parameters);

                stage = "Fill the collection from the reader.";
                Fill(reader);

                // A message raised while filling ends the load here, with loaded still false.
                if ( messageNumber != 0 )
                {
                    return;
                }

                stage = "Checking the item count of the collection to determine if the collection is loaded.";
                // An empty result is reported as message 1010 rather than thrown, and Loaded stays
                // false. Callers must check the message or Loaded, not only catch exceptions.
                if ( this.List.Count == 0 )
                {
                    this.messageNumber = 1010;
                    this.messageText = "No Account History Types match the current selection.";
                    this.messageCode = "Business.Membership.AccountHistoryTypes.Load.AccountHistoryTypesNotFound";
                }
                else
                {
                    loaded = true;
                }
            }
            catch ( VaultException vEx )
            {
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
            finally
            {
                // This runs on every path, including the early return when no reader was opened,
                // so a reader is only closed when one exists.
                if ( reader != null )
                {
                    reader.Close();
                }
                reader = null;
            }
        }

        /// <summary>
        ///		Add a new AccountHistoryType into the list.
        /// </summary>
        public virtual int Add ( AccountHistoryType type )
        {
            string stage = "";

            try
            {
                stage = "Adding AccountHistoryType object to collection";
                // The return value is the index at which the item was added.
                return List.Add(type);
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }

        /// <summary>
        ///	Not yet implemented
        /// </summary>
        public virtual void Save()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///		Get an existing account history type at an index by event code
        /// </summary>
        public virtual AccountHistoryType this [ string index ]
        {
            get
            {
                AccountHistoryType item = null;

                // This matches by Code like FindByCode, returns null when there is no match, and
                // lets exceptions through unwrapped.
                foreach ( AccountHistoryType test in this )
                    if ( test.Code == index )
                    {
                        item = test;
                        break;
                    }

                return item;
            }
        }

        /// <summary>
        ///		Get the AccountHistoryType at an index.
        /// </summary>
        public AccountHistoryType this [ int index ]
        {
            get { return (AccountHistoryType)List[index]; }
        }

        /// <summary>
        ///		Sorting algorythm based on instance enum values of SortOptions.
        /// </summary>
        public override int Compare ( object x, object y )
        {
            string stage = "";
            int retVal = 0;

            try
            {
                stage = "Looping through sort options";

                // Sort options are applied in order, and the first non-zero result decides. With
                // NameAsc then DescriptionDesc, two types with equal names fall back to descending
                // description. No options, or all ties, gives 0.
                foreach ( SortOptions sortValue in this.sortOptions )
                {

                    switch ( sortValue )
                    {
                        case SortOptions.NameAsc:
                            // A null Name or Description throws here and is rethrown wrapped as a
                            // VaultException.
                            retVal = ((AccountHistoryType)x).Name.CompareTo(((AccountHistoryType)y).Name);
                            break;
                        case SortOptions.NameDesc:
                            // Descending order swaps x and y rather than negating the result.
                            retVal = ((AccountHistoryType)y).Name.CompareTo(((AccountHistoryType)x).Name);
                            break;
                        case SortOptions.DescriptionAsc:
                            retVal = ((AccountHistoryType)x).Description.CompareTo(((AccountHistoryType)y).Description);
                            break;
                        case SortOptions.DescriptionDesc:
                            retVal = ((AccountHistoryType)y).Description.CompareTo(((AccountHistoryType)x).Description);
                            break;
                    }

                    if ( retVal != 0 )
                    {
                        break;
                    }
                }

                return retVal;
            }
            catch ( Exception ex )
            {
                throw new VaultException(ex, "", stage);
            }
        }

        #endregion // End of Public Methods therea
    }
}
