/*
 * Holds a list of SettingType objects loaded through a filter whose set options choose the stored
 * procedure: no options lists all types, a customer ID lists that customer's types, and a setting
 * code with a program URN lists types by code. Load builds the procedure parameters from the
 * filter, fills the list row by row, then loads the shared SettingValues collection and sets
 * loaded only when at least one type came back. Save writes each item in one connection and
 * transaction and stops at the first item that reports a message, copying that item's message into
 * the collection. Lookup by code or ID is a linear search, and Compare orders items by name
 * following the selected sort options.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings 
{
	#region Class Declarations
	/// <summary>
	/// Uses List, messageNumber and sortOptions from VaultCollectionBase; Compare supplies the
	/// ordering that those sort options control.
	/// </summary>
	public class SettingTypes : VaultCollectionBase, iVaultDataCollection
	{
		public enum SortOptions : int
		{
			NameAsc = 1,
			NameDesc = 2
		}
		#endregion

		#region Constants

		private const string CUSTOMERIDPARAM		= "@CustomerID";
        private const string SETTINGCODEPARAM       = "@SettingCode";
        private const string PROGRAMURNPARAM        = "@ProgramUrn";

		#endregion

		#region Fields

		protected VaultFilter		filter;
		protected SettingValues		settingValues;
		protected int				customerIDFilter	= 0;
		protected bool				loaded				= false;

		#endregion

		#region SP Names
		protected virtual string SP_GETALL
		{
			get { return "GetSettingTypeListAll"; }
		}

		protected virtual string SP_GETBYCUSTOMERID
		{
			get { return "GetSettingTypeByCustomerID"; }
		}

        protected virtual string SP_GETBYSETTINGCODE
        {
            get { return "GetSettingTypesBySettingCodeAndProgramUrn"; }
        }

		#endregion

		#region Public and Protected Classes

		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>
			/// Option values are distinct bits, so they combine with |; for example SettingCode |
			/// ProgramUrn is 2 | 4 = 6.
			/// </summary>
			public const int CustomerID		= 1;
			public const int SettingCode	= 2;
            public const int ProgramUrn     = 4;

			private static Hashtable names;

			static FilterOptions()
			{	//copy the base filter options
				// Cloning keeps the base class table unchanged while this class adds its own three
				// names.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				//add filter options from here

				names.Add(CustomerID,"CustomerID");
                names.Add(SettingCode, "SettingCode");
                names.Add(ProgramUrn, "ProgramUrn");
			}

			public static Hashtable Names
			{
				get{ return FilterOptions.names; }
			}

			/// <summary>
			/// Returns an empty string for an unknown option instead of throwing, so callers get ""
			/// for any value not in the table.
			/// </summary>
			public static string GetName(int option)
			{
				if(FilterOptions.names.ContainsKey(option))
				{
					return (string)FilterOptions.names[option];
				}
				else
				{
					return "";
				}
			}

		}
		#endregion

		#region Constructors

		public SettingTypes()
		{	// Set the base filter options as the filter
			// The filter and SettingValues have to exist before BuildFilterParameters and
			// BuildFilterCombinations run, because both write into this.filter.
			this.filter = Factory.CurrentFactory.CreateSettingTypesFilter();
			this.settingValues = Factory.CurrentFactory.CreateSettingValues();
			BuildFilterParameters();
			BuildFilterCombinations();
		}
		#endregion

		#region Filtering
		
		protected virtual void BuildFilterParameters()
		{	
			// Registers the SQL name, type and size for each filter option, so a value added to
			// the filter under that option is sent as this parameter.
			this.filter.Parameters.Add(FilterOptions.CustomerID, CUSTOMERIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			this.filter.Parameters.Add(FilterOptions.SettingCode, SETTINGCODEPARAM, SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 100);
            this.filter.Parameters.Add(FilterOptions.ProgramUrn, PROGRAMURNPARAM, SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 255);
		}

		protected virtual void BuildFilterCombinations()
		{
			// Maps each set of options to a procedure: 1 selects the customer query, 6 (code and
			// URN together) the code query, and 0 (nothing set) the full list.
			this.filter.Combinations.Add(SP_GETBYCUSTOMERID, FilterOptions.CustomerID);
			this.filter.Combinations.Add(SP_GETBYSETTINGCODE, (FilterOptions.SettingCode | FilterOptions.ProgramUrn));
			this.filter.Combinations.Add(SP_GETALL, 0);
		}

		public virtual VaultFilter Filter
		{
			get{ return this.filter; }
		}

		#endregion

		#region Public

		public virtual bool Loaded
		{
			get{ return this.loaded; }
		}

        public SettingValues SettingValues
        {
			get
            {
                return this.settingValues;
            }

			set
            {
                this.settingValues = value;
            }
        }

		public virtual int Add(SettingType settingType)
		{
			string stage = "";
			try
			{
				stage = "Adding SettingType object";
				return this.List.Add(settingType); 
			}
			catch (Exception e)
			{
				throw new VaultException(e,"",stage, true, false);
			}
		}

        /// <summary>
        ///  Gets the CustomerIDFilter.
        /// </summary>
		public int CustomerIDFilter
		{
			get
            {
                // Reads the live filter value and returns 0 when no customer ID is set.
                return filter[FilterOptions.CustomerID]==null ? 0 : (int) filter[FilterOptions.CustomerID];
            }
		}

		/// <summary>
		/// Reloads from scratch: the list is cleared and loaded reset before querying, so a failed
		/// load leaves an empty list with Loaded false.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor sqlAccessor = null;
			SqlDataReader dataReader = null;
			ArrayList parameters = null;
			string stage = "";

			this.messageText="";
			this.messageCode = "";
            this.messageParams.Clear();
			
			try
			{
				this.loaded = false;
				this.messageNumber = 0;
				this.Clear();

				stage = "Creating object instance";
				parameters = new ArrayList();

				// The filter returns the procedure name for the options set and fills parameters;
				// a filter error is copied into this collection with number 1000 and no query is
				// run.
				string query = this.filter.GetProcedureParameters(ref parameters);
				if(this.filter.MessageNumber != 0)
				{
                    this.messageNumber = 1000;
					this.messageText = this.filter.MessageText;
					this.messageCode = this.filter.MessageCode;
					this.messageParams = this.filter.MessageParams;
					return;					
				}

				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				stage = "Getting the data reader for the current filter.";
				dataReader = sqlAccessor.RunSPReturnDataReader(query, ref parameters);
				
				stage = "Fill the collection from the reader.";
				// Every row becomes a SettingType through the factory, which lets a factory supply
				// a subclass with its own SetValues.
				Fill(dataReader);
				//load the settings for the settingTypes
				this.settingValues.Load();
				if(this.messageNumber != 0)
				{
					return;
				}
				stage = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported as message 1010 rather than an exception, and loaded
				// stays false.
				if(this.List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No SettingTypes match the current selection.";
					this.messageCode = "Business.Settings.SettingTypes.Load.SettingTypesNotFound";
				}
				else
				{	
					this.loaded = true;
				}	
			}
			catch(VaultException e)
			{
				e.Handle( e, "" );
				throw e;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", stage, true, false);
			}
			finally
			{
				// The reader is closed even when Fill or the SettingValues load throws.
				if(dataReader!=null){ dataReader.Close(); }
				dataReader = null;
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Runs the item saves under one connection and transaction; the item saves fill conn and
		/// trans through the ref parameters, and this method finalizes them.
		/// </summary>
		public virtual void Save()
		{
			string stage = "";
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
            this.messageParams.Clear();
			SqlConnection conn = null;
			SqlTransaction trans = null;
			SqlAccessor sqlAccessor = null;
			// Starts true and is set false when an item reports a message or any exception is
			// thrown, and it is passed as the flag to FinalizeTransaction.
			bool errorInSaving = true; 
			try
			{
				sqlAccessor = new SqlAccessor();
				stage ="Saving SettingType objects";
				Save(ref conn, ref trans);
				if(this.messageNumber != 0)
				{
					errorInSaving = false;
				}
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				errorInSaving = false;
				throw e;
			}
			catch( Exception e )
			{
				errorInSaving = false;
				throw new VaultException( e, "", stage, true, false );
			}
			finally
			{
				if( trans != null )
				{
					sqlAccessor.FinalizeTransaction( ref trans, errorInSaving );
				}
				if( conn != null )
				{
					sqlAccessor.FinalizeConnection( ref conn );
				}
				trans = null;
				conn = null;
				sqlAccessor = null;
			}
		}


		/// <summary>
		/// Items are saved in list order within the caller's transaction; when one reports a
		/// message the loop stops, so earlier items are already written in the same transaction and
		/// later ones are not tried.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string stage = "";
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
            this.messageParams.Clear();

			try
			{
				stage = "Saving SettingType objects";
				foreach(SettingType settingType in this.List)
				{
					stage = "Saving SettingType: " + settingType.SettingTypeID.ToString();
					settingType.Save(ref conn, ref trans);
					if(settingType.MessageNumber != 0)
					{
						// The item's own number is replaced by 1000, while its text, code and
						// parameters are copied so the caller sees which record failed.
						this.messageNumber = 1000;
						this.messageText = settingType.MessageText;
						this.messageCode = settingType.MessageCode;
						this.messageParams = settingType.MessageParams;
						return;
					}
				}
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		/// <summary>
		/// Consumes the reader to its end and appends one object per row; the caller owns and
		/// closes the reader.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string stage = "";
			SettingType settingType = null;
			
			try
			{
				stage = "Filling SettingType objects.";
				while(reader.Read())
				{
					stage = "Creating SettingType.";
					settingType = Factory.CurrentFactory.CreateSettingType();

					stage = "Setting values for new SettingType.";
					settingType.SetValues(reader);

					stage = "Adding settingType to collection.";
					this.Add(settingType);
				}
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
			finally
			{
				settingType = null;
			}
		}

        /// <summary>
        /// Loads the list of all the setting types.
        /// </summary>
        protected virtual void LoadAll()
        {
            string stage = string.Empty;
			
			try
			{
                stage = "Load all setting types";
				// Clearing the filter leaves no options set, so Load runs the procedure registered
				// for combination 0.
				this.filter.Clear();
				this.Load();
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
        }

        /// <summary>
        /// Loads the list of all the setting types related to a particular customer.
        /// </summary>
        /// <param name="customerID">Customer ID.</param>
        protected virtual void LoadByCustomer(int customerID)
        {
            string stage = string.Empty;
			
			try
			{
                stage = "Load the setting types of customer ";
				// Clears earlier options first so only the customer combination applies; a
				// leftover setting code would change which procedure is chosen.
				this.filter.Clear();
                this.filter.Add(FilterOptions.CustomerID, customerID);
                this.Load();
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
        }

        /// <summary>
        ///  Finds the settingType with the corresponding code from the collection of SettingTypes.
        /// </summary>
        /// <param name="settingTypeCode"> The settingType code.</param>
        /// <returns> The settingType object corresponding to the settingTypeCode.
        ///           Returns null if the settingType could not be found.
        /// </returns>
        public virtual SettingType FindByCode(string settingTypeCode)
        {
            string stage = string.Empty;
            
            try 
            {
                stage = "Searching list of Setting Type";

                // Uses string ==, an ordinal, case-sensitive match, and returns the first match in
                // list order.
                foreach (SettingType settingType in this.List)
                    if (settingType.Code == settingTypeCode)return settingType;
                return null;

            }
            catch (Exception e)
            {
                throw new VaultException(e, "", stage, true, false);
            }
        }
			
        /// <summary>
        ///  Finds the settingType with the corresponding settingTypeID from the 
        ///  collection of SettingTypes.
        /// </summary>
        /// <param name="settingTypeID"> The settingType id.</param>
        /// <returns> The settingType object corresponding to the settingTypeID.
        ///           Returns null if the settingType could not be found.
        /// </returns>
        public virtual SettingType FindBySettingTypeID(int settingTypeID)
        {
            string stage = string.Empty;
            
            try 
            {
                stage = "Searching list of Setting Type";

                // Returns the first item whose ID matches; unsaved items all have ID 0, so a
                // search for 0 returns the first of them.
                foreach (SettingType settingType in this.List)
                    if (settingType.SettingTypeID == settingTypeID)return settingType;
                return null;

            }
            catch (Exception e)
            {
                throw new VaultException(e, "", stage, true, false);
            }
        }

        /// <summary>
		/// Compares the two objects against the sorting options selected
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public override int Compare(object x, object y)
		{
			string		stage	= "";
			int			result	= 0;

			try
			{
				stage = "Looping through sort options";
				// Sort options are applied in order and the first non-zero comparison decides; for
				// example with NameAsc, "Alpha" against "Beta" gives a negative result, and
				// NameDesc reverses the operands.
				foreach(SortOptions sortOption in this.sortOptions)
				{
					switch (sortOption)
					{
						case SortOptions.NameAsc :
							result = ((SettingType)x).Name.CompareTo(((SettingType)y).Name);
							break;
						case SortOptions.NameDesc :
							result = ((SettingType)y).Name.CompareTo(((SettingType)x).Name);
							break;
					}
					// A tie on the current option falls through to the next one; if every option
					// ties, or none is set, the result stays 0.
					if (result != 0)
						break;
				}
				return result;
			}
			catch (Exception e)
			{
				throw new VaultException(e,"",stage, true, false);
			}
		}
		#endregion

	}
}
