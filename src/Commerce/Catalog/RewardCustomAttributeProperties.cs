#region Using

using System;
using System.Data.SqlClient;
using System.Collections;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

#endregion
namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
#region Class

/// <summary>
/// Provides the basic functionality for a collection of reward custom attribute properties.
/// </summary>
public class RewardCustomAttributeProperties : VaultCollectionBase, iVaultDataCollection
    {
        #region Constants
        
        // Parameter Strings
        private const string REWARDCUSTOMATTRIBUTEIDPARAM = "@RewardCustomAttributeID";

        #endregion

        #region Attributes

        /// <summary>
        /// Set to true only at the end of a Load that had no filter or fill error. It is reset to
        /// false at the start of every Load.
        /// </summary>
        protected bool loaded = false;
        protected VaultFilter filter = null;
        /// <summary>
        /// Kept virtual so a derived class can supply another procedure name. The constructor
        /// registers this name as the filter combination.
        /// </summary>
        protected virtual string SP_GETBYATTRIBUTEID    { get { return "Loyaltyhq.GetAwardCustomAttributePropertiesByCustomAttributeId"; } }

        #endregion

        #region Properties

        public virtual VaultFilter Filter
        {
            get { return filter; }
        }
        /// <summary>
        /// Zero means "no filter". Setting 0 removes the option, and the getter returns 0 when the
        /// option is absent.
        /// </summary>
        public virtual int RewardCustomAttributeIdFilter
        {
            get 
            { 
                object filterValue = filter[FilterOptions.RewardCustomAttributeId]; 
                // The stored value is unboxed as int, so anything other than a boxed int under
                // this key fails the cast.
                return (filterValue == null ? 0 : (int)filterValue); 
            }
            set 
            { 
                // Setting 0 removes the option, so a later Load sees no attribute ID parameter.
                if (value == 0) 
                { 
                    filter.Remove(FilterOptions.RewardCustomAttributeId); 
                } 
                else 
                { 
                    filter.Add(FilterOptions.RewardCustomAttributeId, value); 
                }
            }
        }
        public virtual bool Loaded
        {
            get { return loaded; }
        }

        #endregion

        /// <summary>
        /// The filter must exist before the two Build calls, because both of them write into it.
        /// </summary>
        public RewardCustomAttributeProperties() : base()
        {
            filter = Factory.CurrentFactory.CreateRewardCustomAttributePropertiesFilter();
            // These are virtual calls from a constructor, so an override runs before the derived
            // class's constructor body has run.
            BuildFilterParameters();
            BuildFilterCombinations();
        }

        protected virtual void BuildFilterParameters()
        {
            // The size of 4 is the byte width of a SQL int.
            filter.Parameters.Add(FilterOptions.RewardCustomAttributeId, REWARDCUSTOMATTRIBUTEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4 );
        }
        protected virtual void BuildFilterCombinations()
        {
            // Links the procedure to the LoadByRewardCustomAttribute filter type, so the filter
            // can choose it when the options match.
            filter.Combinations.Add(SP_GETBYATTRIBUTEID, FilterOptions.LoadByRewardCustomAttribute);
        }

        /// <summary>
        /// Returns the index from the underlying list. Any failure is rethrown as a VaultException
        /// that carries the step name.
        /// </summary>
        public virtual int Add(RewardCustomAttributeProperty property)
        {
            string thisStepName = "";

            try
            {
                // Add the property to the collection.
                thisStepName = "Adding RewardCustomAttributeProperty to collection";
                return (base.List.Add(property));
            }
            catch (System.Exception e)
            {
                throw new VaultException(e, "", thisStepName, true);
            }
        }
        /// <summary>
        /// Failures reported through the filter or a row come back in messageNumber, not as
        /// exceptions, so callers must check it after Load.
        /// </summary>
        public virtual void Load()
        {
            SqlAccessor sql = null;
            SqlDataReader reader = null;
            ArrayList parameterList = null;
            string thisStepName = "";

            try
            {
                // Message state and the loaded flag are reset first, so an early return never
                // leaves results from an earlier call.
                loaded = false;
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                //Remove any Items - the object can be still around while the parameters change. 
                this.Clear(); 

                // Items were cleared above because the filter may have changed since the last
                // Load.
                thisStepName = "Creating object instance";
                parameterList = new ArrayList();

                //Get the stored procedure name and load up the parameters. 
                string storedProcedure = filter.GetProcedureParameters(ref parameterList);

                //Check the results for an error code. 
                if (filter.MessageNumber != 0)
                {
                    // A filter error returns before any database call, and the collection stays
                    // empty.
                    messageNumber = 1000;
                    messageText = filter.MessageText;
                    messageCode = filter.MessageCode;
                    messageParams = filter.MessageParams;
                    return;
                }

                // Create the data accessor.
                sql = new SqlAccessor(this.ConnectionStringKey);

                // Run the sp and get a data reader and fill the collection from the reader.
                thisStepName = "Getting the data reader for the current filter.";
                // parameterList is passed by ref, so output parameter values can come back through
                // it.
                reader = sql.RunSPReturnDataReader(storedProcedure, ref parameterList);

                //Fill the collection from the reader. 
                thisStepName = "Fill the collection from the reader.";
                Fill(reader);
                // If Fill stopped on a bad row, the rows already added stay in the list, but
                // loaded stays false.
                if (messageNumber != 0)
                    return; //eject, there was a problem in the fill. 
                
                //indicate the collection is loaded if no problems. 
                this.loaded = true;
            }
            catch (VaultException e) { e.Handle(e, ""); throw e; }
            catch (System.Exception e) { throw new VaultException(e, "", thisStepName, true); }
            finally
            {
                // The reader is closed on every path, including the early returns and exceptions.
                if (reader != null) { reader.Close(); }
                reader = null;
            }
        }
        public virtual void Save()
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Fills the collection from the passed in data reader.
        /// </summary>
        /// <param name="reader"></param>
        protected virtual void Fill(SqlDataReader reader)
        {
            string thisStepName = "";
            RewardCustomAttributeProperty rewardCustomAttributeProperty = null;

            try
            {
                // Reads until the reader is exhausted. An empty result leaves the collection empty
                // and still counts as loaded.
                while (reader.Read())
                {
                    //Create the new property
                    thisStepName = "Creating Reward.";
                    rewardCustomAttributeProperty = Factory.CurrentFactory.CreateRewardCustomAttributeProperty();

                    //Load up the values into this property from the data reader. 
                    thisStepName = "Setting values for new Reward.";
                    // Each row must supply the columns that RewardCustomAttributeProperty reads.
                    // The property's MessageNumber is checked right after this call.
                    rewardCustomAttributeProperty.SetValues(reader);

                    //Check to see if there was an error filling in the values. 
                    if (rewardCustomAttributeProperty.MessageNumber != 0)
                    {
                        //Load up the message information. and return.
                        messageNumber = 1000;
                        messageText = rewardCustomAttributeProperty.MessageText;
                        messageCode = rewardCustomAttributeProperty.MessageCode;
                        messageParams = rewardCustomAttributeProperty.MessageParams;
                        return;
                    }

                    //Add the property to the collection.                   
                    thisStepName = "Adding Reward to collection.";
                    // Add is virtual, so an override sees every row that Fill keeps.
                    Add(rewardCustomAttributeProperty);
                }
            }
            catch (VaultException e) { e.Handle(e, ""); throw e; }
            catch (System.Exception e) { throw new VaultException(e, "", thisStepName, true); }
            finally
            {
                rewardCustomAttributeProperty = null;
            }
        }
        public override int Compare(object x, object y)
        {
            throw new NotImplementedException();
        }

        #region Filter Options

        /// <summary>
        /// This class provides a basic form that will allow for the creation of the sql 
        /// </summary>
        public new class FilterOptions : VaultCollectionBase.FilterOptions
        {
            // Parameter ID's
            public const int RewardCustomAttributeId    = 1;

            //Filter types
            public const int LoadByRewardCustomAttribute = 1;

            private static Hashtable names = null;
            public static new Hashtable Names { get { return names; } }
            /// <summary>
            /// The base table is cloned so that adding entries here never changes the base class's
            /// Names.
            /// </summary>
            static FilterOptions()
            {
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();

                // Hashtable.Add throws ArgumentException if the base table already uses key 1.
                names.Add(RewardCustomAttributeId, "RewardCustomAttributeId");
            }
            /// <summary>
            /// Returns an empty string for an option that has no name.
            /// </summary>
            public static new string GetName(int option)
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
    }
    #endregion
}
