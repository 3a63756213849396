/*
 * Holds a list of Setting objects read from the database through a filter-selected stored
 * procedure. The constructor gets the filter and the SettingTypes collection from the current
 * factory, then registers the list-all procedure with the filter. Load resets state, asks the
 * filter for a procedure name and parameters, and runs it. Fill then turns each row into a Setting
 * through the factory and SetValues, and the SettingTypes collection is loaded next. Errors are
 * reported through messageNumber, messageText and messageCode rather than exceptions, and Compare
 * orders items by the chosen sort options in turn.
 */
using System;
using System.Data.SqlClient;
using System.Collections;

using Obvifen.PRIVAVEX.DataAccess;
using	Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings
{
    /// <summary>
    /// Collection of Setting objects loaded through stored procedures. 
    /// </summary>
    public class Settings: VaultCollectionBase, iVaultDataCollection
    {
        #region FilterOptions
        /// <summary>
        /// Starts from a copy of the base class option names, so options added here do not change
        /// the base class table.
        /// </summary>
        public class FilterOptions: VaultCollectionBase.FilterOptions
        {       
            /// <summary>
            /// Static, so one table is shared by every use of Settings.FilterOptions in the
            /// process.
            /// </summary>
            private static Hashtable names;
			
            /// <summary>
            /// Runs once, before the first use of the class, so Names and GetName always see the
            /// cloned table.
            /// </summary>
            static FilterOptions()
            {
                // Clone names
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
            } 
			
            /// <summary>
            /// A Hastable of option names and option identifiers
            /// </summary>
            new public static Hashtable Names
            {
                // Gives back the class's own cloned table, not a new copy each time, so changes
                // made through it stay for all later callers.
                get 
                {
                    // Return the clone so the source hashtable is not manipulated
                    return names;
                } 
            }
            /// <summary>
            /// Looks up the name for an option identifier, returning an empty string instead of
            /// null when the identifier is not in the table.
            /// </summary>
            public static string GetName(int option)
            {
                if (names.ContainsKey(option))
                    return (string)names[option];
                else
                    return "";
            }
        } 

        #endregion

        #region Enums
        /// <summary>
        /// Enum for sorting options.
        /// </summary>
        public enum SortOptions 
        {
            /// <summary>
            /// These values are read by Compare through the sortOptions list; each option has an
            /// ascending and a descending form that only swaps the operands.
            /// </summary>
            NameAsc = 1,
            NameDesc = 2,
            CodeAsc = 3,
            CodeDesc = 4,
            DescriptionAsc = 5,
            DescriptionDesc = 6
        }
        #endregion                   

        #region Properties
        /// <summary>
        /// Gets the filter for this collection
        /// </summary>
        public virtual VaultFilter Filter 
        {
            get 
            {
                return this.filter; 
            }
        }
        /// <summary>
        /// Returns the object at the specified index.
        /// </summary>
		/// <param name="index">Index of items(0 based) to get</param>
        public virtual Setting this[int index] 
        {
            get 
            {
                // The cast assumes only Setting objects were added; an index outside 0 to Count-1
                // throws from the underlying list.
                return (Setting)List[index]; 
            }
        }
        /// <summary>
        /// Load calls Load on this object too, so replacing it through the setter changes what gets
        /// loaded with the settings.
        /// </summary>
        public SettingTypes SettingTypes
        {
            get 
            {
                return settingTypes; 
            }
            set
            {
                settingTypes = value;
            }
        }
        #endregion

        #region Queries
        /// <summary>
        /// Query GetAll
        /// </summary>
        protected virtual string SP_GETALLNAME 
        { 
            get 
            {
                // This name is the key stored in the filter combinations by
                // BuildFilterCombinations.
                return "GetSettingListAll";
            }
        }
        #endregion

        #region Fields
        protected VaultFilter filter;
        /// <summary>
        /// Set to true only when Load finishes with at least one item in the list.
        /// </summary>
        protected bool loaded;
        protected SettingTypes settingTypes;
        #endregion

        #region Constructors
        /// <summary>
        /// The filter must exist before the two Build methods run, because BuildFilterCombinations
        /// writes into filter.Combinations.
        /// </summary>
        public Settings() 
        {
            this.filter = Factory.CurrentFactory.CreateSettingsFilter() ;
            this.settingTypes = Factory.CurrentFactory.CreateSettingTypes();

            // Empty here, since the list-all procedure takes no filter parameters; a subclass can
            // override it to add some.
            BuildFilterParameters();
            BuildFilterCombinations();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Build the parameters needed by the SPs for each filter field
        /// </summary>
        protected virtual void BuildFilterParameters() 
        {
        }
        /// <summary>
        /// Build the filter combinations allows you to restrict the SP that are called
        /// Based on the filters present
        /// </summary>
        protected virtual void BuildFilterCombinations() 
        {
            // Registers the list-all procedure with the filter, so the filter has this procedure
            // to choose from when no other combination applies.
            filter.Combinations.Add(SP_GETALLNAME, 0);
        }
        #endregion Build Filter Methods
        #region Public Methods
		/// <summary>
        /// Adds a Setting into this collection
        /// </summary>
        /// <param name="setting">Setting</param>
        /// <returns>int</returns>
        public virtual int Add(Setting setting) 
        {
            string section = "";
			
            try 
            {
                section = "Adding Setting object to collection";	
                // Returns the zero-based position at which the setting was added to the list.
                return this.List.Add(setting);
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        /// <summary>
        /// Finds a specific setting in this collection by its setting id.
        /// </summary>
        /// <param name="settingID">Setting identifier</param>
        /// <returns>Setting</returns>
        public virtual Setting FindById(int settingID)
        {
            string section = "";

            try
            {
                section = "Getting setting by Id";
                // Linear search; when two items share an ID the first one added wins, and null is
                // returned when none match.
                foreach (Setting setting in this.InnerList)
                    if (setting.SettingID == settingID)
                        return setting;
                return null;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", section, true);
            }
        }
		/// <summary>
        /// Executes ups the calls the appropriate stored procedure to list the requested offerings
        /// </summary>
        public virtual void Load() 
        {
            SqlAccessor dAccess = null;
            SqlDataReader reader = null;
            ArrayList parameters = null;
            string section = "";
            
            try 
            {
                // Resets everything first, so a call that stops early never leaves results or
                // messages from an earlier load.
                this.loaded = false;
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.MessageParams.Clear();

                // Clear out the collection
                this.Clear();

                section = "Creating object instance";
                parameters = new ArrayList();
                // The filter fills parameters and returns the procedure to run; any problem it
                // finds is reported in its own message fields.
                string procName = this.filter.GetProcedureParameters(ref parameters);

                // On a filter message the method copies it, uses number 1000, and returns before
                // any database access, leaving the list empty.
                if (this.filter.MessageNumber.ToString() != "0") 
                {
                    this.messageNumber = 1000;
                    this.messageText = this.filter.MessageText;
                    this.messageCode = this.filter.MessageCode;
                    // Uses the filter's own MessageParams object, so later changes to one are seen
                    // in the other.
                    this.messageParams = this.filter.MessageParams;
                    return;
                }

                dAccess = new SqlAccessor(this.ConnectionStringKey);

                section = "Getting the data reader for the current filter.";
                
                reader = dAccess.RunSPReturnDataReader(procName, ref parameters);

                section = "Looping thru the DataReader object.";

                // Fill the collection 
                this.Fill(reader);

                // Also Load SettingType collection
                settingTypes.Load();

                // Fill sets 1000 and stops at the first row whose Setting reports a message; the
                // items added before that row stay in the list.
                if( messageNumber != 0 )
                {
                    return;  
                }

                section = "Checking the item count of the collection to determine if the collection is loaded.";
                
                // An empty result is not an error thrown to the caller; it is reported as number
                // 1010 with loaded left false.
                if (List.Count == 0) 
                {
                    this.messageNumber = 1010;
                    this.messageText = "No Setting matches the current selection.";
                    this.messageCode = "Business.Settings.Settings.Load.SettingsNotFound";
                }
                else 
                    this.loaded = true;
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
            finally 
            {
                // Runs on success, on an exception, and on the early returns, so the reader is
                // always closed once opened.
                if (reader != null )
                    reader.Close();
                reader = null;
                dAccess = null;
                parameters = null; 
            }
        }
        /// <summary>
        /// This method throws a not supported exception because this collection
        /// is not to be edited.
        /// </summary>
        public virtual  void Save()
        {
            // Saving is not supported on this collection; individual Setting objects have their
            // own Save.
            throw new NotSupportedException(); 
        }
        #endregion		
        #region Protected Methods
        /// <summary>
        /// Fills the collection from a SqlDataReader object
        /// </summary>
        /// <param name="reader">The SqlDataReader</param>
        protected virtual void Fill(SqlDataReader reader) 
        {
            string section = "";
            Setting setting = null;
			
            try 
            {
                section = "Filling Setting objects.";
                
                while( reader.Read() )
                {
                    section = "Creating Setting.";
                    // Creating through the factory lets it return a subclass of Setting, whose
                    // SetValues override then reads the row.
                    setting = Factory.CurrentFactory.CreateSetting();

                    section = "Setting values for new Setting.";
                    setting.SetValues( reader );

                    // A Setting with a non-zero message number is not added, and the rest of the
                    // reader is left unread.
                    if (setting.MessageNumber != 0) 
                    {
                        this.messageNumber = 1000;
                        this.messageText = setting.MessageText;
                        this.messageCode = setting.MessageCode;
                        this.messageParams = setting.MessageParams;
                        return;
                    }

                    section = "Adding Setting to collection.";
                    this.Add(setting);
                }
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
            finally 
            {
                setting = null;
            }
        }
        /// <summary>
        /// Procedure for querying all objects <SP_GETALLNAME>.
        /// </summary>
        [Obsolete("Clear filter and call Load() instead", false)] 
        protected virtual void LoadAll() 
        {
            string section = "";
            
            try 
            {
                section = "Obsolete method called, delegating the call to Load()";
                // Clearing the filter first means Load works with no filter values set.
                this.filter.Clear();
                this.Load();
            }
            catch (VaultException vex) 
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        #endregion	
        #region Public Methods
        /// <summary>
        /// Compare objects by specified parameters
        /// </summary>
        /// <param name="x">Object to compare</param>
        /// <param name="y">Object to compare against</param>
        /// <returns>int</returns>
        public override int Compare(object x, object y) 
        {
            string section = "";
            int retVal = 0;
			
            try 
            {
                section = "Looping through sort options";
                // Options are tried in list order, each one only breaking ties left by the ones
                // before it; with an empty list every pair compares as equal (0).
                foreach (Settings.SortOptions sortOption in this.sortOptions) 
                {
                    switch (sortOption) 
                    {
                        case Settings.SortOptions.NameAsc:
                            // String.CompareTo is culture-sensitive; a null Name on x throws, and
                            // the exception comes back wrapped in a VaultException.
                            retVal = ((Setting)x).Name.CompareTo(((Setting)y).Name);
                            break;
                        case Settings.SortOptions.NameDesc:
                            // Descending order is made by swapping x and y, not by negating the
                            // result.
                            retVal = ((Setting)y).Name.CompareTo(((Setting)x).Name);
                            break;
                        case Settings.SortOptions.CodeAsc:
                            retVal = ((Setting)x).Code.CompareTo(((Setting)y).Code);
                            break;
                        case Settings.SortOptions.CodeDesc:
                            retVal = ((Setting)y).Code.CompareTo(((Setting)x).Code);
                            break;
                        case Settings.SortOptions.DescriptionAsc:
                            retVal = ((Setting)x).Description.CompareTo(((Setting)y).Description);
                            break;
                        case Settings.SortOptions.DescriptionDesc:
                            retVal = ((Setting)y).Description.CompareTo(((Setting)x).Description);
                            break;
                        // An unknown option leaves retVal at 0, since the loop only reaches the
                        // next option after a tie.
                        default:
                            break;
                    }

                    // Example: with options CodeAsc then NameAsc, codes "A" and "A" give 0, so
                    // names "Bob" and "Al" decide, giving a positive result.
                    if (retVal != 0) 
                        break;
                }

                return retVal;
            }
            catch (Exception ex) 
            {
                throw new VaultException(ex, "", section, true); 
            }
        }
        #endregion	        
    }
}
